/*
 * Shows a notice panel with a scrolling list and a detail view for one notice; the notices are
 * fetched from the server into DataHandler. The static entry points forward to the instance stored
 * in Awake. iLoading works as a busy counter. It starts at 1, so nothing opens before Start. Open,
 * close and the fetch raise it while working, so open and close calls are dropped while a fetch is
 * pending.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using ZenlaVia;
using TorbeLor;
using EnhancedUI.EnhancedScroller;

public class NoticeMgr : MonoBehaviour
{
    static NoticeMgr curMgr;
    [Header("Notice UI")]
    [SerializeField] GameObject goBtnNotice;
    [SerializeField] Canvas canvasNoticeUI;
    TextMeshProUGUI txtNoticeTitle;
    GameObject goList;
    GameObject goDetail;
    GameObject goBtnClose;
    GameObject goBtnBack;
    TextMeshProUGUI txtDesc;
    TextMeshProUGUI txtNoNotice;
    TextMeshProUGUI txtBigTitle;

    [SerializeField] EScrController escrNotice;
    /// <summary>
    /// Holds the positions 0 to n-1 of the loaded notices; it is built on the first open and kept
    /// in step with each fetch.
    /// </summary>
    EnhancedUI.SmallList<int> notices;

    int iLoading = 1;
    bool bReLocalize = true;
    /// <summary>
    /// Stays true until the first open builds the list.
    /// </summary>
    bool bInitNeedNotice = true;
    bool bRefreshNotice = false;

    public static void SLocalize(bool bmain)
    {
        if (curMgr != null) curMgr.Localize(bmain);
    }

    /// <summary>
    /// With bmain true, only the main button label is set. Otherwise the panel children are looked
    /// up by name and cached, which must happen before any other method touches them.
    /// </summary>
    void Localize(bool bmain)
    {
        if (bmain)
        {
            goBtnNotice.transform.Find("txt").GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("notice_title");
        }
        else
        {
            bReLocalize = false;
            Transform t = canvasNoticeUI.transform;
            txtNoticeTitle = t.Find("txtT").GetComponent<TextMeshProUGUI>();
            goList = t.Find("SvNotice").gameObject;
            goDetail = t.Find("SvDetail").gameObject;
            goBtnClose = t.Find("btnClose").gameObject;
            goBtnBack = t.Find("btnBack").gameObject;
            txtDesc = goDetail.transform.Find("txtDesc").GetComponent<TextMeshProUGUI>();
            txtNoNotice = t.Find("txtNoNotice").GetComponent<TextMeshProUGUI>();
            txtBigTitle = t.Find("SvDetailTitle").GetComponent<TextMeshProUGUI>();
            txtNoNotice.text = LocalizationText.GetText("no_notice");
        }
    }

    /// <summary>
    /// Relabels the button now, and marks the panel for a fresh lookup and a refetch on the next
    /// open.
    /// </summary>
    public static void SReLocalize()
    {
        curMgr.Localize(true);
        curMgr.bReLocalize = true;
        curMgr.bRefreshNotice = true;
    }

    /// <summary>
    /// Returns true only when the panel was open and has now been closed.
    /// </summary>
    public static bool SCloseMenu()
    {
        return curMgr.CloseMenu();
    }

    bool CloseMenu()
    {
        if(canvasNoticeUI.enabled)
        {
            CloseNotice();
            return true;
        }
        else return false;
    }

    void Awake()
    {
        curMgr = this;
    }

    void Start()
    {
        iLoading--;
    }

    public static void SOpenNotice()
    {
        if (curMgr != null) curMgr.OpenNotice();
    }

    public void OpenNotice()
    {
        // Calls made while iLoading is above zero, whether before Start or during a fetch, are
        // dropped.
        if (iLoading > 0) return;
        iLoading++;
        if (bReLocalize) Localize(false);

        if(bInitNeedNotice)
        {
            bInitNeedNotice = false;
            CloseDetail();
            dNotice[] notises = DataHandler.GetNotices();
            notices = new EnhancedUI.SmallList<int>();

            for(int i = 0; i < notises.Length; i++)
            {
                notices.Add(i);
            }
            escrNotice.LoadDatas(notices);
        }

        if(bRefreshNotice)
        {
            bRefreshNotice = false;
            // The fetch raises iLoading to 2; the decrement at the end of this method and the
            // reply bring it back to 0.
            RefreshNotice();
        }

        canvasNoticeUI.enabled = true;
        if (DataHandler.GetNotices().Length == 0)txtNoNotice.gameObject.SetActive(true);
        else txtNoNotice.gameObject.SetActive(false);

        SoundMgr.PlaySfx(SoundName.BtnPress);
        iLoading--;
    }

    public void CloseNotice()
    {
        if (!canvasNoticeUI.enabled) return;
        if (iLoading > 0) return;
        iLoading++;
        canvasNoticeUI.enabled = false;
        CloseDetail();
        SoundMgr.PlaySfx(SoundName.BtnPress);
        iLoading--;
    }

    public static void SOpenDetail(int index)
    {
        curMgr.OpenDetail(index);
    }

    /// <summary>
    /// An index with no notice leaves the view unchanged. Otherwise the list is swapped for the
    /// detail view, and the close button for the back button.
    /// </summary>
    void OpenDetail(int index)
    {
        dNotice notice = DataHandler.GetNotice(index);
        if (notice == null) return;

        txtBigTitle.gameObject.SetActive(true);
        txtBigTitle.text = notice.GetTitle();
        txtDesc.text = notice.GetMsg();
        goList.SetActive(false);
        goDetail.SetActive(true);
        goBtnClose.SetActive(false);
        goBtnBack.SetActive(true);
    }

    public void CloseDetail()
    {
        goList.SetActive(true);
        goDetail.SetActive(false);
        goBtnClose.SetActive(true);
        goBtnBack.SetActive(false);
        txtBigTitle.gameObject.SetActive(false);
        txtNoticeTitle.text = LocalizationText.GetText("notice_title");
    }

    public static void SRefreshNotice()
    {
        if (curMgr != null) curMgr.RefreshNotice();
    }

    public void RefreshNotice()
    {
        iLoading++;
        SvConnectManager.Instance.RequestSvGet(true, 0, UrlApi.GetUrl("game/notice"), typeof(dNoticeDatas), ANoticeSucc, ANoticeFail);
    }

    void ANoticeFail(SvError error)
    {
        iLoading--;
    }

	void ANoticeSucc(object result)
	{
        dNoticeDatas ret = (dNoticeDatas)result;
        if(ret.sysNotice == null)
        {
            ANoticeFail(new SvError(eErrorCode.NULL_OR_EMPTY));
        }
        else
        {
            DataHandler.LoadNotice(ret.sysNotice);
            // Before the first open the list does not exist yet, so only DataHandler is updated.
            if (!bInitNeedNotice)
            {
                // Trims or extends the index list to match the new count. With 5 entries and 3
                // notices returned, two are removed, leaving 0 to 2; with 7 returned, 5 and 6 are
                // added. Equal counts only redraw the visible cells.
                if(notices.Count != ret.sysNotice.Length)
                {
                    while (notices.Count > ret.sysNotice.Length) notices.RemoveEnd();
                    while (notices.Count < ret.sysNotice.Length) notices.Add(notices.Count);
                    escrNotice.scroller.ReloadData();
                }
                else
                {
                    escrNotice.scroller.RefreshActiveCellViews();
                }
            }
            iLoading--;
        }
	}
}
