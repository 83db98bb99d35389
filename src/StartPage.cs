/*
 * Builds the start page. InitPage hides or shrinks every element, and PageAnimation brings them
 * back in a chain where each stage starts only when the one before completes. The logo drops
 * first, then the board and food scale in, and then the mist fades and the corner and start
 * buttons appear. The start button opens the cutscene after a short delay, while the corner
 * buttons open the shop, the rate page or the privacy link. Update feeds the story event and
 * blackMask_1 to the shared module display.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class StartPage : MonoBehaviour {
	public GameObject logo, board, foods, btnStart;
	public MoreGameButton btnMoreGame;
	public string iosPrivacyUrl,androidPrivacyUrl;
	public GameObject blackMask, blackMask_1;
	public Image[] mistList = new Image[4];
	public GameObject[] fourAngles = new GameObject[3];
	bool _showMask_1 = true;
	/// <summary>
	/// mistList may hold at most 4 images, since particles and twMist have 4 slots and are indexed
	/// alongside it.
	/// </summary>
	Particle2DUGUI[] particles = new Particle2DUGUI[4];
	Tweener[] twMist = new Tweener[4];
	public void SendEnterGame()
	{
	}
	void Awake()
	{
		SendEnterGame();
	}
	// Use this for initialization
	void Start () {
		InitPage ();
		PageAnimation ();
		btnMoreGame.GetComponent<RectTransform> ().sizeDelta = new Vector2 (108, 148);
	}

	void InitPage(){
		blackMask.SetActive (false);
		// A y of 999 puts the logo above its target of 346, ready to drop in.
		logo.transform.localPosition = new Vector3 (0, 999, 0);
		board.SetActive (false);
		foods.transform.localScale = Vector2.zero;
		for(int i = 0;i < mistList.Length;i++){
			mistList[i].color = new Color(1,1,1,0);
			particles[i] = mistList[i].transform.GetChild(0).GetComponent<Particle2DUGUI>();
			particles[i].Stop ();
			particles [i].gameObject.SetActive (false);
		}
		btnStart.transform.localScale = Vector2.zero;
		ShowFourAngles (false);
		MyUtil.PlayBGM ("Upbeat");
	}

	void PageAnimation()
	{
		Tweener st = logo.transform.DOLocalMoveY (346, 0.85f);
		MyUtil.PlayOnceM("Ice cream Master");
		st.OnComplete (() => {
			board.SetActive (true);
			MyUtil.StandbyAnimationFloat(logo.transform,355,true,1);
			Tweener twScale = foods.transform.DOScale(Vector2.one,0.5f).SetDelay(0.5f);
			twScale.OnComplete(()=>{
				float delay = 0.5f;
				for(int i = 0;i < mistList.Length;i++)
				{
					// Each mist fades over 2 s and mist i starts 0.5 s × i later, so the last one
					// ends 3.5 s in.
					twMist[i] = mistList[i].DOFade(1,delay * 4).SetDelay(delay * i);
					particles [i].gameObject.SetActive(true);
				}
				StartCoroutine(PlayParticle());
				ShowFourAngles(true);
				Tweener twBtnStart = btnStart.transform.DOScale(Vector2.one,0.5f).SetDelay(0.2f);
				twBtnStart.OnComplete(()=>{
					MyUtil.StandbyAnimationScale(btnStart.transform,new Vector2(1.2f,1.2f),true,0.5f);
				});
			});
		});
	}

	IEnumerator PlayParticle()
	{
		// Particles start 5 s later, after all the mists have faded in.
		yield return new WaitForSeconds (5);
		for(int i = 0;i < particles.Length;i++)
		{
			particles [i].Play ();
		}
	}
	void ShowFourAngles(bool show = true)
	{
		for(int i = 0;i < fourAngles.Length;i++)
		{
			fourAngles [i].SetActive (show);
		}
	}

	void ShowMask(bool show){
		blackMask.SetActive (show);
	}

	IEnumerator DelayAction(float t)
	{
		yield return new WaitForSeconds (t);
		MyUtil.ChangeScene(transform,"Cutscene","food1.0_story");
	}
	// Update is called once per frame
	void Update () {
		MyUtil.ShowModule(SceneManager.GetActiveScene().name,"food1.0_story",false,blackMask_1);
	}

	#region Button Event

	public void BtnEvent_Start () {
		if(MyUtil.btnProtect == false)
        {
			MyUtil.Log ("点击了开始");
			btnStart.transform.GetChild (0).GetComponent<Particle2DUGUI> ().Play ();
			MyUtil.PlayOnceM("Shop door bell");
			MyUtil.PlayOnceM ("Let's play");
			// The 0.85 s delay lets the particle and sounds play before the scene changes.
			StartCoroutine (DelayAction (0.85f));
			StartCoroutine(MyUtil.SetBtnCanBeClick(1));
		}
	}

	public void BtnEvent_Store () {
		MyUtil.Log ("点击了商店");
		ShowMask (true);
		MyUtil.BtnOnClickAnimation (fourAngles[0].transform);
		MyUtil.BtnOnclickAudio ();

		MyUtil.LoadShop(transform,new Vector3(0,1200,0),Vector3.one);
	}

	public void BtnEvent_RateUS () {
		MyUtil.Log ("点击了RateUS");
		ShowMask (true);
		MyUtil.BtnOnClickAnimation(fourAngles[1].transform);
		MyUtil.BtnOnclickAudio ();
		MyUtil.LoadRateUs(transform,new Vector3(0,1200,0),Vector3.one);
	}

	public void BtnEvent_PrivacyPolicy () {
		MyUtil.Log ("点击了PrivacyPolicy");
		MyUtil.BtnOnClickAnimation (fourAngles [2].transform);
		MyUtil.BtnOnclickAudio ();
#if UNITY_IOS
		Application.OpenURL(iosPrivacyUrl);
#else
		Application.OpenURL(androidPrivacyUrl);
#endif
	}
	#endregion
}
