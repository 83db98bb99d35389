// Shared set-up for the tests: a fresh engine stand-in and the game's static state as at start,
// and small helpers that build the objects a scene would hold.
using System;
using System.Linq;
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

    /// <summary>The paths of the clips the AudioManager is playing.</summary>
    protected static string[] Playing()
    {
        var manager = UnityEngine.Object.FindObjectOfType<AudioManager>();
        return manager == null ? new string[0]
            : manager.GetComponents<AudioSource>().Where(s => s.isPlaying).Select(s => s.clip.name).ToArray();
    }

    protected static string ActiveScene { get { return SceneManager.GetActiveScene().name; } }
}
