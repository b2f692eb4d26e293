/*
 * Coordinates rewarded-ad playback and sends each outcome on to the shop and to analytics. One
 * persistent instance is kept in curMgr, and the static wrappers forward to it. SPlayRewardAds
 * stores the reward type and id in static fields and then starts OnAdsFinished: with Fail when
 * there is no network, and with Success otherwise. The Invoke* callbacks set the static reward and
 * close flags and schedule CheckAdsFinished or OnAdsFinishedFail after a short delay. Those in
 * turn start OnAdsFinished with Success, Skip or Fail. OnAdsFinished reads the stored type and id,
 * so a request must be started before any outcome is reported.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AdsMgr : MonoBehaviour
{
    /// <summary>
    /// Loading is set explicitly to -1, so the others keep Fail = 0, Skip = 1 and Success = 2.
    /// </summary>
    public enum eAdsFinish { Fail = 0, Skip, Success, Loading = -1 }
    public enum eRewardType { None = 0, Shop, Buff }

    protected const int I_RETRY = 0;

    public const int PlatformAdMob = 0;                         // 0. Admob Ads
    public const int PlatformUnityAds = 1;                      // 1. Unity Ads
    public const int PlatformIronSource = 3;                    // 3. Iron source
    public const string ZoneBase = "rewarded_video";            // Zone

    /// <summary>
    /// Set by the ad callbacks, and read and cleared by CheckAdsFinished. PlayRewardAds also clears
    /// both flags at the start of each request.
    /// </summary>
    public static bool B_ADS_REWARD { get; set; }
    public static bool B_ADS_CLOSE { get; set; }
    public static bool B_ADS_CLICK = false;
    private static AdsMgr curMgr = null;
    /// <summary>
    /// Context for the current request, read by OnAdsFinished. It stays in place until the next
    /// PlayRewardAds call overwrites it.
    /// </summary>
    private static eRewardType rewardType = eRewardType.None;
    private static int rewardId = -1;


    // ################################################################################
    private void Awake()
    {
        // Any later AdsMgr destroys its own GameObject, so only the first one is kept in curMgr
        // and survives scene loads.
        if (curMgr != null)
        {
            GameObject.Destroy(gameObject);
        }
        else
        {
            curMgr = this;
            DontDestroyOnLoad(gameObject);
        }
    }

    //################################################################################
    public static void SForceStopCoroutines()
    {
        if (curMgr != null) curMgr.StopAllCoroutines();
    }
    //################################################################################
    public static void SInit()
    {
        if (curMgr != null) curMgr.Init();
    }
    // ################################################################################
    private void Init()
    {
    }
    // ################################################################################
    protected void AddAdsCnt()
    {
    }

    // ################################################################################
    public static void SPlayRewardAds(eRewardType rewtype, int irewid)
    {
        // Unlike the other static wrappers, this one does not check curMgr for null, so an AdsMgr
        // must already have run Awake.
        curMgr.PlayRewardAds(rewtype, irewid);
    }

    // ################################################################################
    private void PlayRewardAds(eRewardType rewtype, int irewid)
    {
        B_ADS_CLICK = false;
        B_ADS_REWARD = false;
        B_ADS_CLOSE = false;

        rewardType = rewtype;
        rewardId = irewid;

        // With no network the request ends as Fail, which runs the shop failure handling and the
        // error toast, and a popup also asks the player to check the connection.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            StartCoroutine(OnAdsFinished(eAdsFinish.Fail, false));
            GameUIMgr.SOpenPopup1Button(LocalizationText.GetText("msg_checknetwork"));
        }
        else
            StartCoroutine(OnAdsFinished(eAdsFinish.Success, true));
    }

    // ################################################################################
    private bool GetAdsAvailable()
    {
        return false;
    }


    //################################################################################
    public void InvokeAdsRew()
    {
        B_ADS_REWARD = true;
    }
    //################################################################################
    public void InvokeAdsClose()
    {
        B_ADS_CLOSE = true;
        // Multiplying by Time.timeScale makes the scaled-time Invoke wait about 0.3 real seconds.
        // For example, at timeScale 2 the 0.6 scaled seconds pass in 0.3 real seconds. The method
        // is looked up by name, so renaming CheckAdsFinished would stop it from being called.
        this.Invoke("CheckAdsFinished", 0.3f * Time.timeScale);
    }
    public void InvokeAdsFinishFail()
    {
        B_ADS_REWARD = false;
        B_ADS_CLOSE = false;
        this.Invoke("OnAdsFinishedFail", 0.3f * Time.timeScale);
    }
    // ################################################################################
    protected void CheckAdsFinished()
    {
        // If the close flag was cleared in the meantime, for example by InvokeAdsFinishFail or a
        // new PlayRewardAds, the delayed check does nothing.
        if (B_ADS_CLOSE == false)
        {
            return;
        }
        else
        {
            B_ADS_CLOSE = false;
            // A close with no earlier reward callback counts as Skip. On the reward path the flag
            // is cleared so it cannot carry over into the next ad.
            if (B_ADS_REWARD == true)
            {
                B_ADS_REWARD = false;
                StartCoroutine(OnAdsFinished(eAdsFinish.Success, true));
            }
            else
            {
                StartCoroutine(OnAdsFinished(eAdsFinish.Skip, true));
            }
        }
    }
    // ################################################################################
    protected void OnAdsFinishedFail()
    {
        StartCoroutine(OnAdsFinished(eAdsFinish.Fail, true));
    }

    // ################################################################################
    public IEnumerator OnAdsFinished(eAdsFinish eads, bool bshowreal)
    {
        // The ads pause is switched on for one frame and then off, so the result is handled on the
        // frame after the coroutine starts.
        SingleMgr.Instance.SetAdsPause(true);
        yield return null;
        SingleMgr.Instance.SetAdsPause(false);

        if (eads == eAdsFinish.Success)
        {
            // bshowreal marks a real ad view. Only real views add to the ad count and send the
            // completion and click analytics.
            if (bshowreal) AddAdsCnt();

            // Only Shop rewards are routed here. None and Buff fall through the switch with no
            // action.
            switch (rewardType)
            {
                case eRewardType.Shop:
                    ShopMgr.SSubProcessSucc(rewardId);
                    break;
            }
            if (bshowreal)
            {
                AnalyticsMgr.EventCompAds();
                if (B_ADS_CLICK == true) AnalyticsMgr.EventClickAds();
            }
        }
        else if (eads == eAdsFinish.Fail)
        {
            switch (rewardType)
            {
                case eRewardType.Shop:
                    ShopMgr.SSubProcessFail(rewardId);
                    break;
            }

            // Only Fail shows this toast. Skip reaches the same shop failure handling without any
            // message.
            GameUIMgr.SOpenToast(LocalizationText.GetText("error_adsfail"), 2f);
        }
        else
        {
            switch (rewardType)
            {
                case eRewardType.Shop:
                    ShopMgr.SSubProcessFail(rewardId);
                    break;
            }
        }
    }
}
