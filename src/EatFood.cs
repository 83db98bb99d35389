/*
 * Turns finished food into something eaten by touch. ScreenshotToEat captures the scene with
 * chosen objects hidden, hands the same texture to the RenderTexturePainter and the
 * PaintCompleteChecker, and then enables eating. Each new touch inside box paints on the painter
 * and advances the checker, and once its Progress reaches eatOverValue the repeat-eat prompt and
 * the menu button appear. BtnEvent_EatAgin resets both for another round and BtnEvent_ToMenu ends
 * eating.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EatFood : MonoBehaviour
{
    public RenderTexturePainter paint;
    [System.NonSerialized]
    public bool _canEat;
    public ScreenCapture _capture;

    public PaintCompleteChecker checkEatOver;
    [System.NonSerialized]
    public float eatOverValue;//进度大于此值则吃完

    public Button btnToMenu;

    public BoxCollider2D box;

    void Start()
    {
        _capture = transform.GetComponent<ScreenCapture>();

        MakeFoodsMgr.instnce.tableToEat.GetComponent<Button>().interactable = false;

        MyUtil.Showobject(btnToMenu.transform, false);

        MyUtil._isPlayOnceM = false;

    }
    /// <summary>
    /// Objects are hidden before the capture and shown again after it, and the checker is built
    /// from the same texture, pen and brush scale the painter uses.
    /// </summary>
    public IEnumerator ScreenshotToEat(Transform food, List<Transform> otherHide = null, bool setMenu = true)
    {
        InitHideObj(otherHide);

        _capture.ShowObj(false);
        Texture2D tex = _capture.CaptureTexture2D(true);
        Sprite sp = _capture.CaptureSprite(tex);
        if (setMenu == true)
        {
            MakeFoodsMgr.instnce.SetMenu(sp);
        }

        paint.sourceTexture = tex;

        paint.GetComponent<Image>().sprite = sp;

        checkEatOver.SetDataByTexture((Texture2D)paint.sourceTexture, paint.penTex, paint.brushScale, 0);

        paint.gameObject.SetActive(true);

        _capture.ShowObj(true);
        // Eating is enabled and the original food hidden only after the end of the frame.
        yield return new WaitForEndOfFrame();
        _canEat = true;

        MyUtil.Showobject(food, false);
    }

    public void InitHideObj(List<Transform> otherHide = null)
    {
        // InitHideObj can run before Start, so the capture component is fetched here if still
        // missing.
        if (_capture == null)
        {
            _capture = transform.GetComponent<ScreenCapture>();
        }
        _capture.List_hideObj.Add(MakeFoodsMgr.instnce.btnHome);
        _capture.List_hideObj.Add(MakeFoodsMgr.instnce.btnMoreGame);
        _capture.List_hideObj.Add(MakeFoodsMgr.instnce.bg);

        MakeFoodsMgr.instnce.tableToEat.url = "SHAKE5015/Photo/tte.png";
        _capture.List_hideObj.Add(MakeFoodsMgr.instnce.tableToEat.gameObject);
        if (otherHide != null)
        {
            for (int i = 0; i < otherHide.Count; i++)
            {
                _capture.List_hideObj.Add(otherHide[i].gameObject);
            }

        }
        // The to-eat prompt is hidden two seconds after it is set up.
        StartCoroutine(HideEatTips());
    }

    //额外 显示2s
    IEnumerator HideEatTips()
    {
        yield return new WaitForSeconds(2);
        MakeFoodsMgr.instnce.tableToEat.gameObject.SetActive(false);
    }


    bool EatOver()
    {
        // Runs on every bite, so after the goal is reached each further bite shows the prompt
        // again.
        checkEatOver.ClickDraw(MyUtil.GetTouchPos());
        if (checkEatOver.Progress >= eatOverValue)
        {
            MakeFoodsMgr.instnce.tableToEat.gameObject.SetActive(true);
            MakeFoodsMgr.instnce.tableToEat.url = "SHAKE5015/Photo/ea.png";
            MyUtil.Log("吃完,显示重复吃提示");
            MakeFoodsMgr.instnce.tableToEat.GetComponent<Button>().interactable = true;
             MyUtil.Showobject(btnToMenu.transform, true);

        }
        MyUtil.Log("进度：" + checkEatOver.Progress);

        return checkEatOver.Progress >= eatOverValue;
    }

    void Update()
    {
        if (_canEat)
        {
            if (Input.touchCount > 0 && Input.touches[0].phase == TouchPhase.Began)
            {
                if (CheckTouch(MyUtil.GetTouchWorldPos()) == true)
                {
                    if (MyUtil._isPlayOnceM == false&& checkEatOver.Progress<eatOverValue)
                    {
                        StartCoroutine(MyUtil.PlayOnceMProtect("Monster eat", 2f));
                    }
                    paint.ClickDraw(MyUtil.GetTouchPos(), null, null, paint.brushScale);
                    EatOver();

                    // Progress is read after EatOver updated it, so the bite that reaches the goal
                    // spawns no particle; example: eatOverValue 0.8 with progress going from 0.75
                    // to 0.82.
                    if (checkEatOver.Progress < eatOverValue)
                    {
                        MyUtil.LoadParticle("eatParticle", MakeFoodsMgr.instnce.transform, MyUtil.GetTouchWorldPos(), Vector2.one);

                    }
                }
            }
        }  
    }

    bool CheckTouch(Vector2 pos)
    {
        // pos is a world position, while the painter and checker take the screen touch position.
        return box.OverlapPoint(pos);
    }

    //调整吃食物的碰撞盒
    public void SetBoxInfo(Vector2 offset, Vector2 size)
    {
        box.offset = offset;
        box.size = size;
    }

    /// <summary>
    /// Clears the painting and the progress and puts the prompt back in its disabled starting
    /// state.
    /// </summary>
    public void BtnEvent_EatAgin()
    {
        paint.ResetCanvas();
        checkEatOver.Reset();
        MakeFoodsMgr.instnce.tableToEat.url = "SHAKE5015/Photo/tte.png";
        MakeFoodsMgr.instnce.tableToEat.GetComponent<Button>().interactable = false;
        StartCoroutine(HideEatTips());
    }

    public void BtnEvent_ToMenu()
    {
        _canEat = false;
        MyUtil.Log("打开菜单");
        MakeFoodsMgr.instnce.tableToEat.gameObject.SetActive(false);
        paint.gameObject.SetActive(false);
        btnToMenu.gameObject.SetActive(false);
        MakeFoodsMgr.instnce.menuRoot.gameObject.SetActive(true);

        MyUtil.Showobject(MakeFoodsMgr.instnce.btnMenuNext, true);

    }
}
