using UnityEngine;
using TorbeLor;
using ZenlaVia;

/// <summary>
/// Singleton: the first instance is kept and survives scene loads, and any later instance destroys
/// its own GameObject.
/// </summary>
public class IapMgr : MonoBehaviour {
    private static IapMgr curMgr = null;

    private void Awake() {
        if (curMgr != null) {
            Destroy(gameObject);
        } else {
            curMgr = this;
            DontDestroyOnLoad(gameObject);
        }
    }
    public static void SForceStopCoroutines() {
        if (curMgr != null)
            curMgr.StopAllCoroutines();
    }
    public static void SInit() {
        if (curMgr != null)
            curMgr.Init();
    }
    /// <summary>
    /// Left empty, so SInit only checks that an instance exists.
    /// </summary>
    void Init() {
    }

    // UI ---
    public static string SGetPrice(string productid) {
        return null;
    }

    // main button.
    public static void STryPurchase(int key, string productid) {
        curMgr.TryPurchase(key);
    }

    // LOGIC ---
    static int rewardId = -1;

    void TryPurchase(int key) {
        // The key is stored statically before the success handler runs, so it still holds the last
        // key passed in after the call returns.
        rewardId = key;
        ShopMgr.SSubProcessSucc(rewardId);
    }
}
