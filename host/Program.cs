// The start: does the engine's part for the launcher scene. It builds the scene's objects, runs
// frames on the simulated clock, sends "ShowLauncherPic" as the native side does, and prints one
// line per thing the game did, until StartScene is asked for (or 10 simulated seconds pass).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

static class Launcher
{
    static void Main()
    {
        Simulation.SetScenes("Launcher", "StartScene", "Cutscene", "SelectScene", "MakeFoods");
        var camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.AddComponent<Camera>();

        var launcherObj = new GameObject("ShakeLauncher");
        launcherObj.SetActive(false);
        var launcher = launcherObj.AddComponent<ShakeLauncher>();
        launcher.shakeIt = new GameObject("shakeIt");
        launcher.Kfoods = new GameObject("Kfoods");
        launcher.blackMask = new GameObject("BlackMask");
        launcher.blackMask.SetActive(false);
        launcherObj.SetActive(true);

        var picObj = new GameObject("LaunchPic");
        var pic = picObj.AddComponent<LaunchPic>();
        pic.shakeIt = launcher.shakeIt;
        pic.kidFood = new GameObject("kidFood");
        pic.kidFood.SetActive(false);

        var clips = new Dictionary<AudioSource, string>();
        var properties = new Dictionary<string, string>();
        bool picShown = false;
        int modules = ModuleManager.Instance.enteredModules.Count;
        string loadAsked = null;
        Action<string> say = line => Console.WriteLine($"[{Time.time,5:0.00}s] {line}");

        for (int frame = 0; Time.time < 10f; frame++)
        {
            Simulation.Step();
            if (frame == 0) GameObject.Find("LaunchPic").SendMessage("ShowLauncherPic");
            foreach (AudioSource source in UnityEngine.Object.FindObjectOfType<AudioManager>().GetComponents<AudioSource>())
            {
                string now = source.isPlaying ? source.clip.name : null;
                clips.TryGetValue(source, out string before);
                if (now != null && now != before) say("sound " + now);
                clips[source] = now;
            }
            if (pic.kidFood.activeSelf != picShown)
            {
                picShown = pic.kidFood.activeSelf;
                say(picShown ? "launch picture shown" : "launch picture hidden");
            }
            foreach (var p in PluginManager.Instance.analyticsPlugin.userProperties.ToList())
                if (!properties.TryGetValue(p.Key, out string value) || value != p.Value)
                {
                    properties[p.Key] = p.Value;
                    say($"analytics {p.Key} = {p.Value}");
                }
            if (MyUtil.async != null && loadAsked == null)
            {
                loadAsked = MyUtil.curScene;
                say("scene load asked for: " + loadAsked);
            }
            var entered = ModuleManager.Instance.enteredModules;
            for (; modules < entered.Count; modules++) say("module entered: " + entered[modules]);
            if (loadAsked != null && modules > 0 && SceneManager.GetActiveScene().name == loadAsked)
            {
                say("scene now " + loadAsked);
                return;
            }
        }
        say("stopped after 10 s");
    }
}
