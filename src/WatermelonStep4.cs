/*
 * Runs the decorating step. Tools slide in, the treat drops into place and the decorate manager
 * opens, and then each tap on the cream or watermelon area adds a piece under its own root. Next
 * closes decorating, snapshots the result for the menu and starts eating, in that order. The order
 * matters because the coroutine hides btnNext for the capture and waits a frame before eating. The
 * cream image comes from the creamIndex chosen in step 3, and the reset and next buttons appear
 * only after the first piece is placed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class WatermelonStep4 : MonoBehaviour {
	public Watermelon watermelonScript;
	public Transform btnNext;
	public Transform foodRoot,watermelonItemRoot,creamRoot,btnReset;
	public Transform shipDown,shipOut;
	public Transform food;
	public DynamicAsset cream;
	public Image[] maskList;
	bool _firstDec = true;
	string _imgPathIcecream = "SHAKE5015/MakeFoodsScene/Fish/Step7/icecream";

	// Use this for initialization
	void Start () {
		InitStep4();
		Enter();
	}

	void InitComponent(){
	}

	void AddEvent(){
	}

	void InitStep4(){
		MakeFoodsMgr.instnce.bStep = 3;
		MakeFoodsMgr.instnce.mStep = 0;
		_firstDec = true;
		MyUtil.Showobject(btnNext, false);
		MyUtil.Showobject(btnReset, false);
		MyUtil.SetOutPos(shipDown,-130,800);
		MyUtil.SetOutPos(shipOut,-130,800);

		// creamIndex is 1-based, so flavour 3 loads icecream3.png.
		cream.url = _imgPathIcecream + watermelonScript.creamIndex + ".png";
	}

	void Enter(){
		MyUtil.PlayOnceM("Tools slide in and out",0,1);
		MyUtil.PlayMoveX(shipDown,0,1.25f);
		MyUtil.PlayMoveX(shipOut,0,1.25f).OnComplete(()=>{
			// The treat waits 0.5 s after the tools stop, then drops over 1.25 s before decorating
			// opens.
			foodRoot.DOLocalMoveY(-135,1.25f).SetDelay(0.5f).OnComplete(()=>{
				MakeFoodsMgr.instnce.decorateMgr.gameObject.SetActive(true);
				MakeFoodsMgr.instnce.decorateMgr.ShowMe();
				MakeFoodsMgr.instnce.decorateMgr.ShowType(3,false);
				MakeFoodsMgr.instnce.decorateMgr.ShowType(4,false);
				MakeFoodsMgr.instnce.decorateMgr.ShowType(5,false);
			});
		});
	}

	IEnumerator CaptureForTheMenu()
    {
        List<Transform> objList = new List<Transform>();
        objList.Add(btnNext);

        MakeFoodsMgr.instnce.eatFood.InitHideObj(objList);
        MakeFoodsMgr.instnce.eatFood._capture.ShowObj(false);
        // The capture sits between ShowObj(false) and ShowObj(true), so the hidden objects are
        // left out of the picture only.
        Texture2D tex = MakeFoodsMgr.instnce.eatFood._capture.CaptureTexture2D(true);
        MakeFoodsMgr.instnce.eatFood._capture.ShowObj(true);
        MakeFoodsMgr.instnce.SetMenu(MakeFoodsMgr.instnce.eatFood._capture.CaptureSprite(tex));

        // Waiting a frame lets the capture finish before eating changes the view.
        yield return new WaitForEndOfFrame();
        Eat();
    }

	void Eat(){
		MyUtil.Showobject(btnNext,false);
		List<Transform> list = new List<Transform>();
		list.Add(shipDown);
		list.Add(shipOut);
		for(int i = 0;i < maskList.Length;i++)
			maskList[i].material = MyUtil.GetMaterialAtResources("ShipMask");
		MakeFoodsMgr.instnce.eatFood.eatOverValue = 0.075f;
		MakeFoodsMgr.instnce.eatFood.SetBoxInfo(Vector2.zero,new Vector2(4,3));
		StartCoroutine(MakeFoodsMgr.instnce.eatFood.ScreenshotToEat(food,list,false));
	}

	// Update is called once per frame
	void Update () {
		// _firstDec latches, so the hand hint shows only once, on the first frame decorating is
		// on.
		if(MakeFoodsMgr.instnce.decorateMgr.beginDecorate == true && _firstDec == true){
			MakeFoodsMgr.instnce.decorateMgr.ShowHand(Vector2.zero);
			_firstDec = false;
		}
	}

	#region Button Event

	public void BtnEvent_Cream(bool left) {
		if (MakeFoodsMgr.instnce.decorateMgr.beginDecorate ==true) {
			MyUtil.Log ("点击了cream");
			MakeFoodsMgr.instnce.decorateMgr.CreateItemSpecial (creamRoot,MyUtil.GetTouchWorldPos (), left,true,"ShipMask");
			MyUtil.Showobject(btnReset,true);
			MyUtil.Showobject(btnNext,true);
			MakeFoodsMgr.instnce.decorateMgr.ShowHand(Vector2.zero,false);
		}
	}
	public void BtnEvent_Watermelon(bool left)
	{
		// Unlike cream, watermelon pieces are refused while the decorate Type is 2.
		if (MakeFoodsMgr.instnce.decorateMgr.beginDecorate ==true && MakeFoodsMgr.instnce.decorateMgr.Type != 2){
			MyUtil.Log ("点击了西瓜");
			MakeFoodsMgr.instnce.decorateMgr.CreateItemSpecial (watermelonItemRoot,MyUtil.GetTouchWorldPos (), left,true,"ShipMask");
			MyUtil.Showobject(btnReset,true);
			MyUtil.Showobject(btnNext,true);
			MakeFoodsMgr.instnce.decorateMgr.ShowHand(Vector2.zero,false);
		}
	}
	public void BtnEvent_Reset(){
		// Only the confirm callback clears both roots, and cancel does nothing.
		MakeFoodsMgr.instnce.ShowTips (TipsManager.reset, () => {
			MyUtil.Showobject(btnReset,false);
			MakeFoodsMgr.instnce.decorateMgr.ResetItem (watermelonItemRoot);
			MakeFoodsMgr.instnce.decorateMgr.ResetItem (creamRoot);
			MyUtil.PlayOnceM("Fall down",0,1);
		}, () => {
		});
	}
	public void BtnEvent_Next(){
		// Decorating stops and its UI hides first, so neither shows in the menu snapshot.
		MakeFoodsMgr.instnce.decorateMgr.beginDecorate = false;
		MakeFoodsMgr.instnce.decorateMgr.gameObject.SetActive(false);
		MyUtil.Showobject(btnReset,false);
		MyUtil.Showobject(btnNext,false);
		StartCoroutine (CaptureForTheMenu ());
	}
	#endregion
}
