/*
 * Keeps one persistent cover overlay, found in the scene or loaded from the "CoverCamera"
 * resource, and shows it while any caller holds it. Init must run before SetCamera, Hold, Release
 * or Reset, because those read the static instance and its cached cover and tween directly. A
 * static counter is shared by Hold and Release: the first Hold shows the cover and plays the
 * tween, and the cover hides with the tween paused when the count returns to zero.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class CoverCamera : MonoBehaviour
{
    static CoverCamera instance = null;
    /// <summary>
    /// Number of outstanding Hold calls; Release keeps it at zero or above.
    /// </summary>
    static int CoverCnt = 0;

    GameObject goCover = null;

    DOTweenAnimation dtaRotate = null;

    public static CoverCamera Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(CoverCamera)) as CoverCamera;
            }


            if (instance == null)                // 이름을 기변 경하면 실제 로딩 방식도 변경해야 한다. 
            {
                GameObject newinst = GameObject.Instantiate(Resources.Load<GameObject>("CoverCamera"));       // 로딩한 데이타를 인스턴스화

                instance = newinst.GetComponent<CoverCamera>();

                GameObject.DontDestroyOnLoad(newinst);      // 최초 로딩된 인스턴스는 제거 하지 않는다.
            }

            return instance;
        }
    }

    public static bool IsNull()
    {
        if (instance == null)
        {
            instance = FindObjectOfType(typeof(CoverCamera)) as CoverCamera;
        }

        return instance == null;
    }

    public static void RemoveInstance()
    {
        if (instance == null) return;

        // Only the static reference is dropped; the object stays alive, and a later Instance or
        // IsNull call can find it again through FindObjectOfType.
        instance = null;
    }

    public static void Init()
    {
        
        if (instance != null)
        {
            if (instance.goCover == null)
            {
                instance.goCover = instance.gameObject;
                // The tween sits on the first child of the first child, so a changed prefab
                // hierarchy breaks this lookup.
                instance.dtaRotate = instance.transform.GetChild(0).GetChild(0).GetComponent<DOTweenAnimation>();
            }
        }
        else
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(CoverCamera)) as CoverCamera;
            }

            if (instance == null)                // 이름을 기변 경하면 실제 로딩 방식도 변경해야 한다. 
            {
                GameObject newinst = GameObject.Instantiate(Resources.Load<GameObject>("CoverCamera"));       // 로딩한 데이타를 인스턴스화

                instance = newinst.GetComponent<CoverCamera>();

                GameObject.DontDestroyOnLoad(newinst);      // 최초 로딩된 인스턴스는 제거 하지 않는다.
            }

            instance.goCover = instance.gameObject;
            instance.dtaRotate = instance.transform.GetChild(0).GetChild(0).GetComponent<DOTweenAnimation>();
        }
            
    }

    public static void SetCamera(Camera camui)
    {
        instance.GetComponent<Canvas>().worldCamera = camui;
    }

    public static bool IsOn()
    {
        return CoverCnt > 0;
    }

    public static void Hold()
    {
        ++CoverCnt;

        // Holds are counted even while the cover is shown, e.g. Hold, Hold, Release leaves the
        // count at 1 and the cover on.
        if (!instance.goCover.activeSelf)
        {
            instance.dtaRotate.DOPlay();
            instance.goCover.SetActive(true);
        }
    }

    public static void Release()
    {
        --CoverCnt;
        if (CoverCnt < 0) CoverCnt = 0;

        if (CoverCnt <= 0)
        {
            if (instance.goCover.activeSelf)
            {
                instance.dtaRotate.DOPause();
                instance.goCover.SetActive(false);
            }
        }
    }

    public static void Reset()
    {
        // Clears the count and hides the cover without pausing the tween, unlike Release.
        CoverCnt = 0;

        instance.goCover.SetActive(false);
    }
}
