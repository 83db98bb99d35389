/*
 * Stands in for the Particle2DUGUI asset script (UI particle effect). It draws nothing; it only
 * keeps whether it is playing: it starts playing when enabled, Play restarts it, Stop ends it.
 */
using UnityEngine;

public class Particle2DUGUI : MonoBehaviour
{
    public bool isPlaying;
    /// <summary>How many times it has started playing (enables and Play calls).</summary>
    public int playCount;

    void OnEnable()
    {
        Play();
    }

    void OnDisable()
    {
        isPlaying = false;
    }

    public void Play()
    {
        isPlaying = true;
        playCount++;
    }

    public void Stop()
    {
        Stop(true);
    }

    /// <summary>clear: whether particles already out are removed too (nothing is drawn here).</summary>
    public void Stop(bool clear)
    {
        isPlaying = false;
    }
}
