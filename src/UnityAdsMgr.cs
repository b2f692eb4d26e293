/*
 * Persistent singleton for Unity Ads rewarded video. It holds the game id, the rewarded placement
 * id, and a link to the coordinating AdsMgr that is set through InitAdsMgr.
 */
using UnityEngine;

public class UnityAdsMgr : MonoBehaviour
{
    private static UnityAdsMgr _instance;

    public const string UnityAds_ID = "YOUR_UNITY_ADS_GAME_ID";
    public const string PID_Reward = "rewarded_video";
    /// <summary>
    /// Unlike in the other network managers, this link is an instance field, so it belongs only to
    /// the component that InitAdsMgr was called on.
    /// </summary>
    protected AdsMgr adsMgr;

    // ################################################################################
    public static UnityAdsMgr Instance
    {
        get
        {
            if (_instance == null)
            {
                // Reuses any UnityAdsMgr already in the scene. Otherwise a new GameObject named
                // UnityAdsManager is created, and its Awake keeps it across scene loads.
                _instance = FindObjectOfType(typeof(UnityAdsMgr)) as UnityAdsMgr;
                if (_instance == null)
                {
                    _instance = new GameObject("UnityAdsManager").AddComponent<UnityAdsMgr>();
                }
            }
            return _instance;
        }
    }
    // ################################################################################
    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    // ################################################################################
    public void InitAdsMgr(AdsMgr adsmgr)
    {
        adsMgr = adsmgr;
    }

    // ################################################################################
    public void ShowAds()
    {
    }

    // ################################################################################
    public static bool GetAdsAvailable()
    {
        return false;
    }
}
