/*
 * Runs the cream-and-decoration stage of the glassic build, using the shared MakeFoodsMgr.instnce
 * for step numbers, the decoration manager and the eat screenshot. MyStart resets this stage,
 * slides the flavour scroll list in and, after a delay, masks and locks flavour buttons from
 * glassic.CreamMakeList. Picking a flavour hands control to GlassicStep3, and cream objects made
 * by CreateCream sit under creamRoot, whose child count drives the Next button and the capture
 * size. BtnEvent_Next works in two phases: the first press opens decoration, and the second closes
 * it and starts the screenshot-to-eat coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Events;
public class GlassicStep2 : MonoBehaviour {
	public Glassic glassic;
	public ScrollRect sr;
	public Transform[] AddMask = new Transform[6];
	public Transform btnNext;
	public Transform handMove;
	//奶油
	public Transform creamRoot;  
	public Transform btnReset;
	public GameObject creamObj;
	public DynamicAsset cone;
	public DynamicAsset coneDes;
	//装饰棒
	public Transform[] creamDecRoot = new Transform[2];
	//撒屑特效
	public Particle2DUGUI p;

	/// <summary>
	/// Neither flag is reset in InitStep2, so the decorate hand hint and the scroll hand prompt
	/// each run at most once per component lifetime.
	/// </summary>
	bool _firstDec = true;
	bool _showHandMove = true;
	UGUIDrag _curDragCream;
	public UGUIDrag CurDragItem
	{
		get{
			return _curDragCream;
		}
		set{
			_curDragCream = value;
		}
	}

	CheckTrigger _creamTriger;
	/// <summary>
	/// False until the first Next press; after that, BtnEvent_Next takes its finishing branch
	/// instead of opening decoration again.
	/// </summary>
	bool _decorateOver;
	/// <summary>
	/// Set when a cream touches a "line" collider; while true, Update keeps Next visible exactly
	/// when creamRoot has children.
	/// </summary>
	bool _checkCount;

	/// <summary>
	/// InitStep2 appends the cone id and "_1.png", so cone id 3 gives ".../cone/cone3_1.png".
	/// </summary>
	string _conepath = "SHAKE5015/MakeFoodsScene/Glassic/Step2/cone/cone";
	string _creamPath = "SHAKE5015/MakeFoodsScene/Glassic/Step2/cream/";

	public void MyStart ()
	{
		InitComponent ();
		AddEvent ();
		InitStep2 ();
		StartCoroutine (InitMakeCream ());
		Enter ();
	}

	#region Init
	void OnEnable ()
	{

	}

	void InitComponent ()
	{
	}

	void AddEvent ()
	{

	}

	void InitStep2 ()
	{
		// Big step 1 with the minor step reset to 0, so any later mStep checks start from a clean
		// count.
		MakeFoodsMgr.instnce.bStep = 1;
		MakeFoodsMgr.instnce.mStep = 0;
		_decorateOver = false;
		MyUtil.Showobject (btnNext, false);
		MyUtil.Showobject (btnReset, false);
		MyUtil.Showobject (handMove, false);
		//内容左移
		MyUtil.SetOutPos (sr.transform, -60, -800);
		// Lowers the cream area; ShowDecorate later tweens the same parent up to y -150 or -250.
		creamRoot.parent.localPosition = new Vector2 (140, -400);
		MyUtil.SetImageAlpha (coneDes.transform, 0);
		cone.url = _conepath + glassic.TheConeId + "_1.png";
	}

	/// <summary>
	/// After 1.5 s, a flavour whose CreamMakeList entry is true loses its mask and gets a
	/// non-interactable button. makeCreamId -1 means no flavour yet; otherwise ids start at 5, so
	/// id 7 plays the effect on slot 2.
	/// </summary>
	IEnumerator InitMakeCream ()
	{
		yield return new WaitForSeconds (1.5f);
		for (int i = 0; i < 6; i++) {
			AddMask[i].gameObject.SetActive (!glassic.CreamMakeList[i]);
			AddMask [i].parent.GetComponent<Button> ().interactable = !glassic.CreamMakeList [i];
			if (glassic.makeCreamId != -1) {
				Particle2DUGUI particle = AddMask [glassic.makeCreamId - 5].parent.GetChild(0).GetComponent<Particle2DUGUI> ();
				MyUtil.PlayOnceParticle (particle, true, "Magic effect");
			}
		}
	}
	#endregion

	void Enter(){
		SREnter ();
	}

	void SREnter(){
		// With makeCreamId -1 the index is -6, so the scroll-to-flavour tween is skipped.
		int index = glassic.makeCreamId - 5;
		MyUtil.PlayOnceM ("Slide the sight", 0, 1);
		MyUtil.PlayOnceM ("Wow So many flavors",0,1);
		// 内容跑到下一层
		sr.content.SetLocalPosY(-500);
		MyUtil.PlayMoveX (sr.transform, -221f, 1.25f).OnComplete (()=>{
			if (index > 0) {
				// Example: id 8 gives index 3 and a target content Y of -448 + 540 + 40 = 132.
				sr.content.DOLocalMoveY (-448 + 180 * index + 40, 0.85f);
			}
			if (_showHandMove) {
				_showHandMove = false;
				//提示滚动
				MyUtil.HandPromptMove (handMove, new Vector2 (-117, 260), new Vector2 (190, -225), 2.5f,LoopType.Restart,true,null);
			}
		});
	}

	#region 创建奶油
	/// <summary>
	/// Each cream becomes a child of creamRoot, which Update, ShowDecorate and BtnEvent_Next count.
	/// Scale is random between 1.15 and 1.3. _creamTriger only keeps the latest cream's trigger,
	/// but every cream stays subscribed to the enter and exit handlers.
	/// </summary>
	public Transform CreateCream (Vector2 pos, int id)
	{
		GameObject go = Instantiate (creamObj);
		go.SetActive (true);
		go.transform.parent = creamRoot;
		go.transform.position = pos;
		float scale = UnityEngine.Random.Range (1.15f, 1.3f);
		go.transform.localScale = new Vector2 (scale, scale);
		go.GetComponent<DynamicAsset> ().url = _creamPath + id + ".png";
		_creamTriger = go.GetComponent<CheckTrigger> ();
		_creamTriger.OnTriggerEnterAction += OnCreamEnter;
		_creamTriger.OnTriggerExitAction += OnCreamExit;
		return go.transform;
	}
	#endregion
		
	void ShowDecorate ()
	{
		MakeFoodsMgr.instnce.decorateMgr.gameObject.SetActive (true);
		MakeFoodsMgr.instnce.decorateMgr.ShowMe ();
		MakeFoodsMgr.instnce.decorateMgr.ShowType (3, false);
		//创建成功后,奶油下移
		int childCount = creamRoot.childCount;
		// Taller stacks of three or more creams move further down (-250 instead of -150) to stay
		// in frame.
		int offY = childCount >= 3 ? -250 : -150;
		creamRoot.parent.DOLocalMove (new Vector2 (0,offY),1.25f);
		sr.transform.DOLocalMoveX (-800,0.85f);
	}

	void OnCreamEnter (Collider2D coll)
	{
		MyUtil.PlayOnceM ("Bread fall",0,1);
		if (coll.transform.CompareTag ("line")) {
			_checkCount = true;
			MyUtil.Showobject (btnNext, true);
		}
	}

	void OnCreamExit (Collider2D coll)
	{
		if (coll.transform.CompareTag ("line")) {
			MyUtil.Showobject (btnNext, false);
		}
	}

	/// <summary>
	/// The Next visibility check runs before the zero-child check, so emptying creamRoot hides Next
	/// once and then stops further checks.
	/// </summary>
	void Update ()
	{
		//计算奶油总量
		if (_checkCount) {
			if (creamRoot.childCount > 0) {
				MyUtil.Showobject (btnNext, true);
			} else {
				MyUtil.Showobject (btnNext, false);
			}
		}
		//如果奶油召唤为0
		if (creamRoot.childCount == 0) {
			_checkCount = false;
		}
		//开始装饰，显示类型
		if (MakeFoodsMgr.instnce.decorateMgr.beginDecorate && _firstDec && MakeFoodsMgr.instnce.decorateMgr.Type != 5) {
			MakeFoodsMgr.instnce.decorateMgr.ShowHand (Vector2.zero);
			_firstDec = false;
		}
		//装饰涂层
		if (MakeFoodsMgr.instnce.decorateMgr.beginDecorate && MakeFoodsMgr.instnce.decorateMgr.Type == 5 && !MakeFoodsMgr.instnce.resetCoating) {
			MakeFoodsMgr.instnce.resetCoating = true;
			p.Play ();
			int itemID = MakeFoodsMgr.instnce.decorateMgr.ItemID;
			coneDes.url = "SHAKE5015/MakeFoodsScene/Decorate/coating/" + itemID + ".png";
			MyUtil.SetImageAlpha (coneDes.transform, 1);
			MyUtil.Showobject (btnReset, true);
			MyUtil.Showobject (btnNext, true);
			MakeFoodsMgr.instnce.decorateMgr.ShowHand (Vector2.zero, false);

		}
	}

	/// <summary>
	/// Three capture tiers by cream count; a count of 0 or 1 falls into the last branch.
	/// </summary>
	void SetCaptureByCount (int count)
	{
		if (count >= 3) {
			MakeFoodsMgr.instnce.classicPos = new Vector2 (-135, 165);
			MakeFoodsMgr.instnce.classicSize = new Vector2 (200, 280);
			MakeFoodsMgr.instnce.eatFood.SetBoxInfo (Vector2.zero, new Vector2 (4, 9.8f));
		} else if (count == 2) {
			MakeFoodsMgr.instnce.classicPos = new Vector2 (-135, 180);
			MakeFoodsMgr.instnce.classicSize = new Vector2 (222, 300);
			MakeFoodsMgr.instnce.eatFood.SetBoxInfo (Vector2.zero, new Vector2 (4, 8f));
		} else {
			MakeFoodsMgr.instnce.classicPos = new Vector2 (-135, 210);
			MakeFoodsMgr.instnce.classicSize = new Vector2 (250, 350);
			MakeFoodsMgr.instnce.eatFood.SetBoxInfo (new Vector2 (0, -1), new Vector2 (4, 6.5f));
		}
	}
	#region 点击事件
	/// <summary>
	/// The button index is stored directly as makeCreamId, the 5-based id that SREnter and
	/// InitMakeCream subtract 5 from.
	/// </summary>
	public void BtnEvent_AddCream (int index)
	{
		MyUtil.PlayOnceM ("Click button",0,1);
		MyUtil.PlayOnceM ("Lets start to make a new flavor", 1,1);
		glassic.makeCreamId = index;
		glassic.SetCurCream ();
		MyUtil.Showobject (glassic.steps [1].transform, false);
		MyUtil.Showobject (glassic.steps [2].transform, true);
		glassic.steps [2].GetComponent<GlassicStep3> ().MyStart ();
	}

	public void BtnEvent_Next ()
	{
		if (!_decorateOver) {
			_decorateOver = true;
			ShowDecorate ();
		} else {
			_checkCount = false;
			MyUtil.Showobject (btnReset, false);
			MyUtil.Showobject (btnNext, false);
			MakeFoodsMgr.instnce.decorateMgr.beginDecorate = false;
			MakeFoodsMgr.instnce.decorateMgr.gameObject.SetActive (false);
			List<Transform> cloneList = null;
			int count = creamRoot.childCount;
			SetCaptureByCount (count);
			// Only creams beyond the third are collected, last to first. For example, 5 children
			// give children 4 then 3; with three or fewer, null is passed.
			if (count > 3) {
				cloneList = new List<Transform> ();
				for (int i = creamRoot.childCount - 1; i > 2; i--) {
					cloneList.Add (creamRoot.GetChild (i));
				}
			}
			MakeFoodsMgr.instnce.eatFood.eatOverValue = 0.17f;
			StartCoroutine (MakeFoodsMgr.instnce.eatFood.ScreenshotToEat (cone.transform.parent, cloneList, true));
		}
	}
	//奶油装饰事件
	public void BtnEvent_CreamDec (bool left)
	{
		// Places a non-coating decoration at the touch point under creamDecRoot[0], then reveals
		// Reset and Next and hides the hint hand.
		if (MakeFoodsMgr.instnce.decorateMgr.beginDecorate && MakeFoodsMgr.instnce.decorateMgr.Type != 5) {
			MakeFoodsMgr.instnce.decorateMgr.CreateItemSpecial (creamDecRoot [0], MyUtil.GetTouchWorldPos (), left);
			MyUtil.Showobject (btnReset, true);
			MyUtil.Showobject (btnNext, true);
			MakeFoodsMgr.instnce.decorateMgr.ShowHand (Vector2.zero, false);
		}
	}

	public void BtnEvent_CreamDecDown ()
	{
		if (MakeFoodsMgr.instnce.decorateMgr.beginDecorate && MakeFoodsMgr.instnce.decorateMgr.Type != 5) {
			if (MakeFoodsMgr.instnce.decorateMgr.Type == 0) {
				//屏蔽骰子6面
				if (MakeFoodsMgr.instnce.decorateMgr.ItemID == 11 || MakeFoodsMgr.instnce.decorateMgr.ItemID == 12) {
					return;
				}
			}
			MakeFoodsMgr.instnce.decorateMgr.CreateItemSpecial (creamDecRoot [0], MyUtil.GetTouchWorldPos (), true, true);
			MyUtil.Showobject (btnReset, true);
			MyUtil.Showobject (btnNext, true);
			MakeFoodsMgr.instnce.decorateMgr.ShowHand (Vector2.zero, false);
		}
	}

	public void BtnEvent_ConemDec (bool left)
	{
		// Applies the chosen coating image to the cone overlay, as Update does for type 5.
		if (MakeFoodsMgr.instnce.decorateMgr.beginDecorate && MakeFoodsMgr.instnce.decorateMgr.Type == 5) {
			int itemID = MakeFoodsMgr.instnce.decorateMgr.ItemID;
			coneDes.url = "SHAKE5015/MakeFoodsScene/Decorate/coating/" + itemID + ".png";
			MyUtil.SetImageAlpha (coneDes.transform, 1);
			MyUtil.Showobject (btnReset, true);
			MyUtil.Showobject (btnNext, true);
			MakeFoodsMgr.instnce.decorateMgr.ShowHand (Vector2.zero, false);
		}
	}

	public void BtnEvent_Reset(){
		// Runs only after the player confirms the tip. It clears the decorations under
		// creamDecRoot[0], hides the coating and sets the resetCoating latch; cancelling does
		// nothing.
		MakeFoodsMgr.instnce.ShowTips (TipsManager.reset, () => {
			MyUtil.Showobject(btnReset,false);
			MakeFoodsMgr.instnce.decorateMgr.ResetItem (creamDecRoot [0]);
			MyUtil.SetImageAlpha (coneDes.transform, 0);
			MyUtil.PlayOnceM("Fall down",0,1);
			MakeFoodsMgr.instnce.resetCoating = true;
		},()=>{});
	}
	#endregion

}
