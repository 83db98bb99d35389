/*
 * Plays the launcher sounds and moves to the start scene once the plugin's network check reports
 * back. The scene change happens 4 s after that callback. Update passes the home event name to the
 * shared module display every frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class ShakeLauncher : MonoBehaviour {
	public GameObject shakeIt;
	public GameObject Kfoods;
	public GameObject blackMask;
	bool _showMask = true;

	void Awake()
	{
		shakeIt.gameObject.SetActive (false);
		Kfoods.gameObject.SetActive (true);
	}

	// Use this for initialization
	void Start () {
        StartCoroutine(LauncherSound());
        PluginManager.Instance.AddNetworkCheckCallBack((string obj) =>
        {
            StartCoroutine(CheckNet());
        });
      
    }

    IEnumerator LauncherSound()
    {
        PlayLauncherSound("loading_1", 0, 1);
        PlayLauncherSound("loading_1", 0.5f, 1);
        PlayLauncherSound("loading_decoration", 1f, 1);
        // The second batch of sounds is issued one second after the first.
        yield return new WaitForSeconds(1f);
        PlayLauncherSound("loading_1", 0.5f, 1);
        PlayLauncherSound("loading_2", 1f, 1);
        PlayLauncherSound("loading_2", 1.5f, 1);
        PlayLauncherSound("loading_3", 3f, 1);
    }

    void PlayLauncherSound(string audioPath = "", float delay = 0, float volume = 1)
    {
        // For example, "loading_2" becomes SHAKE5015/Sound/Launcher/loading_2, with volume passed
        // before delay.
        AudioManager.Instance.PlaySoundEffect("SHAKE5015/Sound/Launcher/" + audioPath, volume, delay);
    }


    IEnumerator CheckNet()
    {
        yield return new WaitForSeconds(4f);
        MyUtil.ChangeScene(transform, "StartScene", "food1.0_home");
    }
	// Update is called once per frame
	void Update () {
		MyUtil.ShowModule (SceneManager.GetActiveScene ().name, "food1.0_home",true,blackMask);
	}
}
