/*
 * Runs the classic ice cream's cone choice: it resets the shared step counters, plays intro lines
 * and slides the cone list to hint at scrolling before unmasking it. Choosing a new cone stores
 * its id on Glassic, drops a preview and reveals Next, which hands over to step 1.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
public class GlassicStep1 : MonoBehaviour
{
    public Glassic glassic;
    public ScrollRect scrollRect;
    private Transform[] coneSel = new Transform[7];
    public DynamicAsset coneShow;
    public Transform btnNext;
    public Transform coneList;
    public Transform scrollMask;
    public Transform[] root = new Transform[2];
    private string[] randAudio1 = { "People always love classic ice creams 1", "People always love classic ice creams 2" };
    private string[] randAudio2 = { "Wow you are very talented", "Great", "Nice", "Fabulous", "Good job", "Good", "Sweet", "Oh yeah ~~~~",
        "Emmmmm~~~ I know what I want", "Ah ha", "Uh-huh~", "Yo Ho" };
    void Start()
    {
        MyUtil.PlayOnceM(randAudio1[0]);
        MyUtil.PlayOnceM(randAudio1[1], 2);
        InitComponent();
        AddEvent();
        InitStep1();
        Enter();
    }
    private void InitComponent()
    {
        for (int i = 0; i < coneSel.Length; i++)
        {
            coneSel[i] = coneList.GetChild(i);
        }
    }
    private void AddEvent()
    {
        
    }
    private void InitStep1()
    {
        MakeFoodsMgr.instnce.bStep = 0;
        MakeFoodsMgr.instnce.mStep = 0;
        MyUtil.Showobject(btnNext, false);
        coneShow.transform.localPosition = new Vector2(0, 800);
    }
    private void Enter()
    {
        ScrollAnimi();
    }
    /// <summary>
    /// 滚动
    /// </summary>
    private void ScrollAnimi()
    {
        MyUtil.PlayOnceM("Slide the sight");
        // The content starts at x 287; the list slides to -560 after 0.5 s, returns to 0, and only
        // then is the mask hidden and the minor step advanced.
        scrollRect.content.SetLocalPosX(287);
        coneList.DOLocalMoveX(-560, 1.5f).SetDelay(0.5f).OnComplete(()=> 
        {
            coneList.DOLocalMoveX(0, 0.85f).OnComplete(()=> 
            {
                MyUtil.Showobject(scrollMask, false);
                MakeFoodsMgr.instnce.NextmStep();
            });
        });
    }
    /// <summary>
    /// 选择冰淇淋桶 
    /// </summary>
    /// <param name="index"></param>
    private void SelCone(int index)
    {
        // Repeating the current cone replays nothing; TheConeId starts at -1, so a first pick with
        // a non-negative index goes through.
        if (glassic.TheConeId == index)
        {
            return;
        }
        MyUtil.Log("选择了:" + index);
        MyUtil.PlayOnceM("Soda cup");
        MyUtil.PlayRandM(randAudio2);
        glassic.TheConeId = index;
        coneShow.url = "SHAKE5015/MakeFoodsScene/Glassic/Step1/Icon/cone" + index + ".png";
        // Resetting to y 800 before each drop makes a change of cone replay the fall to -350; Next
        // appears when the preview lands.
        coneShow.transform.localPosition = new Vector2(0, 800);
        coneShow.transform.DOLocalMoveY(-350, 0.5f).OnComplete(()=> 
        {
            MyUtil.Showobject(btnNext, true);
            coneShow.transform.DOShakeScale(0.35f, new Vector3(0, 0.25f, 0), 1, 0, true).SetLoops(2, LoopType.Yoyo);
        });
    }

    #region 事件

    /// <summary>
    /// 选择冰淇淋桶按钮
    /// </summary>
    /// <param name="index"></param>
    public void BtnEvent_SelCone(int index)
    {
        // NextmStep runs on every press, even when SelCone ignores a repeat of the current cone.
        MakeFoodsMgr.instnce.NextmStep();
        SelCone(index);
    }
    /// <summary>
    /// 下一步
    /// </summary>
    public void BtnEvent_Next()
    {
        MyUtil.Showobject(glassic.steps[0].transform, false);
        MyUtil.Showobject(glassic.steps[1].transform, true);
        // Step 2 is started explicitly through MyStart once it is shown.
        glassic.steps[1].GetComponent<GlassicStep2>().MyStart();
    }
    #endregion
}
