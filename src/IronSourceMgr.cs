/*
 * Holds the IronSource rewarded-video setup: the app key, the instance id, the placement name,
 * static status flags and a link to the coordinating AdsMgr. Like the other network managers, it
 * is a persistent singleton that is found or created on first access to Instance and linked
 * through InitAdsMgr.
 */
using UnityEngine;


public class IronSourceMgr : MonoBehaviour
{
    private static IronSourceMgr _instance;

    protected static bool B_INIT = false;
    protected static bool B_PLAYING = false;
    protected static bool B_OPEN = false;
    protected static bool B_CLOSE = false;
    protected static bool B_REWARD = false;
    protected static bool B_Ready = false;

    public const string AppKey = "YOUR_IRONSOURCE_APP_KEY";

    public const string RewardInstanceId = "YOUR_IRONSOURCE_INSTANCE_ID";
    public const string RewardPlacementName = "aos_rewarded_video";
    /// <summary>
    /// Static, so every IronSourceMgr shares the AdsMgr set by InitAdsMgr.
    /// </summary>
    protected static AdsMgr adsMgr;

    // ################################################################################
    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }
    // ################################################################################
    public static IronSourceMgr Instance
    {
        get
        {
            if (_instance == null)
            {
                // Reuses an instance already placed in the scene before creating one named
                // IronSourceMgr. The new object's Awake then makes it persist across scene loads.
                _instance = FindObjectOfType(typeof(IronSourceMgr)) as IronSourceMgr;
                if (_instance == null)
                {
                    _instance = new GameObject("IronSourceMgr").AddComponent<IronSourceMgr>();
                }
            }
            return _instance;
        }
    }

    void OnApplicationPause(bool pause)
    {
    }

    // ################################################################################
    public void InitAdsMgr(AdsMgr adsmgr)
    {
        adsMgr = adsmgr;
    }
    public void CheckPause1()
    {
    }

    public void CheckPause2()
    {
    }

    public void CheckIntegration()
    {
    }

    // ################################################################################
    protected void InitRewardVideo()
    {
        if (B_INIT == false)
        {
        }
    }

    // ################################################################################
    public void ShowRewardVideo()
    {
    }
    public static bool GetAdsAvailable()
    {
        return false;
    }

}
