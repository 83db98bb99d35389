/*
 * Gives a UI element a scale shake and a click sound when it is pressed or clicked, with
 * downControl choosing which pointer event triggers it. Both handlers run the same shake and sound
 * steps, and only the ShakeScale type animates anything.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[DisallowMultipleComponent]
public class ButtonControl : MonoBehaviour, IPointerDownHandler, IPointerClickHandler
{
    public enum AnimiType
    {
        ShakeScale,
        ShakePos,
        ShakeRotation
    }


    [Range(0, 1)] public float strength = 0.5f;
    public float duration = 0.3f;
    public AnimiType animiType;
    public float soundDelay = 0f;


    public Transform btn;
    public bool downControl=false;

    [Range(0, 1)] public float volume = 1f;

    string AudioPath = "SHAKE5015/Sound/OnceM/Click button";

    void Start()
    {
        // Overwrites any Transform set in the inspector, so the shake always targets this object.
        btn = this.transform;
    }


    //按钮按下
    public void OnPointerDown(PointerEventData eventData)
    {
        if (downControl)
        {
            ShakeButton();
            PlayAudio();
        }
    }
    //按钮释放
    public void OnPointerClick(PointerEventData eventData)
    {
        if (!downControl)
        {
            ShakeButton();
            PlayAudio();
        }
    }


    void ShakeButton()
    {

        switch (animiType)
        {
            case AnimiType.ShakeScale:
                // After the shake the scale is set back to one, so a button whose rest scale is
                // not one ends at one.
                var tweener1 = btn.DOShakeScale(duration, strength, 5, 45f, true).OnComplete(() => { btn.localScale = Vector3.one; });
                break;
            case AnimiType.ShakePos:
                break;
            case AnimiType.ShakeRotation:
                break;
            default:
                break;
        }

    }
    void PlayAudio()
    {
        AudioManager.Instance.PlaySoundEffect(AudioPath, volume, soundDelay);
    }    

}
