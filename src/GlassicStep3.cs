/*
 * Runs the milk, sugar and egg preparation stage as chained DOTween animations gated by the shared
 * MakeFoodsMgr.instnce.mStep. MyStart binds the milk box's drag and trigger components, subscribes
 * their events once, resets every prop to its start pose and slides the milk box in. When that
 * slide ends, the bowls slide in and dragging is enabled. Dropping the box on its trigger moves it
 * into pouring position, and clicks then pour milk, spoon sugar and break two eggs. Button
 * handlers accept input only at mStep 1, 3 and 5, and between consecutive gates the code calls
 * NextmStep twice: once when the click is accepted and once when its animation ends. After the
 * second egg, the Next button hands off to GlassicStep4.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class GlassicStep3 : MonoBehaviour
{
	public Glassic glassic;
	public DynamicAsset bowl;
	//物品
	public DynamicAsset sugarBowl;
	public DynamicAsset egg1;
	public DynamicAsset egg2;
	public DynamicAsset spoon;
	public DynamicAsset sugar;//特效
	public DynamicAsset yolk1;
	public DynamicAsset yolk2;
	public DynamicAsset milkBox;
	//提示
	public Transform handClick;
	public Transform handMove;
	public Transform arrow;
	//飞溅效果
	public Transform flowMilk;
	//碗里的牛奶
	public Transform milkInBowl;
	public Button btnNext;

	private CheckTrigger _milkCheck;
	private UGUIDrag _dragMilkBox;
	/// <summary>
	/// Blocks a second egg click while one egg is still animating; _beatEggCount reaching 2 ends
	/// the stage.
	/// </summary>
	private bool _isBeatEgg;
	private int _beatEggCount;
	/// <summary>
	/// Keeps repeated MyStart calls from subscribing the same handlers again.
	/// </summary>
	private bool _eventAdded;

	/// <summary>
	/// root[0] becomes the milk box's parent while pouring.
	/// </summary>
	public Transform[] root = new Transform[2];
	private string _imgPath = "SHAKE5015/MakeFoodsScene/Fish/Step1/";
	private string _imgpath1 = "SHAKE5015/MakeFoodsScene/PeanutIcecream/Step1/";


	public void MyStart ()
	{
		InitComponent ();
		AddEvent ();
		InitStep3 ();
		MilkCheeseEner ();
	}

	#region Init
	/// <summary>
	/// Must run before AddEvent and InitStep3, which both use these references.
	/// </summary>
	void InitComponent ()
	{
		_dragMilkBox = milkBox.GetComponent<UGUIDrag> ();
		_milkCheck = milkBox.GetComponent<CheckTrigger> ();
	}

	void AddEvent ()
	{
		if (_eventAdded)
			return;
		_eventAdded = true;
		_dragMilkBox.OnBeginDragAction += OnMilkBoxBeginDrag;
		_dragMilkBox.OnEndDragAction += OnMilkBoxEndDrag;
		_milkCheck.OnTriggerEnterAction += OnMilkEnter;
	}

	void InitStep3 ()
	{
		// Big step 2 with the minor step reset to 0, the base for the 1/3/5 gates below.
		MakeFoodsMgr.instnce.bStep = 2;
		MakeFoodsMgr.instnce.mStep = 0;
		_isBeatEgg = false;
		_beatEggCount = 0;
		sugarBowl.url = _imgPath + "sugar0.png";
		egg1.url = _imgPath + "egg0.png";
		egg2.url = _imgPath + "egg0.png";
		sugarBowl.transform.localPosition = new Vector3 (600, 80, 0);
		MyUtil.SetImageAlpha (egg1.transform, 1);
		MyUtil.SetImageAlpha (egg2.transform, 1);
		MyUtil.SetRaycastTarget (egg1.transform, true);
		MyUtil.SetRaycastTarget (egg2.transform, true);
		StartCoroutine (MyUtil.SetImgNativeSize (egg1.transform, 0.1f));
		StartCoroutine (MyUtil.SetImgNativeSize (egg2.transform, 0.1f));
		egg1.transform.localPosition = new Vector3 (600, 0, 0);
		egg2.transform.localPosition = new Vector3 (600, -10);
		yolk1.transform.localPosition = new Vector3 (-44, -196, 0);
		yolk1.gameObject.SetActive (false);
		yolk2.transform.localPosition = new Vector3 (-44, -196, 0);
		yolk2.gameObject.SetActive (false);
		handClick.gameObject.SetActive (false);
		handClick.localPosition = Vector2.zero;
		spoon.gameObject.SetActive (false);
		spoon.url = _imgPath + "sugar_spoon0.png";
		spoon.transform.localPosition = new Vector2 (-130, 170);
		spoon.transform.localRotation = new Quaternion (0, 0, 0, 1);
		sugar.gameObject.SetActive (false);
		sugar.transform.localPosition = new Vector3 (47, -99, 0);

		btnNext.gameObject.SetActive (false);

		milkBox.url = _imgpath1 + "milk0.png";
		// Clears the trigger latch and locks dragging; PlayStep1 re-enables the drag only after
		// the bowls finish sliding in.
		_milkCheck.IsOnTriggerEnter = false;
		_dragMilkBox.enabled = false;

		MyUtil.SetOutPos (milkBox.transform, 159, 800);
		MyUtil.Showobject (arrow, false);
		MyUtil.Showobject (handMove, false);
		MyUtil.Showobject (milkInBowl, false);
		// A Y scale of 0 hides the pour stream until DropMilk animates it.
		flowMilk.localScale = new Vector3 (1, 0, 1);
	}
	#endregion

	//牛奶进入
	void MilkCheeseEner ()
	{
		MyUtil.PlayOnceM ("Tools slide in and out",0,1);
		MyUtil.PlayMoveX (milkBox.transform, -200, 1.25f).OnComplete (() => {
			PlayStep1 ();
		});
	}

	//牛奶移动
	void MilkMove ()
	{
		// After the box settles, the arrow appears and the box becomes clickable, so BtnEvent_Milk
		// can fire at the next gate.
		milkBox.transform.DOLocalMove (new Vector2 (175, -40), 0.85f).OnComplete (() => {
			MakeFoodsMgr.instnce.NextmStep ();
			MyUtil.Showobject (arrow, true);
			MyUtil.SetRaycastTarget (milkBox.transform, true);
		});
	}

	//牛奶倾倒
	void DropMilk ()
	{
		MyUtil.Showobject (arrow, false);
		// Moving the box under root[0] at sibling index 3 sets its draw order relative to the bowl
		// while pouring.
		milkBox.transform.parent = root [0];
		milkBox.transform.SetSiblingIndex (3);
		//牛奶倾斜
		MyUtil.PlayRoateZ (milkBox.transform, 70, 0.85f).OnComplete (() => {
			//奶液滑下
			Tweener tw = milkInBowl.DOScaleY (1, 1.5f).OnStart (() => {
				MyUtil.PlayOnceM("Pouring juice",0,1);
				MyUtil.Showobject(flowMilk,true);
				milkInBowl.localScale = new Vector3(1,0.69f,1);
				MyUtil.Showobject(milkInBowl,true);
				flowMilk.DOScaleY(1.8f,0.5f).SetLoops(3, LoopType.Restart);
			});
			tw.OnComplete (() => {
				MyUtil.Showobject(flowMilk,false);
				MyUtil.PlayRoateZ (milkBox.transform, 0, 0.85f).OnComplete (() => {
					//奶液瓶返回
					MyUtil.PlayMoveX (milkBox.transform, 800, 1.25f).OnStart (() => {
						MyUtil.HandPromptClick(handClick,new Vector2(58,32));
						MakeFoodsMgr.instnce.NextmStep();
					});
				});
			});
		});
	}

	//碗走入屏幕
	void PlayStep1 ()
	{
		MyUtil.PlayOnceM("Tools slide in and out",0,1);
		sugarBowl.transform.DOLocalMoveX (-40, 1.5f);
		egg1.transform.DOLocalMoveX (0, 1.55f);
		Tweener tw = egg2.transform.DOLocalMoveX (86, 1.6f);
		tw.OnComplete (() => {
			MyUtil.HandPromptMove (handMove, new Vector2 (-156, 15), new Vector2 (58, -213), 2.5f, LoopType.Restart, true, null);
			_dragMilkBox.enabled = true;
		});
	}

	/// <summary>
	/// Waits the given seconds, then shows or hides the click hand and moves it to pos.
	/// </summary>
	IEnumerator HandPrompt_1 (Vector2 pos, float dalay = 1, bool show = true)
	{
		yield return new WaitForSeconds (dalay);
		handClick.gameObject.SetActive (show);
		handClick.localPosition = pos;
	}

	//勺子撒糖
	void PlaySpoon ()
	{
		spoon.gameObject.SetActive (true);
		// The spoon waits 1 s, moves over the bowl, tilts to 25 degrees, then switches image and
		// drops sugar.
		Tweener tw = spoon.transform.DOLocalMove (new Vector2 (118, -32), 1f).SetDelay (1f);
		tw.OnComplete (() => {
			Tweener tw2 = spoon.transform.DOLocalRotate (new Vector3 (0, 0, 25), 0.5f);
			tw2.OnComplete (() => {
				spoon.url = _imgPath + "sugar_spoon1.png";
				SugarDropDown ();
			});
		});
	}

	//开始滴糖
	void SugarDropDown ()
	{
		MyUtil.PlayOnceM("Pour Cereal",0,1);
		sugar.gameObject.SetActive (true);
		Tweener tw = sugar.transform.DOLocalMoveY (-296, 0.8f);
		tw.OnComplete (() => {
			MyUtil.PlayOnceM("Fabulous",0,1);
			// Snaps the sugar to x 0 at its final Y, not only the Y that was tweened.
			sugar.transform.localPosition = new Vector3 (0, -296, 0);
			//碗移走
			sugarBowl.transform.DOLocalMoveX (-500, 1f);
			Tweener tw2 = spoon.transform.DOLocalMoveX (500, 1f);
			tw2.OnComplete (() => {
				MyUtil.HandPromptClick (handClick, new Vector2 (286, 12));
				MakeFoodsMgr.instnce.NextmStep ();
			});
		});
	}

	//打蛋
	void BeatEggs (Transform egg)
	{
		MyUtil.Log (egg.name + "动画");
		_isBeatEgg = true;
		MyUtil.SetRaycastTarget (egg, false);
		Tweener tw = egg.DOLocalMove (new Vector2 (160, -199), 0.85f).SetDelay (0.85f);
		tw.OnComplete (() => {
			MyUtil.PlayOnceM("Hit glass",1,1);
			// Four yoyo loops give two out-and-back knocks before the shell breaks.
			Tweener tw2 = egg.DOLocalMoveX (200, 0.3f).SetDelay (0.25f).SetLoops (4, LoopType.Yoyo);
			tw2.OnComplete (() => {
				MyUtil.PlayOnceM("Egg break",0,1);
				egg.GetComponent<DynamicAsset> ().url = _imgPath + "egg1.png";
				EggDropDown (egg);
			});
		});
	}

	//蛋液滴落
	void EggDropDown (Transform egg)
	{
		// The yolk is chosen by GameObject name; any egg not named "egg1" uses yolk2.
		Transform yolk = egg.name == "egg1" ? yolk1.transform : yolk2.transform;
		Tweener tw = egg.DOLocalMove (new Vector3 (-56.5f, -135, 0), 0.85f).SetDelay (0.3f);
		tw.OnComplete (() => {
			MyUtil.PlayOnceM("Nice",0,1);
			StartCoroutine (EggOut (egg, yolk));
		});
	}

	//滴落之后
	IEnumerator EggOut (Transform egg, Transform yolk)
	{
		// Each image change is followed by a short wait and then SetNativeSize, so the shell
		// resizes after each new url is set.
		egg.GetComponent<DynamicAsset> ().url = _imgPath + "egg2.png";
		yield return new WaitForSeconds (0.1f);
		egg.GetComponent<Image> ().SetNativeSize ();
		yield return new WaitForSeconds (0.85f);
		egg.GetComponent<DynamicAsset> ().url = _imgPath + "egg3.png";
		yield return new WaitForSeconds (0.05f);
		egg.GetComponent<Image> ().SetNativeSize ();
		yolk.gameObject.SetActive (true);
		Tweener tw = yolk.transform.DOLocalMoveY (-326.8f, 0.8f);
		tw.OnComplete (() => {
			yolk.transform.localPosition = new Vector3 (-63.8f, -326.8f, 0);
			egg.GetComponent<Image> ().DOFade (0, 0.85f);
			_isBeatEgg = false;
			_beatEggCount++;
			// After two eggs have finished, the stage advances and Next appears.
			if (_beatEggCount >= 2) {
				MyUtil.Log ("打蛋完成，准备下一步,撒面粉");
				MakeFoodsMgr.instnce.NextmStep ();
				btnNext.gameObject.SetActive (true);
			}
		});
	}
	#region 拖动牛奶盒
	//牛奶拖动事件
	void OnMilkBoxBeginDrag (UGUIDrag drag, PointerEventData eventData)
	{
		MyUtil.Log ("开始拖动");
		milkBox.url = _imgpath1 + "milk1.png";
		// Stops tweens on the handMove target so the drag prompt does not keep looping during the
		// drag.
		DOTween.Kill (handMove, false);
		MyUtil.Showobject (handMove, false);
	}

	void OnMilkBoxEndDrag (UGUIDrag drag, PointerEventData eventData)
	{
		MyUtil.Log ("拖动结束: ");
		milkBox.url = _imgpath1 + "milk0.png";
	}

	void OnMilkEnter (Collider2D collider)
	{
		// The latch makes a single entry count; later trigger hits are ignored until InitStep3
		// clears it.
		if (!_milkCheck.IsOnTriggerEnter) {
			_milkCheck.IsOnTriggerEnter = true;
			_dragMilkBox.enabled = false;
			MilkMove ();
			MyUtil.Showobject (handMove, false);
		}
	}
	#endregion
	#region 点击事件

	public void BtnEvent_Sugar ()
	{
		// Accepted only at gate 3; the sugar animation ends with another NextmStep that opens the
		// egg gate.
		if (MakeFoodsMgr.instnce.mStep == 3) {
			MyUtil.Log ("点击糖罐");
			MakeFoodsMgr.instnce.NextmStep ();
			handClick.gameObject.SetActive (false);
			sugarBowl.url = _imgPath + "sugar1.png";
			PlaySpoon ();
		}
	}

	public void BtnEvent_Milk ()
	{
		if (MakeFoodsMgr.instnce.mStep == 1) {
			MakeFoodsMgr.instnce.NextmStep ();
			DropMilk ();
		}
	}

	public void BtnEvent_Egg (Transform egg)
	{
		// Accepted only at gate 5 and while no egg is animating, so eggs break one at a time.
		if (MakeFoodsMgr.instnce.mStep == 5 && !_isBeatEgg) {
			MyUtil.Log ("点击鸡蛋");
			handClick.gameObject.SetActive (false);
			BeatEggs (egg);
		}
	}
	//下一步
	public void BtnEvent_NextStep ()
	{
		MyUtil.Showobject (glassic.steps [2].transform, false);
		MyUtil.Showobject (glassic.steps [3].transform, true);
		glassic.steps [3].GetComponent<GlassicStep4> ().MyStart ();
	}
	#endregion
}
