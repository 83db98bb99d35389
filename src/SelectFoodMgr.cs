/*
 * Shows the food selection screen. The five food buttons pop in one by one while the list scrolls
 * across them, and the mask blocks taps until that is done. A tap plays the food's particle and
 * sound, records the food id and event name in MyUtil, counts toward the rate prompt and loads the
 * MakeFoods scene. Update checks the rate prompt and the shared module display every frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SelectFoodMgr : MonoBehaviour {
	public ScrollRect scrollRect;
	public HorizontalLayoutGroup layout;
	public Button btnHome;
	public GameObject Mask;
	public GameObject blackMask;
	public Transform[] btnFoods = new Transform[5];
	bool _firstEnter = true;
	bool _showMask = true;
	bool _foodClick = true;
	public Particle2DUGUI[] particleFoods = new Particle2DUGUI[5];

	private string fuc  = string.Empty;
	// Use this for initialization

	void Awake()
	{
	}


	void Start () {
		_firstEnter = true;
		Init();

		StartCoroutine(PlayAnimiation());
	}

	void Init(){
		if (_firstEnter == true) {
			MyUtil.PlayOnceM("Wow So many yummy ice cream");
			_firstEnter = false;
		}
		scrollRect.content.SetLocalPosX (0);
		Mask.SetActive (true);
		for(int i = 0;i < btnFoods.Length;i++){
			btnFoods[i].localScale = Vector3.zero;
			// btnFoods and particleFoods must be the same length, and each button needs a
			// Particle2DUGUI on child 0.
			particleFoods[i] = btnFoods [i].GetChild (0).GetComponent<Particle2DUGUI> ();
		}
	}

	IEnumerator PlayAnimiation(){
		float delay = 0.8f;
		yield return new WaitForSeconds (delay);
		for(int i = 0;i < btnFoods.Length;i++){
			MyUtil.PlayOnceM("loading_1",delay * i);
			// Button i appears 0.8 s × i after the first wait, so button 4 starts at 4 s.
			btnFoods[i].DOScale(Vector2.one,0.3f).SetDelay(delay * i);
		}
		// With the 0.8 s wait, 1.5 s delay and 3.5 s move, taps open about 5.8 s after start.
		Tweener twcon = scrollRect.content.DOLocalMoveX(-1000,3.5f).SetDelay(1.5f)
		.OnComplete(()=>{
			scrollRect.content.SetLocalPosX (0);
			Mask.SetActive (false);
		});
	}

	#region Button Event
	public void BtnEvent_Home()
	{
		MyUtil.selectShowAds = true;
		MyUtil.BtnOnClickAnimation(btnHome.transform);
		MyUtil.BtnOnclickAudio();
		MyUtil.selectShowAds = true;
		fuc = "food1.0_home";
		MyUtil.ChangeScene(transform,"StartScene","food1.0_home");
	}
	public void BtnEvent_OnclickFood(int foodId)
	{
		if (_foodClick == false)
			return;
		// This is never set back to true here, so only the first tap per scene load counts.
		_foodClick = false;
		MyUtil.selectShowAds = false;
		// The count is capped at 2, the value at which Update asks for a rating.
		if (MyUtil.rateUsCount < 2) {
			MyUtil.rateUsCount++;
		}
		// An id outside 0..4 throws here, before the switch.
		particleFoods [foodId].Play ();

		MyUtil.PlayOnceM("Window pop up");
		switch(foodId)
		{
		case 0:
			MyUtil.PlayOnceM("Classic ice cream");
			fuc = "food1.0_core_classicicecream";
			break;
		case 1:
			MyUtil.PlayOnceM("Fish ice cream");
			fuc = "food1.0_core_fishicecream";
			break;
		case 2:
			MyUtil.PlayOnceM("Peanut butter cup ice cream");
			fuc = "food1.0_core_peanutbuttercupicecream";
			break;
		case 3:
			MyUtil.PlayOnceM("Rose ice cream");
			fuc = "food1.0_core_roseicecream";
			break;
		case 4:
			MyUtil.PlayOnceM("Watermelon ice cream");
			fuc = "food1.0_core_watermelonicecream";
			break;
		}
		MyUtil.foodID = foodId;
		MyUtil.fuc = fuc;
		MyUtil.ChangeScene(transform,"MakeFoods",fuc);
	}
	#endregion
	// Update is called once per frame
	void Update () {
		if (MyUtil.rateUsCount == 2) {
			if (SceneManager.GetActiveScene().name == MyUtil.curScene) {
				MyUtil.LoadRateUsByCount ();
			}
		}

		MyUtil.ShowModule(SceneManager.GetActiveScene().name,fuc,MyUtil.selectShowAds,blackMask);
	}
}
