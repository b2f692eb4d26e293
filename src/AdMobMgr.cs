/*
 * Provides a lazily created, scene-persistent singleton for the AdMob side of rewarded video, with
 * a link to the coordinating AdsMgr and a set of static status flags. Callers reach it through
 * Instance, which reuses any AdMobMgr already in the scene before it creates a new GameObject.
 * InitAdsMgr stores the AdsMgr link and resets the reload delay to 1.
 */
using UnityEngine;
using GoogleMobileAds.Api;

public class AdMobMgr : MonoBehaviour
{
    private static AdMobMgr _instance;

    public const string AdRewardUnitId = "YOUR_ADMOB_REWARDED_UNIT_ID";

    /// <summary>
    /// Static, so the link set by InitAdsMgr is shared by every AdMobMgr component, not only by the
    /// one returned by Instance.
    /// </summary>
    protected static AdsMgr adsMgr = null;
    protected static float RELOAD_DELAY = 1;

    protected static bool B_INIT = false;
    protected static bool B_PLAYING = false;
    protected static bool B_OPEN = false;
    protected static bool B_CLOSE = false;
    protected static bool B_REWARD = false;
    protected static bool B_Ready = false;
    protected static bool B_Loading = false;

    // ################################################################################
    private void Awake()
    {
        // Keeps this object alive across scene loads, so the cached _instance does not turn into a
        // destroyed reference after each scene change.
        DontDestroyOnLoad(gameObject);
    }

    // ################################################################################
    public static AdMobMgr Instance
    {
        get
        {
            if (_instance == null)
            {
                // The scene search runs only while the cached reference is null. Unity's
                // overloaded null check also treats a destroyed component as null, so a destroyed
                // instance gets replaced here.
                _instance = FindObjectOfType(typeof(AdMobMgr)) as AdMobMgr;
                if (_instance == null)
                {
                    // As a last resort a fresh GameObject named AdMobMgr is created. AddComponent
                    // runs its Awake at once, which marks it persistent.
                    _instance = new GameObject("AdMobMgr").AddComponent<AdMobMgr>();
                }
            }
            return _instance;
        }
    }
    // ################################################################################
    public void InitAdsMgr(AdsMgr adsmgr)
    {
        adsMgr = adsmgr;
        RELOAD_DELAY = 1f;
    }
    // ################################################################################
    protected void InitRewardVideo()
    {
        if (B_INIT == false)
        {
        }
    }
    // ################################################################################
    protected void InitRewardVideo6()
    {
    }
    // ################################################################################
    public void CheckRewardVideoLoad()
    {
    }
    // ################################################################################
    protected void LoadRewardVideo6()
    {
    }
    // ################################################################################
    public void ShowRewardVideo(int itype)
    {
    }
    // ################################################################################
    public void CheckLoadRewardVideo(object sender)
    {
    }
    // ################################################################################
    public void ReloadRewardVideo(object sender)
    {
    }

    public static bool GetAdsAvailableOnly()
    {
        return true;
    }

    public static bool GetAdsAvailable()
    {
        return false;
    }
}
