/*
 * Runs the decoration picker. ShowMe fills the twelve icon slots, slides the bottom bar up from y
 * -800 and lifts the mask. A category tab swaps the icon and item sprite folders, refreshes the
 * lock overlays and replays the list slide. An icon tap records a one-based item id and moves the
 * highlight onto that icon. Other code reads beginDecorate, Type and ItemID, then calls
 * CreateItemSpecial to spawn sprites from the current item folder, with rotation and scattering
 * chosen by category. ShowMe must run before any tab or icon event, because it fills the items
 * array that those events index.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

// 装饰类，包括甜筒，杯装
public class DecorateMgr : MonoBehaviour
{
    public Transform downRoot;
    public Transform itemlist;                   // 内容
    public Transform mask;                       // 蒙版
    public Transform selState;                   // 选中
    public Transform handClick;                  // 手指点击
    public GameObject itemPrefabs;                // 单个元素预设
    public LockItem[] lockItems;     // 解锁

    [System.NonSerialized]
    public bool beginDecorate;                   // 开始添加装饰

    public Button[] pages = new Button[4];
    /// <summary>
    /// Filled from itemlist's children in InitComponent. SetItemIcon loops over all twelve slots
    /// and SetCurIconPath touches slots 10 and 11, so itemlist must supply twelve children.
    /// </summary>
    private DynamicAsset[] items = new DynamicAsset[12];

    // 装饰图片路径
    private string _candyIconPath = "SHAKE5015/MakeFoodsScene/Decorate/icon/candy/";
    private string _fruitIconPath = "SHAKE5015/MakeFoodsScene/Decorate/icon/fruit/";
    private string _sprinkleIconPath = "SHAKE5015/MakeFoodsScene/Decorate/icon/sprinkle/";
    private string _syrupIconPath = "SHAKE5015/MakeFoodsScene/Decorate/icon/syrup/";
    private string _creamIconPath = "SHAKE5015/MakeFoodsScene/Decorate/icon/cream/";
    private string _coatingIconPath = "SHAKE5015/MakeFoodsScene/Decorate/icon/coating/";
    private string _curIconPath = string.Empty;                      // 当前装饰类型图片路径

    // 装饰实例路径
    private string _candyItemPath = "SHAKE5015/MakeFoodsScene/Decorate/candy/";
    private string _fruitItemPath = "SHAKE5015/MakeFoodsScene/Decorate/fruit/";
    private string _sprinkleItemPath = "SHAKE5015/MakeFoodsScene/Decorate/sprinkle/";
    private string _syrupItemPath = "SHAKE5015/MakeFoodsScene/Decorate/syrup/";
    private string _creamItemPath = "SHAKE5015/MakeFoodsScene/Decorate/cream/";
    private string _coatingItemPath = "SHAKE5015/MakeFoodsScene/Decorate/coating/";
    private string _curItemPath = string.Empty;                      // 当前装饰类型物体实例路径

    private string _materialsPath = "SHAKE5015/Materials/";

    // 图标缩放动画随机音效
    private string[] RandAudio = new string[]
    {
        "Great choice", "Great", "Nice", "Yummy", "Delicious", "Beautiful", "Fabulous", "Good", "Oh yeah", "Emmmmm~~~ I know what I want", "Ah ha", "Uh-huh", "Yo Ho"
    };
    // 进入装饰场景随机音效
    private string[] randAudio1 = new string[]
    {
        "loading_1", "loading_2", "loading_3"
    };
    private int _type;                           // 装饰类型Int
    /// <summary>
    /// Values 0 to 5 select the candy, fruit, sprinkle, syrup, cream and coating folders in
    /// SetCurIconPath, which is the only writer.
    /// </summary>
    public int Type
    {
        get { return _type; }
    }
    private int _itemID;                         // 装饰物id
    /// <summary>
    /// One-based id set by BtnEvent_SelectItem and used as the sprite file name in
    /// CreateItemSpecial.
    /// </summary>
    public int ItemID
    {
        get { return _itemID; }
    }

    /// <summary>
    /// _type is not reset here, so the tab left disabled after the slide is the last selected one,
    /// which is 0 on the first show.
    /// </summary>
    public void ShowMe()
    {
        InitComponent();
        AddEvent();
        InitMgr();
        StartCoroutine(Enter());
    }

    // 初始组件
    private void InitComponent()
    {
        _curIconPath = _candyIconPath;
        _curItemPath = _candyItemPath;

        itemlist.GetComponent<HorizontalLayoutGroup>().enabled = true;
        for (int i = 0; i < itemlist.childCount; i++)
        {
            items[i] = itemlist.GetChild(i).GetComponent<DynamicAsset>();
            // Icon files are numbered from 1, so slot 0 loads 1.png and slot 11 loads 12.png.
            items[i].url = _curIconPath + (i + 1) + ".png";
        }
    }

    // 注册事件
    private void AddEvent()
    {

    }

    // 初始管理器
    private void InitMgr()
    {
        beginDecorate = false;
        downRoot.localPosition = new Vector2(0, -800);
        // The mask stays on until ContentAnimi's return slide completes, covering the bar while it
        // moves.
        MyUtil.Showobject(mask, true);
        MyUtil.Showobject(handClick, false);

        for (int i = 0; i < pages.Length; i++)
        {
            pages[i].gameObject.SetActive(true);
        }

        MyUtil.Showobject(selState, false);
    }

    // 场景进入
    private IEnumerator Enter()
    {
        yield return new WaitForSeconds(0.5f);
        MyUtil.PlayOnceM("Selection bar move in");
        MyUtil.PlayOnceM("Time to decorate", 0.5f);
        // The list slide starts as soon as the bar tween begins, so both animations run together.
        downRoot.DOLocalMoveY(68f, 1.25f).OnStart(() =>
        {
            ContentAnimi();
        });
    }

    private void ContentAnimi()
    {
        // Slides the list holder out to x -500 and back to 3.75, 0.5 s each way; only after the
        // return do the mask lift and the tabs become clickable.
        MyUtil.PlayMoveX(itemlist.parent, -500f, 0.5f).OnComplete(() =>
        {
            MyUtil.PlayMoveX(itemlist.parent, 3.75f, 0.5f).OnComplete(() =>
            {
                MyUtil.PlayRandM(randAudio1);
                MyUtil.Showobject(mask, false);

                SetPageState(_type, false);
                // With the layout group off, icons keep their positions, and the highlight that
                // SetSelState puts inside itemlist keeps the position it is given.
                itemlist.GetComponent<HorizontalLayoutGroup>().enabled = false;

            }); ;
        });
    }

    // 设置当前装饰图片路径
    private void SetCurIconPath(int index)
    {
        // _type is stored even for an index outside 0 to 5; in that case both folder paths keep
        // their previous values.
        _type = index;
        if (index == 0)
        {
            _curIconPath = _candyIconPath;
            _curItemPath = _candyItemPath;
        }
        else if (index == 1)
        {
            _curIconPath = _fruitIconPath;
            _curItemPath = _fruitItemPath;
        }
        else if (index == 2)
        {
            _curIconPath = _sprinkleIconPath;
            _curItemPath = _sprinkleItemPath;
        }
        else if (index == 3)
        {
            _curIconPath = _syrupIconPath;
            _curItemPath = _syrupItemPath;
        }
        else if(index == 4)
        {
            _curIconPath = _creamIconPath;
            _curItemPath = _creamItemPath;
        }
        else if (index == 5)
        {
            _curIconPath = _coatingIconPath;
            _curItemPath = _coatingItemPath;
        }

        // Cream (type 4) hides slots 10 and 11, leaving ten icons; every other type shows all
        // twelve.
        MyUtil.Showobject(items[10].transform, _type != 4);
        MyUtil.Showobject(items[11].transform, _type != 4);
    }

    #region 点击事件

    // 设置装饰图片
    private void SetItemIcon(int index)
    {
        SetCurIconPath(index);

        for (int i = 0; i < items.Length; i++)
        {
            items[i].url = _curIconPath + (i + 1) + ".png";
        }
        // The layout is turned back on while the new icons load; ContentAnimi switches it off
        // again after the slide.
        itemlist.GetComponent<HorizontalLayoutGroup>().enabled = true;
    }

    /// <summary>
    /// 显示页签解锁装饰
    /// </summary>
    /// <param name="index">页签id</param>
    /// <param name="show">是否解锁</param>
    public void ShowType(int index, bool show = false)
    {
        pages[index].gameObject.SetActive(show);
    }

    /// <summary>
    /// allDisable true makes every tab non-interactable. Otherwise all tabs become interactable
    /// except pages[index], which marks the current category.
    /// </summary>
    private void SetPageState(int index, bool allDisable = false)
    {
        if (allDisable)
        {
            for (int i = 0; i < pages.Length; i++)
            {
                pages[i].interactable = false;
            }
        }
        else
        {
            for (int i = 0; i < pages.Length; i++)
            {
                pages[i].interactable = true;
            }
            pages[index].interactable = false;
        }
    }

    /// <summary>
    /// Waits 0.085 s after the item's url was set, then sizes the Image to the sprite it holds at
    /// that moment.
    /// </summary>
    private IEnumerator SetImgNativeSize(Image img)
    {
        yield return new WaitForSeconds(0.085f);
        img.SetNativeSize();
    }

    /// <summary>
    /// 根据名字获取材质
    /// </summary>
    /// <param name="matName">材质名字</param>
    public Material GetMaterialAtResources(string matName)
    {
        // Resources.Load returns null when nothing exists at the path, and the as-cast also gives
        // null for an asset that is not a Material.
        Material mat = Resources.Load(_materialsPath + matName) as Material;
        return mat;
    }

    /// <summary>
    /// Spawns one sprite from the current item folder; for example, id 11_0 loads 11_0.png. The Z
    /// rotation is a random integer from 0 up to maxAngle with the upper bound excluded, so 360
    /// allows any whole angle and 5 allows 0 to 4 degrees.
    /// </summary>
    public Transform CreateOneItem(Transform root, Vector2 pos, string id, int maxAngle = 360, bool play = false, bool mask = false, string matName = "")
    {
        GameObject item = Instantiate(itemPrefabs);
        item.GetComponent<DynamicAsset>().url = _curItemPath + id + ".png";
        StartCoroutine(SetImgNativeSize(item.GetComponent<Image>()));
        item.transform.parent = root;
        item.transform.localScale = Vector3.one;
        item.transform.localEulerAngles = new Vector3(0, 0, Random.Range(0, maxAngle));
        if (!play)
        {
            item.transform.position = pos;
        }
        else
        {
            // With play set, the item appears 0.5 world units above pos and drops to pos.y over
            // 0.5 s.
            item.transform.position = new Vector2(pos.x, pos.y + 0.5f);
            item.transform.DOMoveY(pos.y, 0.5f);
        }
        if (mask)
        {
            item.transform.GetComponent<Image>().material = GetMaterialAtResources(matName);
        }
        return item.transform;
    }

    /// <summary>
    /// 生成装饰个体
    /// </summary>
    /// <param name="root">装甲父对象</param>
    /// <param name="pos">生成的位置</param>
    public void CreateItemSpecial(Transform root, Vector2 pos, bool left = true, bool mask = false, string matName = "")
    {
        // Candy and fruit spawn one item at any angle. Candy ids 11 and 12 are the exception: they
        // spawn two layered pieces, _0 and _1, with a rotation bound of 45 on the left and -45 on
        // the right.
        if (_type == 0 || _type == 1)
        {
            if (_type == 0)
            {
                if (_itemID == 11 || _itemID == 12)
                {
                    int maxAngle = left ? 45 : -45;
                    CreateOneItem(root, pos, _itemID + "_0", maxAngle, false, mask, matName);
                    CreateOneItem(root, pos, _itemID + "_1", maxAngle, false, mask, matName);
                    return;
                }
            }
            CreateOneItem(root, pos, _itemID.ToString(), 360, false, mask, matName);
        }
        else if (_type == 3 || _type == 5)
        {
            // Syrup and coating get only a slight random tilt, with a bound of 5.
            CreateOneItem(root, pos, _itemID.ToString(), 5, false, mask, matName);
        }
        else if (_type == 4)
        {
            // For cream the bound is itself random, 0 to 29 on the left and -30 to -1 on the
            // right.
            int maxAngle = left ? Random.Range(0, 30) : Random.Range(-30, 0);
            CreateOneItem(root, pos, _itemID.ToString(), maxAngle, false, mask, matName);
        }
        else
        {
            MyUtil.PlayOnceM("Shake sprinkles");
            // Integer Random.Range excludes the upper bound, so this spawns 3, 4 or 5 pieces.
            int itemCount = Random.Range(3, 6);
            MyUtil.Log("生成个数" + itemCount);
            // Ids 6, 7, 8, 10 and 11 have three sprite variants, cycled by i % 3; for example,
            // five pieces load _0, _1, _2, _0, _1.
            if (_itemID >= 6 && _itemID <= 11 && _itemID != 9)
            {
                for (int i = 0; i < itemCount; i++)
                {
                    // The offsets are 0, 1/8 or 2/8 in x and 0, 1/6 or 2/6 in y, always up and to
                    // the right of pos.
                    float x = Random.Range(0, 3) / 8f;
                    float y = Random.Range(0, 3) / 6f;
                    Vector2 itemPos = new Vector2(pos.x + x, pos.y + y);
                    CreateOneItem(root, itemPos, _itemID + "_" + i % 3, 360, true, mask, matName);
                }
            }
            else
            {
                for (int i = 0; i < itemCount; i++)
                {
                    float x = Random.Range(0, 3) / 8f;
                    float y = Random.Range(0, 3) / 6f;
                    Vector2 itemPos = new Vector2(pos.x + x, pos.y + y);
                    CreateOneItem(root, itemPos, _itemID.ToString(), 360, true, mask, matName);
                }
            }
        }
    }

    /// <summary>
    /// 重置生成的装饰
    /// </summary>
    public void ResetItem(Transform root)
    {
        // Destroy takes effect at the end of the frame, so childCount and the indices stay stable
        // while this loop runs.
        for (int i = 0; i < root.childCount; i++)
        {
            Destroy(root.GetChild(i).gameObject);
        }
    }

    private void SetSelState(int id)
    {
        // The highlight becomes the first child of itemlist, so it draws beneath the icons, and is
        // then placed at the chosen icon's local position.
        selState.parent = itemlist;
        selState.SetSiblingIndex(0);
        selState.localPosition = items[id].transform.localPosition;
        MyUtil.Showobject(selState, true);
    }

    #endregion

    #region 按钮事件

    public void BtnEvent_SelectType(int index)
    {
        // Each LockItem is given the new category and stays active only when its CheckUnlockState
        // returns true.
        for (int i = 0; i < lockItems.Length; i++)
        {
            lockItems[i].SetDecorateType(index);
            lockItems[i].gameObject.SetActive(lockItems[i].CheckUnlockState());
        }

        MyUtil.PlayOnceM("Sparkle Pop Bonus");
        MyUtil.Showobject(mask, true);
        SetItemIcon(index);
        SetPageState(index);
        ContentAnimi();
        // The highlight goes back under downRoot and is hidden, because the new category has no
        // item chosen yet.
        selState.parent = downRoot;
        MyUtil.Showobject(selState, false);
        beginDecorate = false;
        if (index == 5)
        {
            MakeFoodsMgr.instnce.resetCoating = false;
        }
    }

    public void BtnEvent_SelectItem(Transform t)
    {
        MyUtil.PlayRandM(RandAudio, 0.5f);
        // Slot names are zero-based numbers: a slot named 0 selects item 1 (1.png) and highlights
        // items[0]. A non-numeric name makes int.Parse throw.
        int id = int.Parse(t.name) + 1;
        _itemID = id;
        MyUtil.Log("选取的物品" + id);
        beginDecorate = true;
        SetSelState(id - 1);
        if (_type == 5)
        {
            MakeFoodsMgr.instnce.resetCoating = false;
        }
    }

    public void ShowHand(Vector2 pos, bool show = true)
    {
        // The prompt is always positioned first; when show is false it is then hidden right away.
        MyUtil.HandPromptClick(handClick, pos);
        if (!show)
        {
            MyUtil.Showobject(handClick, false);
        }
    }

    public void BtnEvent_Next()
    {

    }

    #endregion
}
