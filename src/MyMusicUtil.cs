/*
 * Wraps AudioManager for buttons, background music, one-at-a-time effects and randomly numbered
 * effects. Paths are built under "SHAKE5015/Sound/" subfolders, except in BtnOnclickAudio.
 * PlayOnceM blocks new calls until the current effect's delay and clip length have passed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MyMusicUtil : MonoBehaviour
{
    private MyMusicUtil _instance;
    /// <summary>
    /// Not static, so callers need a reference to this component before they can read it.
    /// </summary>
    public MyMusicUtil Instance
    {
        get
        {
            return _instance;
        }
    }

    private bool _isPlayOnceM;

    void Awake()
    {
        _instance = this;
    }

    /// <summary>
    /// 按钮点击音效
    /// </summary>
    public void BtnOnclickAudio(string audioPath = "", float volume = 1,bool play = true)
    {
        if (!play) return;
        // audioPath is passed through unprefixed, unlike the other methods here.
        AudioManager.Instance.PlaySoundEffect(audioPath, volume, 0, true);
    }

    public void PlayBGM(string audioPath = "", float volume = 1)
    {
        AudioManager.Instance.PlayBgMusic("SHAKE5015/Sound/BGM/" + audioPath, true, true);
        AudioManager.Instance.bgMusicVolume = volume;
    }

    /// <summary>
    /// Plays the one m.
    /// </summary>
    /// <param name="audioPath">Audio path.</param>
    /// <param name="delay">Delay.</param>
    public void PlayOnceM(string audioPath = "", float delay = 0, float volume = 1)
    {
        // While an effect is pending, further calls are dropped. With delay 0.5 and a 2 s clip,
        // calls are ignored for 2.5 s.
        if (!_isPlayOnceM)
        {
            _isPlayOnceM = true;
            // Loaded only to read the clip length for the lockout timer.
            AudioClip clip = Resources.Load<AudioClip>("SHAKE5015/Sound/OnceM/" + audioPath);
            AudioManager.Instance.PlaySoundEffect("SHAKE5015/Sound/OnceM/" + audioPath, volume, delay, true);
            StartCoroutine(OneMPlayOver(clip, delay));
        }
    }

    public IEnumerator OneMPlayOver(AudioClip clip, float delay = 0)
    {
        // 从延迟后开始计时；未加载到的音效不计时长
        yield return new WaitForSeconds(delay + (clip != null ? clip.length : 0));
        _isPlayOnceM = false;
    }

    /// <summary>
    /// 播放随机音效
    /// </summary>
    /// <param name="audioPath"></param>
    /// <param name="num"></param>
    /// <param name="volume"></param>
    public void PlayRandM(string audioPath, int num, float volume = 1)
    {
        // The integer Range excludes its upper bound, so num 3 picks 1, 2 or 3, and the path ends
        // in, for example, audioPath + "2".
        int randm = Random.Range(1, num + 1);
        string path = "SHAKE5015/Sound/RandM/" + audioPath + randm;
        AudioManager.Instance.PlaySoundEffect(path, volume, 0, true);

    }
}
