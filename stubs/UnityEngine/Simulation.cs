// The engine stand-in's own host surface (not Unity API): what the engine would do around the
// game's scripts. Step frames on the simulated clock, set touches, register a prefab at a
// Resources path, set the build order of scene names, and start afresh.
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Simulation
    {
        public const float FrameTime = 1f / 30f;

        /// <summary>Runs frames: Start, Update, Invoke, coroutines, scene loads, Destroy.</summary>
        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++) Runtime.Frame(FrameTime);
        }

        /// <summary>Runs frames for the given simulated seconds.</summary>
        public static void Run(float seconds) { Step(Mathf.CeilToInt(seconds / FrameTime - 1e-3f)); }

        /// <summary>The touches Input reports until they are set again.</summary>
        public static void SetTouches(params Touch[] touches) { Input.current = touches.ToArray(); }

        /// <summary>The prefab becomes an asset: kept out of the scene and returned by Resources.Load.</summary>
        public static void RegisterPrefab(string path, GameObject prefab)
        {
            Runtime.SetAsset(prefab, true);
            Resources.registered[path] = prefab;
        }

        /// <summary>The scenes of the build, in order; the first one is active.</summary>
        public static void SetScenes(params string[] names)
        {
            SceneManager.buildOrder.Clear();
            SceneManager.buildOrder.AddRange(names);
            SceneManager.SetActive(names.Length > 0 ? names[0] : "");
        }

        /// <summary>Destroys every object and clears clock, input, saved values and registrations.</summary>
        public static void Reset()
        {
            Runtime.Clear();
            SceneManager.Clear();
            SceneManager.buildOrder.Clear();
            Resources.registered.Clear();
            PlayerPrefs.DeleteAll();
            Input.current = new Touch[0];
            Application.openedUrls.Clear();
            RenderTexture.active = null;
            Time.time = 0;
            Time.frameCount = 0;
        }
    }
}
