/*
 * Static analytics entry points, one for each tracked game event, plus a shared table of device
 * properties. Init builds that table once from a fixed platform name, the app version, and the
 * device's OS and model strings. OnFirebaseInitialized records that the Firebase back end is
 * ready. The event methods take the ids, levels, counts and purchase details of each event as
 * parameters.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnalyticsMgr
{
    public static void Init()
    {
        // The null check makes repeated Init calls harmless: later calls keep the first table
        // instead of building a new one.
        if (dicEventDevice == null)
        {
            // The table is filled in a local variable and assigned to dicEventDevice only after
            // all four entries are added.
            Dictionary<string, object> data_device = new Dictionary<string, object>();

            data_device.Add("platform", D_PLATFORM);
            // Values are captured once at Init time. A later change, such as a different app
            // version, does not appear, because nothing in this class rebuilds the table.
            data_device.Add("game_ver", Global.AppVersion());
            data_device.Add("os_ver", SystemInfo.operatingSystem);
            data_device.Add("device_type", SystemInfo.deviceModel);

            dicEventDevice = data_device;
        }
    }

    /// <summary>
    /// Reported as the platform value whatever device the game actually runs on.
    /// </summary>
    private const string D_PLATFORM = "Android";
    private static Dictionary<string, object> dicEventDevice = null;
    /// <summary>
    /// Set only by OnFirebaseInitialized, and never set back to false in this class.
    /// </summary>
    private static bool FirebaseInit;

    // ########################################
    public static void OnFirebaseInitialized()
    {
        FirebaseInit = true;
    }

    // ########################################
    public static void EventOpenAppFirst()
    {
    }

    // ########################################
    public static void EventOpenApp()
    {
    }

    // ########################################
    public static void EventCheckGameVer()
    {
    }

    // ########################################
    public static void EventTryLoginGuest()
    {
    }

    // ########################################
    public static void EventFinishLoginGuest()
    {
    }

    // ########################################
    public static void EventTryLoginApple()
    {
    }

    // ########################################
    public static void EventFinishLoginApple()
    {
    }

    // ########################################
    public static void EventTryLoginGoogle()
    {
    }

    // ########################################
    public static void EventFinishLoginGoogle()
    {
    }

    // ########################################
    public static void EventCheckUserID(string userid)
    {
    }

    // ########################################
    public static void EventAttend(int iclearcount, int iday)
    {
    }

    // ########################################
    public static void EventFirstClearStage(int iarea, int istage)
    {
    }

    // ########################################
    public static void EventClearStage(int iarea, int istage)
    {
    }

    // ########################################
    public static void EventPeerage(int ipeeragelevel)
    {
    }

    // ########################################
    public static void EventSkillUp(int skillid, int iprevlevel, int ilevel)
    {
    }

    // ########################################
    public static void EventCompAds()
    {
    }

    // ########################################
    public static void EventCompAdsCount(int icount)
    {
    }

    // ########################################
    public static void EventClickAds()
    {
    }

    // ########################################
    public static void EventBuyShop(int shopid)
    {
    }

    // ########################################
    public static void EventUseCash(string productId, string strprice, string currency, string signature = null, string purchaseData = null, string transactionId = null)
    {
    }
    // ########################################
    public static void EventUseCashOneStore(string productId, string strprice, string currency, string signature = null, string purchaseData = null)
    {
    }

    // ########################################
    public static void EventBuyProduct(string productid)
    {
    }
}
