/*
 * Static helpers shared by the game's UI: DOTween animations for guide hands, buttons, popups and
 * idle motion; spawning Resources prefabs for the shop, mini store, rating window, tips and
 * particles; scene changes that report to analytics; audio through AudioManager; and touch and
 * drag checks. Static flags carry state between calls. isShopLoad, isMiniStoreLoad and
 * isRateUsLoad make a second load return null until the flag is cleared. async links ChangeScene
 * to ShowModule: the non-animated ChangeScene stores the load operation, and ShowModule later
 * consumes it, enters the module and may show an interstitial behind a black mask. Log prints only
 * while isDebug is true.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

public class MyUtil : MonoBehaviour
{
    /// <summary>
    /// Set by LoadShop after a successful spawn; while true, LoadShop returns null without creating
    /// another shop.
    /// </summary>
    public static bool isShopLoad = false;
    /// <summary>
    /// Set by LoadRateUs and cleared by RateUSManager.ShowWin(false), so a new rating window can
    /// load only after the current one is closed.
    /// </summary>
    public static bool isRateUsLoad = false;
    public static bool isMiniStoreLoad = false;
    public static bool selectShowAds = false;
    public static bool isDebug = false;
    /// <summary>
    /// True for the length of a SetBtnCanBeClick wait and false otherwise.
    /// </summary>
    public static bool btnProtect = false;
    public static int rateUsCount = 0;
    /// <summary>
    /// Load operation stored by the non-animated ChangeScene path; ShowModule sets it back to null
    /// after acting on it, so its module and ad logic run once per such load.
    /// </summary>
    public static AsyncOperation async = null;
    public static string fuc = string.Empty;
    /// <summary>
    /// Guard shared by every PlayOnceMProtect call, whatever path it is given.
    /// </summary>
    public static bool _isPlayOnceM = false;
    /// <summary>
    /// Candidate clip names; PlayRandM picks one entry at random from an array such as this and
    /// prefixes it with the OnceM sound folder.
    /// </summary>
    public static string[] randAudio = new string[]
        {"Great","Nice","Yummy","Delicilous","Beautiful","Fabulous","Good","Good job","Oh yeah",
    "Emmmmm~~~ I know what I want",
    "Ah ha",
    "Uh-huh",
    "Yo Ho",
    "Wow you are very talented",
    "Sweet"};
    public static int foodID;

    /// <summary>
    /// Name of the last scene passed to ChangeScene.
    /// </summary>
    public static string curScene;

    #region 公用方法
    #region 动画
    /// <summary>
    /// Places t at local (x, y), with x defaulting to 800; no tween is involved.
    /// </summary>
    public static void SetOutPos(Transform t, float y,float x=800)
    {
        t.localPosition = new Vector2(x, y);
    }

    /// <summary>
    /// The tweener is returned so callers can chain delays, eases or callbacks onto it.
    /// </summary>
    public static Tweener PlayMoveX(Transform t, float pos, float duration = 1.25f)
    {
        Tweener tw = t.DOLocalMoveX(pos, duration);
        return tw;
    }
    public static Tweener PlayRoateZ(Transform t, float angle, float druation = 0.85f)
    {
        // RotateMode.Fast turns the shortest way, so a target of 270 degrees is reached by turning
        // -90.
        Tweener tw = t.DOLocalRotate(new Vector3(0, 0, angle), druation, RotateMode.Fast);
        return tw;
    }
    /// <summary>
    /// 教学点击
    /// </summary>
    public static void HandPromptClick(Transform hand, Vector2 pos)
    {
        // Half scale matches HandPromptMove. Unlike HandPromptMove, earlier tweens on the hand are
        // not killed here.
        hand.localScale = new Vector2(0.5f, 0.5f);
        hand.gameObject.SetActive(true);
        hand.localPosition = pos;
    }
    /// <summary>
    /// 带trail的手的动画
    /// </summary>
    public static void HandPromptMove(Transform hand, Vector2 start, Vector2 end, float duration=2.5f, LoopType type = LoopType.Restart, bool show=true,UnityAction onStart = null)
    {
        hand.localScale = new Vector2(0.5f, 0.5f);
        // Killing running tweens first stops an earlier loop from moving the hand at the same time
        // as the new one.
        hand.DOKill();
        if (show)
        {
            hand.gameObject.SetActive(show);
            hand.localPosition = start;

           // SetLoops(-1) repeats forever. With Restart the hand jumps back to start on each loop,
           // with Yoyo it travels back. onStart fires once, when the tween begins.
           hand.DOLocalMove(end, duration).SetLoops(-1, type).OnStart(()=> {
                if (onStart != null)
                {
                    onStart();
                }
            });
        }
        else
        {
            hand.DOKill();
            hand.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// 按钮点击动画
    /// </summary>
    public static void BtnOnClickAnimation(Transform btn , bool play =true)
    {
        if (play)
        {
            // The shake runs 0.85 s with strength 0.15, vibrato 30 and randomness 90. The
            // completion callback restores unit scale so the shake cannot leave the button
            // slightly off size.
            Tweener tw = btn.DOShakeScale(0.85f, 0.15f, 30, 90f);
            tw.OnComplete(()=> {
                btn.localScale = Vector3.one;
            });
        }
    }
    public static void StandbyAnimationScale(Transform tran, Vector2 scale , bool delay = true,float delayTime = 1 ,int loop = -1)
    {
        // Each half-cycle lasts 0.5 s. Yoyo grows toward scale and then shrinks back; loop -1
        // repeats forever. The delay applies once, before the first cycle.
        Tweener tw = tran.DOScale(scale, 0.5f);
        tw.SetLoops(loop, LoopType.Yoyo);
        if (delay)
        {
            tw.SetDelay(delayTime);
        }
    }
    public static void StandbyAnimationFloat(Transform tran, float end, bool delay = true, float delayTime = 1)
    {
        // One-second moves to end and back, forever.
        Tweener tw = tran.DOLocalMoveY(end, 1);
        tw.SetLoops(-1,LoopType.Yoyo);
        if (delay)
        {
            tw.SetDelay(delayTime);
        }
    }
    /// <summary>
    /// 待机旋转动画
    /// </summary>
    public static void StandbyAnimationRotate(Transform tran, Vector3 vec, float dur, float delay = 0 , int loop = 1, RotateMode mode = RotateMode.Fast)
    {
        // With the default loop of 1, the rotation runs once and does not return; a loop of 2 or
        // more makes it swing back.
        Tweener tw = tran.DOLocalRotate(vec, dur, mode);
        tw.SetDelay(delay);
        tw.SetLoops(loop, LoopType.Yoyo);
    }
    /// <summary>
    /// 弹窗缩放动画
    /// </summary>
    public static void ShowWinScale(Transform tran, UnityAction callBack = null, bool show = true)
    {
        Tweener tw = null;
        if (show)
        {
            // Showing overshoots to 1.2 in 0.3 s, then settles to 1 in 0.2 s.
            tw = tran.DOScale(new Vector2(1.2f, 1.2f), 0.3f);

            tw.OnComplete(()=> {
                tran.DOScale(Vector2.one, 0.2f);
            });
        }
        else
        {
            // Hiding swells to 1.2 in 0.2 s, then shrinks to zero in 0.3 s. callBack runs as the
            // shrink starts, not when it ends.
            tw = tran.DOScale(new Vector2(1.2f, 1.2f), 0.2f);

            tw.OnComplete(()=> {
                tran.DOScale(Vector2.zero, 0.3f);
                if(callBack != null)
                {
                    callBack();
                }
            });
        }
    }
    /// <summary>
    /// 弹窗顶部下落动画
    /// </summary>
    public static void ShowWinDropDown(Transform tran, UnityAction callBackShow = null,UnityAction callBackHide = null, bool show = true)
    {
        Tweener tw = null;
        if (show)
        {
            // Showing drops to y -5 over 1.2 s with an OutBack ease, then settles at 0;
            // callBackShow runs as the settle starts.
            tw = tran.DOLocalMoveY(-5, 1.2f);
            tw.SetEase(Ease.OutBack);
            tw.OnComplete(() => {
                tran.DOLocalMoveY(0, 0.3f);
                if (callBackShow != null)
                {
                    callBackShow();
                }
            });
        }
        else
        {
            // Hiding dips to y -30, then rises to 1500 over 1.2 s; callBackHide runs as the rise
            // starts.
            tw = tran.DOLocalMoveY(-30, 0.3f);

            tw.OnComplete(() =>
            {
                tran.DOLocalMoveY(1500, 1.2f);
                if (callBackHide != null)
                {
                    callBackHide();
                }
            });
        }
        

    }
    /// <summary>
    /// 播放动画
    /// </summary>
    public static IEnumerator PlaySpriteAnimation(UGUISpriteAnimation sp , float fps,bool forward = true)
    {
        sp.gameObject.SetActive(true);
        // Activation comes first. FPS is set and playback started at the end of that frame, after
        // the object has been enabled. Must be run with StartCoroutine.
        yield return new WaitForEndOfFrame();
        sp.FPS = fps;
        if (forward)
        {
            sp.Play();
        }
        else
        {
            sp.PlayReverse();
        }
    }
    #endregion
    /// <summary>
    /// 隐藏显示物体
    /// </summary>
    public static void Showobject( Transform t ,bool show=true)
    {
        t.gameObject.SetActive(show);
    }

    public static void SetImageAlpha(Transform img, float alpha = 1)
    {
        // The whole colour is replaced with white, so any tint is lost and only alpha is chosen.
        img.GetComponent<Image>().color = new Color(1, 1, 1, alpha);
    }

    public static void SetRaycastTarget(Transform t ,bool can =false)
    {
        t.GetComponent<Image>().raycastTarget = can;
    }

    public static IEnumerator SetImgNativeSize(Transform t ,float delay = 0.1f)
    {
        yield return new WaitForSeconds(delay);
        // SetNativeSize runs after the delay, for example after a sprite assigned this frame has
        // been applied.
        t.GetComponent<Image>().SetNativeSize();
    }
    public static void ChangeScene(Transform curPanel, string SceneName,string moduleName, bool isShowAd = true, bool animiation = false,float delay = 1.25f)
    {
        // The name is recorded and IAP lock state is reset before either loading path.
        curScene = SceneName;
        IAPManager.GetIAPMgr.InitLockState();
        if (animiation)
        {
            // Animated path: after delay the panel shrinks to zero over 0.5 s, then the load
            // starts. This path does not set async, so ShowModule does nothing for it.
            Tweener tw = curPanel.DOScale(Vector2.zero, 0.5f);
            tw.SetDelay(delay);
            tw.OnComplete(() => {
                // KillAll(false) stops every tween without completing it, so no tween from the old
                // scene keeps running on the next one.
                DOTween.KillAll(false);
                SceneManager.LoadSceneAsync(SceneName);
                if (!string.IsNullOrEmpty(SceneName))
                {
                    PluginManager.Instance.analyticsPlugin.SetUserProperty("level", SceneName.ToLower());
                }
            });
        }
        else
        {
            // Non-animated path: the operation is kept in async for ShowModule to check.
            async = SceneManager.LoadSceneAsync(SceneName);
            if (!string.IsNullOrEmpty(SceneName))
            {
                PluginManager.Instance.analyticsPlugin.SetUserProperty("level", SceneName.ToLower());
            }
        }
    }
    /// <summary>
    /// 加载通用界面
    /// </summary>
    public static Transform LoadUIFromResources(string path, string name, Transform parent, Vector3 pos, Vector3 scale)
    {
        // path and name are joined directly, so path must end with a slash.
        GameObject ui = Resources.Load(path + name) as GameObject;
        ui = GameObject.Instantiate(ui);
        if (parent)
        {
            // Setting parent keeps the world position, so localPosition and localScale are written
            // afterwards, relative to the new parent.
            ui.transform.parent = parent;
        }
        ui.transform.localPosition = pos;
        ui.transform.localScale = scale;
        return ui.transform;
    }

    public static ShopManager LoadShop(Transform parent, Vector3 pos, Vector3 scale)
    {
        // Null is returned both when a shop is already loaded and when the prefab has no
        // ShopManager. The flag is set only on success, so a failed load can be retried.
        if (isShopLoad)
        {
            return null;
        }
        ShopManager s = LoadUIFromResources("SHAKE5015/Prefabs/UI/", "Shop", parent, pos, scale).GetComponent<ShopManager>();
        if (s == null)
        {
            Log("商店为空");
            return null;
        }
        isShopLoad = true;
        s.ShowShop(true);
        return s;
    }
    public static MiniStoreMgr LoadMiniStore(Transform parent, Vector3 pos, Vector3 scale)
    {
        if (isMiniStoreLoad)
        {
            return null;
        }
        MiniStoreMgr m = LoadUIFromResources("SHAKE5015/Prefabs/UI/", "MiniStore", parent, pos, scale).GetComponent<MiniStoreMgr>();
        if (m == null)
        {
            Log("mini商店为空");
            return null;
        }
        isMiniStoreLoad = true;
        // The mini store is given parent as well as being parented under it.
        m.ShowStore(parent, true);
        return m;
    }
    public static RateUSManager LoadRateUs(Transform parent, Vector3 pos, Vector3 scale)
    {
        if (isRateUsLoad)
        {
            return null;
        }
        RateUSManager r = LoadUIFromResources("SHAKE5015/Prefabs/UI/", "RateUs", parent, pos, scale).GetComponent<RateUSManager>();
        if (r == null)
        {
            Log("RateUs为空");
            return null;
        }
        isRateUsLoad = true;
        r.ShowWin(true);
        return r;
    }
    
    public static void LoadRateUsByCount()
    {
        // Resets the counter, then shows the Canvas's BlackMask and spawns the rating window at y
        // 1200, the same height RateUSManager.Init uses.
        rateUsCount = 0;
        Transform canvas = GameObject.Find("Canvas").transform;
        if (canvas != null)
        {
            canvas.Find("BlackMask").gameObject.SetActive(true);
            MyUtil.LoadRateUs(canvas, new Vector2(0, 1200), Vector2.one);
        }
    }
    /// <summary>
    /// 加载提示
    /// </summary>
    public static TipsManager LoadTips(Transform parent, Vector3 pos, Vector3 scale)
    {
        // No load flag is used here, so each call spawns another Tips instance.
        TipsManager tm = LoadUIFromResources("SHAKE5015/Prefabs/UI/", "Tips", parent, pos, scale).GetComponent<TipsManager>();
        if (tm == null)
        {
            Log("tips为空");
            return null;
        }
        return tm;
    }
    /// <summary>
    /// 加载粒子
    /// </summary>
    public static Particle2DUGUI LoadParticle(string name, Transform parent, Vector3 pos, Vector3 scale)
    {
        GameObject p = Resources.Load("SHAKE5015/Prefabs/Particle/" + name) as GameObject;
        p = GameObject.Instantiate(p);
        p.transform.parent = parent;
        // Unlike LoadUIFromResources, pos is a world position here.
        p.transform.position = pos;
        p.transform.localScale = scale;
        Particle2DUGUI p2d = p.GetComponent<Particle2DUGUI>();
        if (p2d == null)
        {
            Log("粒子特效为null");
            return null;
        }
        // The instance is destroyed after 2 seconds, so the returned reference goes stale soon
        // after.
        Destroy(p2d.gameObject, 2);
        return p2d;
    }
    /// <summary>
    /// 加载材质
    /// </summary>
    public static Material GetMaterialAtResources(string matName)
    {
        Material mat = Resources.Load("SHAKE5015/Materials/" + matName) as Material;
        return mat;
    }

    public static void ShowModule(string scene, string moduleName, bool isShowAd = true, GameObject blackMask = null)
    {
        // Runs only after a non-animated ChangeScene whose load has reached at least 1% progress.
        // async is cleared at once, so later calls are ignored until the next such ChangeScene.
        if (scene != string.Empty && async != null && MyUtil.async.progress >= 0.01f)
        {
            scene = string.Empty;
            async = null;
            // The black mask goes up only when an ad may play: ads requested, not removed by IAP,
            // and a mask supplied.
            if (isShowAd && !PluginManager.Instance.IsAdRemovedByIAP && blackMask != null)
            {
                blackMask.gameObject.SetActive(true);
                Log("显示黑屏");
            }
            ModuleManager.Instance.EnterModule(moduleName, isShowAd);
            bool isAdPlayed = false;
            if (isShowAd)
            {
                // Interstitials play only from one scene before the banner scene onward. For
                // example, showBannerSceneIdx 3 allows build index 2 and above.
                if (SceneManager.GetActiveScene().buildIndex >= PluginManager.Instance.showBannerSceneIdx - 1)
                {
                    if (!PluginManager.Instance.IsAdRemovedByIAP)
                    {
                        isAdPlayed = PluginManager.Instance.adsPlugin.ShowAd((int)AdType.AdTypeInterstitialAds);
                    }
                }
            }
            // With no ad shown, the mask is hidden at once so it cannot stay on screen.
            if (!isAdPlayed)
            {
                if (blackMask != null)
                {
                    blackMask.gameObject.SetActive(false);
                }
                Log("广告加载失败自动关闭黑屏");
            }
            else
            {
                // The handler is declared as null first so the lambda can refer to itself. It
                // unsubscribes on the first ad-removed event, so the mask is hidden only once.
                System.Action<AdType> hideMask = null;
                hideMask = delegate (AdType type)
                {
                    PluginManager.Instance.OnAdsWillRemoveHandler -= hideMask;
                    if (blackMask != null)
                    {
                        blackMask.gameObject.SetActive(false);
                    }
                    Log("关闭黑屏");
                };
                PluginManager.Instance.OnAdsWillRemoveHandler += hideMask;
            }
        }
    }

    /// <summary>
    /// 按钮点击声音
    /// </summary>
    public static void BtnOnclickAudio(string audioPath = "SHAKE5015/Sound/OnceM/Click button", float volume = 1, bool play = true)
    {
        if (play)
        {
            AudioManager.Instance.PlaySoundEffect(audioPath, volume);
        }
    }
    /// <summary>
    /// 播放BGM
    /// </summary>
    public static void PlayBGM(string audioPath = "", float volume = 1.0f)
    {
        // The clip name is appended to the BGM folder. Volume is set after playback has started.
        AudioManager.Instance.PlayBgMusic("SHAKE5015/Sound/BGM/" + audioPath, true);
        AudioManager.Instance.bgMusicVolume = volume;
    }
    /// <summary>
    /// 播放OnceM
    /// </summary>
    public static void PlayOnceM(string audioPath = "", float delay = 0.0f, float volume = 1)
    {
        AudioManager.Instance.PlaySoundEffect("SHAKE5015/Sound/OnceM/" + audioPath, volume, delay);
    }

    public static IEnumerator PlayOnceMProtect(string audioPath, float duration)
    {
        // While a protected clip is playing, later calls end at once. They are dropped, not
        // queued, whatever clip they name. Must be run with StartCoroutine.
        if (!_isPlayOnceM)
        {
            MyUtil.Log("正在播放");
            _isPlayOnceM = true;
             AudioManager.Instance.PlaySoundEffect("SHAKE5015/Sound/OnceM/" + audioPath);
        }
        else
        {
            yield break;
        }
        // After duration seconds, the clip is stopped and the guard is cleared, so the next call
        // can play.
        yield return new WaitForSeconds(duration);
        MyUtil.StopOnceM(audioPath);
        _isPlayOnceM = false;
        MyUtil.Log("播放结束");
       
    }

    public static void StopOnceM(string audioPath)
    {
        AudioManager.Instance.StopSoundEffect("SHAKE5015/Sound/OnceM/" + audioPath) ;
    }

    public static IEnumerator OneMPlayOver(AudioClip clip)
    {
        // Only waits the clip's length in seconds; nothing is played here.
        yield return new WaitForSeconds(clip.length);
    }

    /// <summary>
    /// 播放随机音效 传入数组
    /// </summary>
    public static void PlayRandM(string[] audioList,float delay = 0,float volume =1)
    {
        // The integer overload of Random.Range excludes its maximum, so with 15 names rand runs
        // from 0 to 14.
        int rand = Random.Range(0, audioList.Length);
        Log("====="+rand);
        string path = "SHAKE5015/Sound/OnceM/" + audioList[rand];
        AudioManager.Instance.PlaySoundEffect(path, volume,delay);
    }
    /// <summary>
    /// 获取手指点击位置
    /// </summary>
    public static Vector2 GetTouchWorldPos()
    {
        // Reads the first touch, so at least one touch must be active.
        return Camera.main.ScreenToWorldPoint(Input.touches[0].position);
    }
    /// <summary>
    /// 获取TouchPos
    /// </summary>
    public static Vector2 GetTouchPos()
    {
        return Input.touches[0].position;
    }
    /// <summary>
    /// 限制滚动条水平拖拽方向
    /// </summary>
    public static bool CheckDragAngle(ScrollRect sr, PointerEventData eventData)
    {
        if (sr != null)
        {
            if (sr.horizontal)
            {
                // The angle points from the current position back to the press point, negated. A
                // straight upward drag gives 90, downward -90, rightward 180 and leftward 0. For a
                // horizontal ScrollRect, true means the drag lies within 60 degrees of vertical,
                // that is, across the scroll direction.
                float angle = -Mathf.Atan2(eventData.pressPosition.y - eventData.position.y, eventData.pressPosition.x - eventData.position.x) * Mathf.Rad2Deg;

                if (eventData.delta.y >= 0 && angle > 30 && angle < 150)
                {
                    return true;
                }
                else if (eventData.delta.y <= 0 && angle < -30 && angle > -150)
                {
                    return true;
                }
            }
            else
            {
                float angle = -Mathf.Atan2(eventData.pressPosition.y - eventData.position.y, eventData.pressPosition.x - eventData.position.x) * Mathf.Rad2Deg;
                // For a vertical ScrollRect, true means the drag lies outside 30 degrees of
                // vertical, that is, mostly sideways. With delta.y equal to 0, both checks apply.
                if (eventData.delta.y >= 0)
                {
                    if (angle < 60 || angle > 120)
                    {
                        return true;
                    }
                }
                if (eventData.delta.y <= 0)
                {
                    if (angle > -60 || angle < -120)
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }
    public static IEnumerator SetBtnCanBeClick(float t = 0.5f)
    {
        // Must be run with StartCoroutine; the flag stays true for t seconds.
        btnProtect = true;
        yield return new WaitForSeconds(t);
        btnProtect = false;
    }
    /// <summary>
    ///播放特效/声音 
    /// </summary>
    public static void PlayOnceParticle(Particle2DUGUI p,bool playAudio =true,string audio = "bling")
    {
        p.Play();
        if (playAudio)
        {
            PlayOnceM(audio);
        }
    }
    public static long NowTimeToUT()
    {
        // Whole seconds since the Unix epoch in UTC. Convert.ToInt64 rounds the fractional seconds
        // to the nearest value rather than truncating.
        return System.Convert.ToInt64((System.DateTime.UtcNow - new System.DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds);
    }
    /// <summary>
    /// log 输出开关
    /// </summary>
    public static void Log(string s)
    {
        // All helper logging goes through here, so isDebug switches it off everywhere at once.
        if (isDebug)
        {
            Debug.Log(s);
        }
    }
    #endregion
}
