/*
 * Runs the assembly step of the peanut ice cream flow, where the player drags three parts onto the
 * machine in the fixed order 1, 2, 3. Each part's end-drag handler passes its target position to
 * CheckPart. CheckPart compares the part's number with _curPart and, on a match, locks the part,
 * animates it into place and advances _curPart. A blinking prompt marks the part expected next.
 * After the third part the unused pieces slide away and the Next button appears, whose handler
 * swaps to the following step object.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;
using UnityEngine.UI;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;


public class PeanutIcecreamStep3 : MonoBehaviour
{
    public PeanutIcecream peanutIceCream;
    public Transform btnNext;
    public Transform[] noUseParts = new Transform[3];
    public Transform[] parts = new Transform[3];
    public Transform[] prompts = new Transform[3];
    public Transform out1;
    public Transform out2;
    public Particle2DUGUI particle;

    private UGUIDrag dragPart1;
    private UGUIDrag dragPart2;
    private UGUIDrag dragPart3;
    //资源
    private string _imgPath = "SHAKE5015/MakeFoodsScene/PeanutIcecream/Step3/";
    /// <summary>
    /// One-based number of the part expected next; 4 means assembly is done.
    /// </summary>
    private int _curPart = 1;
    private string[] RandAudio1 = new string[]
    {"Great", "Nice", "Fabulous", "Well done", "Wow you are very talented", "Good", "Oh yeah",
     "Emmmmm~~~ I know what I want", "Ah ha", "Uh-huh", "Yo Ho",};

    private void Start()
    {
        MyUtil.PlayOnceM("Oops! What a mess! Try to assemble the ice cream maker", 0.1f);
        InitComponent();
        AddEvent();
        InitStep3();
        Enter();
    }

    private void InitComponent()
    {
        dragPart1 = parts[0].GetComponent<UGUIDrag>();
        dragPart2 = parts[1].GetComponent<UGUIDrag>();
        dragPart3 = parts[2].GetComponent<UGUIDrag>();
    }

    private void AddEvent()
    {
        dragPart1.OnBeginDragAction += OnPartsBeginDrag;
        dragPart2.OnBeginDragAction += OnPartsBeginDrag;
        dragPart3.OnBeginDragAction += OnPartsBeginDrag;
        dragPart1.OnEndDragAction += OnPart1EndDrag;
        dragPart2.OnEndDragAction += OnPart2EndDrag;
        dragPart3.OnEndDragAction += OnPart3EndDrag;
    }

    private void InitStep3()
    {
        MakeFoodsMgr.instnce.bStep = 2;
        MakeFoodsMgr.instnce.mStep = 0;
        _curPart = 1;
        for (var i = 0; i < 3; i++)
        {
            MyUtil.Showobject(prompts[i], false);
        }
        MyUtil.Showobject(btnNext, false);
        MyUtil.Showobject(out1, false);
        MyUtil.Showobject(out2, false);
    }

    private void Enter()
    {
        // The prompts array is zero-based, so part 1's prompt is prompts[0].
        ShowPartPrompt(_curPart - 1);
    }

	private void ShowPartPrompt(int curPart)
    {
        MyUtil.Showobject(prompts[curPart], true);
        // The prompt image fades to transparent and back without end until DOTween.KillAll runs in
        // BtnEvent_Next.
        prompts[curPart].GetComponent<Image>().DOFade(0, 1.25f).SetLoops(-1, LoopType.Yoyo);
    }

    private void CheckPart(Transform part, Vector2 endPos)
    {
        // The part number is read from the sixth character of the object's name. That character
        // must be a digit and the name at least six characters long, or the indexer or int.Parse
        // throws.
        int index = int.Parse(part.name[5].ToString());
        // A part dropped out of order does nothing here, so only the expected part snaps into
        // place.
        if (index == _curPart)
        {
            // Dragging is disabled at once so the part cannot be grabbed again during its 1.7
            // seconds of animation. Moving it to the end of its siblings makes it draw on top.
            part.GetComponent<UGUIDrag>().enabled = false;
            part.SetAsLastSibling();
            if (index == 3)
            {
                parts[2].GetComponent<DynamicAsset>().url = _imgPath + "box2.png";
                StartCoroutine(MyUtil.SetImgNativeSize(parts[2], 0.1f));
            }
            // The part spins one full turn, then moves to the given end position; everything after
            // runs only once both tweens finish.
            part.DOLocalRotate(new Vector3(0, 0, -360), 0.85f, RotateMode.FastBeyond360).OnComplete(() =>
            {
                part.DOLocalMove(endPos, 0.85f).OnComplete(() =>
                {
                    MyUtil.PlayOnceM("Magic effect");
                    MyUtil.PlayRandM(RandAudio1, 0.5f);
                    particle.Play();
                    MyUtil.PlayOnceM("bling");
                    MyUtil.Showobject(prompts[index - 1], false);
                    // Part 2 reveals out1; part 3 reveals out2 and hides itself.
                    if (_curPart == 2)
                        MyUtil.Showobject(out1, true);
                    if (_curPart == 3)
                    {
                        MyUtil.Showobject(out2, true);
                        MyUtil.Showobject(part, false);
                    }
                    // Example: after part 1 lands, _curPart becomes 2 and ShowPartPrompt(1) shows
                    // prompts[1], the second part's prompt. After part 3 it becomes 4 and the step
                    // ends.
                    _curPart++;
                    if (_curPart == 4)
                    {
                        MyUtil.PlayOnceM("Well done! Your ice cream maker is ready now", 1f);
                        MyUtil.Log("组装完成");
                        NoUsesOut();
                        MyUtil.Showobject(btnNext, true);
                    }
                    else
                    {
                        ShowPartPrompt(index);
                    }
                });
            });
        }
    }

    private void NoUsesOut()
    {
        for (int i = 0; i < noUseParts.Length; i++)
        {
            // Slides each unused piece off to x 800.
            MyUtil.PlayMoveX(noUseParts[i], 800, 1.25f);
        }
    }

    public void BtnEvent_Next()
    {
        MyUtil.Showobject(peanutIceCream.steps[2].transform, false);
        MyUtil.Showobject(peanutIceCream.steps[3].transform, true);
        // Kills all tweens without completing them, which also stops the endless prompt fades.
        DOTween.KillAll(false);
    }

    private void OnPartsBeginDrag(UGUIDrag drag, PointerEventData eventData)
    {
        MyUtil.PlayOnceM("Drag corn");
    }

    private void OnPart1EndDrag(UGUIDrag drag, PointerEventData eventData)
    {
        CheckPart(parts[0], new Vector2(0, 50));
    }

    private void OnPart2EndDrag(UGUIDrag drag, PointerEventData eventData)
    {
        CheckPart(parts[1], new Vector2(3, 60));
    }

    private void OnPart3EndDrag(UGUIDrag drag, PointerEventData eventData)
    {
        // This sprite is set on every drop of part 3, in order or not. A matching drop then
        // switches it to box2 inside CheckPart.
        parts[2].GetComponent<DynamicAsset>().url = _imgPath + "part1.png";
        CheckPart(parts[2], new Vector2(0, 0));
    }
}
