using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays its frames on the Image beside it at FPS
/// </summary>
public class UGUISpriteAnimation : MonoBehaviour
{
    public List<Sprite> frames = new List<Sprite>();
    public float FPS = 5;
    public bool loop = true;

    private Image _image;
    private int _index;
    private float _time;
    private bool _playing;
    private bool _forward = true;

    void Update()
    {
        if (!_playing || frames.Count == 0 || FPS <= 0) return;
        _time += Time.deltaTime;
        while (_playing && _time >= 1f / FPS)
        {
            _time -= 1f / FPS;
            int next = _index + (_forward ? 1 : -1);
            if (next < 0 || next >= frames.Count)
            {
                if (!loop)
                {
                    _playing = false;
                    break;
                }
                next = _forward ? 0 : frames.Count - 1;
            }
            SetFrame(next);
        }
    }

    public void Play()
    {
        Begin(true);
    }

    public void PlayReverse()
    {
        Begin(false);
    }

    // Stops and goes back to the first frame
    public void Stop()
    {
        _playing = false;
        _time = 0;
        SetFrame(0);
    }

    public void Pause()
    {
        _playing = false;
    }

    void Begin(bool forward)
    {
        // already running this way: nothing to do
        if (_playing && _forward == forward) return;
        int last = frames.Count - 1;
        // a finished one-shot starts again from its first frame
        if (!_playing && !loop && _index == (forward ? last : 0))
        {
            _index = forward ? 0 : last;
        }
        _forward = forward;
        _playing = true;
        SetFrame(_index);
    }

    void SetFrame(int index)
    {
        if (frames.Count == 0) return;
        _index = Mathf.Clamp(index, 0, frames.Count - 1);
        if (_image == null) _image = GetComponent<Image>();
        if (_image != null) _image.sprite = frames[_index];
    }
}
