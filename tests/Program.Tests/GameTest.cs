// Shared set-up for the tests: a fresh engine stand-in and the game's static state as at start,
// and small helpers that build the objects a scene would hold.
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
    protected GameTest()
    {
        Simulation.Reset();
        Simulation.SetScenes("Launcher", "StartScene", "Cutscene", "SelectScene", "MakeFoods");
        MyUtil.isShopLoad = MyUtil.isRateUsLoad = MyUtil.isMiniStoreLoad = MyUtil.btnProtect = false;
        MyUtil.selectShowAds = MyUtil._isPlayOnceM = false;
        MyUtil.rateUsCount = 0;
        MyUtil.foodID = 0;
        MyUtil.async = null;
        MyUtil.curScene = null;
        MyUtil.fuc = string.Empty;
        ModuleManager.Instance.enteredModules.Clear();
        // IAPManager is a static singleton: read back the (cleared) saved flags, as a fresh install.
        IAPManager.GetIAPMgr.InitLockState();
        IAPManager.GetIAPMgr.unLockTimeDic.Clear();
        var camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.AddComponent<Camera>();
    }

    public void Dispose() { Simulation.Reset(); }

    /// <summary>A new object under the parent (or at the root).</summary>
    protected static GameObject Make(string name, Transform parent = null, bool active = true)
    {
        var go = new GameObject(name);
        go.SetActive(active);
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>A component on a new object that starts inactive, so its fields can be wired
    /// before Awake, as a scene would load it.</summary>
    protected static T Inactive<T>(string name, Transform parent = null) where T : Component
    {
        return Make(name, parent, false).AddComponent<T>();
    }

    /// <summary>Fills the component's empty public fields of engine types (GameObject, Transform,
    /// Image, Button, colliders, particles, drags...) with new children named after the field, each
    /// with an Image, a BoxCollider2D, a CircleCollider2D and a DynamicAsset, as the scene's objects
    /// have. Arrays keep their length and get their empty slots filled. Fields of the game's own
    /// step scripts are left to the test.</summary>
    protected static T Wire<T>(T c) where T : Component
    {
        foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
        {
            if (f.FieldType.IsArray && Wirable(f.FieldType.GetElementType()) && f.GetValue(c) is Array a)
            {
                for (int i = 0; i < a.Length; i++)
                    if (a.GetValue(i) as UnityEngine.Object == null) a.SetValue(Piece(f.Name + i, c.transform, f.FieldType.GetElementType()), i);
            }
            else if (Wirable(f.FieldType) && f.GetValue(c) as UnityEngine.Object == null)
                f.SetValue(c, Piece(f.Name, c.transform, f.FieldType));
        }
        return c;
    }

    static bool Wirable(Type t)
    {
        return t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t)
            && (t.Assembly == typeof(GameObject).Assembly || t == typeof(UGUIDrag) || t == typeof(DynamicAsset)
                || t == typeof(UGUISpriteAnimation) || t == typeof(Particle2DUGUI));
    }

    /// <summary>A child with the usual UI pieces, returned as the asked type.</summary>
    protected static object Piece(string name, Transform parent, Type type)
    {
        GameObject go = Make(name, parent);
        go.AddComponent<UnityEngine.UI.Image>();
        go.AddComponent<BoxCollider2D>();
        go.AddComponent<CircleCollider2D>();
        go.AddComponent<DynamicAsset>();
        if (type == typeof(GameObject)) return go;
        return go.GetComponent(type) ?? go.AddComponent(type);
    }

    /// <summary>The paths of the clips the AudioManager is playing.</summary>
    protected static string[] Playing()
    {
        var manager = UnityEngine.Object.FindObjectOfType<AudioManager>();
        return manager == null ? new string[0]
            : manager.GetComponents<AudioSource>().Where(s => s.isPlaying).Select(s => s.clip.name).ToArray();
    }

    protected static string ActiveScene { get { return SceneManager.GetActiveScene().name; } }
}
