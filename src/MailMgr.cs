using UnityEngine;
using UnityEditor;
using UnityEngine.UI;
using UnityEngine.Networking;
using TMPro;
using ZenlaVia;
using TorbeLor;
using Firebase.Auth;

public class MailMgr : MonoBehaviour {
    // singleton ---
    static MailMgr curMgr = null;

    // mono func ---
    private void Awake() {
        curMgr = this;
    }
    /// <summary>
    /// iLoading starts at 1, so OpenMail and CloseMail do nothing until this first Start releases
    /// the lock.
    /// </summary>
    private void Start() {
        // no loading lock //
        iLoading--;
    }
    public void OpenMail() {
        GameUIMgr.SAllOffDownMenu();

        if (iLoading > 0)
            return;
        iLoading++;

        // do jobs //
        // set lang by loddmgr.openmailmenu.
        if (bReLocalize)
            Localize(false);

        // First open: build the index lists and select tab 0, which loads data and fills the
        // scroller.
        if (iSelectedTab < 0) {
            mails = new EnhancedUI.SmallList<int>();
            reads = new EnhancedUI.SmallList<int>();
            escrMail.LoadDatas(mails);
            TabPress(0);
        } else if (iSelectedTab == 0) {
            // RefreshMailList returns true only when a request went out, and then the callback
            // updates the list. On false the cached data is still fresh, so expired mail is pruned
            // and the list redrawn locally.
            if (!RefreshMailList()) {
                RemoveLimitOverMail();
                UpdateMailList(false);
            }
        }

        if (bReLocalizeMail) {
            bReLocalizeMail = false;
            escrMail.Localize();
            escrMail.scroller.RefreshActiveCellViews();
        }

        canvasUI.enabled = true;
        SoundMgr.PlaySfx(SoundName.BtnPress);

        // unlock //
        iLoading--;
    }
    public void CloseMail() {
        // An already hidden window returns before the lock or the sound.
        if (!canvasUI.enabled)
            return;

        if (iLoading > 0)
            return;
        iLoading++;

        canvasUI.enabled = false;
        SoundMgr.PlaySfx(SoundName.BtnPress);

        iLoading--;
    }
    public static Sprite SGetIconClose() {
        return curMgr.sprLetterClose;
    }
    public static Sprite SGetIconOpen() {
        return curMgr.sprLetterOpen;
    }

    // mgr func ---
    public static void SLocalize(bool bmain) {
        if (curMgr != null)
            curMgr.Localize(bmain);
    }
    /// <summary>
    /// Call with true before false: the false branch writes into btnGetAll, which only the true
    /// branch looks up.
    /// </summary>
    private void Localize(bool bmain) {
        if (bmain) {
            txtMainT.text = LocalizationText.GetText("mail_title");
            goMainBadge = txtMainT.transform.parent.Find("badge").gameObject;
            btnGetAll = canvasUI.transform.Find("btnGetAll").GetComponent<ButtonIV>();
        } else {
            bReLocalize = false;
            Transform tf = canvasUI.transform;
            tf.Find("txtT").GetComponent<TextMeshProUGUI>().text =
                LocalizationText.GetText("mail_title");

            btnTabs = new ButtonIV[2] {
                tf.Find("tabMail").GetComponent<ButtonIV>(),
                tf.Find("tabRead").GetComponent<ButtonIV>()
            };
            btnTabs[0].transform.Find("txt").GetComponent<TextMeshProUGUI>().text =
                LocalizationText.GetText("mail_unread");
            btnTabs[1].transform.Find("txt").GetComponent<TextMeshProUGUI>().text =
                LocalizationText.GetText("mail_read");

            btnGetAll.transform.Find("txt").GetComponent<TextMeshProUGUI>().text =
                LocalizationText.GetText("all_getall");

            txtMailEmpty = tf.Find("txtEmpty").GetComponent<TextMeshProUGUI>();

            tf.Find("txtDesc1").GetComponent<TextMeshProUGUI>().text =
                LocalizationText.GetText("mail_msgcnt");
            txtMailDesc = tf.Find("txtDesc2").GetComponent<TextMeshProUGUI>();
            // Before any tab is chosen, TabPress sets the empty and description texts.
            if (iSelectedTab < 0) {
            } else if (iSelectedTab == 0) {
                txtMailEmpty.text = LocalizationText.GetText("mail_unreadempty");
                txtMailDesc.text = LocalizationText.GetText("mail_msgunread");
            } else {
                txtMailEmpty.text = LocalizationText.GetText("mail_readempty");
                txtMailDesc.text = LocalizationText.GetText("mail_msgread");
            }
        }
    }
    /// <summary>
    /// The main texts update now, and the window and mail cells update on the next OpenMail, which
    /// checks these flags.
    /// </summary>
    public static void SReLocalize() {
        curMgr.Localize(true);
        curMgr.bReLocalize = true;
        curMgr.bReLocalizeMail = true;
    }
    public static bool SCloseMenu() {
        return curMgr.CloseMenu();
    }
    /// <summary>
    /// False means no tab was ever selected or the window is already hidden, so the caller handles
    /// the close itself.
    /// </summary>
    private bool CloseMenu() {
        if (iSelectedTab < 0)
            return false;
        if (canvasUI.enabled) {
            CloseMail();
            return true;
        }
        return false;
    }


    // UI ---
    [Header("UI")]
    [SerializeField]
    TextMeshProUGUI txtMainT = null;
    GameObject goMainBadge = null;
    [SerializeField]
    GameObject goUpBadge = null;
    [SerializeField]
    Canvas canvasUI = null;
    ButtonIV[] btnTabs = null;
    [SerializeField]
    EScrController escrMail = null;
    ButtonIV btnGetAll = null;
    TextMeshProUGUI txtMailEmpty = null;
    TextMeshProUGUI txtMailDesc = null;

    [SerializeField]
    Sprite sprLetterClose = null;
    [SerializeField]
    Sprite sprLetterOpen = null;


    // LOGIC ---
    int iLoading = 1;
    bool bReLocalize = true;
    bool bReLocalizeMail = false;
    int iSelectedTab = -1; // changed by clicked tab & closed mail window. 0 (mail) or 1 (read).
    int iSvType = -1; // sv type is changed by clicked in open func.

    int iMailLoading = 0; // func loading are: refreshmaillist, letterclickBtn, getall
    bool bUpdateMail = true; // need update maillist, true when readone(getall) succ & get maillist succ.

    /// <summary>
    /// Re-selecting the current tab is a no-op. The old tab's button becomes clickable again and
    /// the chosen one is disabled.
    /// </summary>
    public void TabPress(int index) {
        if (iSelectedTab == index)
            return;
        iLoading++;

        if (iSelectedTab >= 0) {
            btnTabs[iSelectedTab].interactable = true;
        }

        iSelectedTab = index;
        btnTabs[iSelectedTab].interactable = false;

        // sv        0 user ,1  past.
        // selected  0 mail ,1  read.
        if (iSelectedTab == 0) {
            // Tab 0 maps to scroller type 0 and tab 1 to type 1.
            iSvType = 0;
            escrMail.SetType(iSvType);

            txtMailEmpty.text = LocalizationText.GetText("mail_unreadempty");
            txtMailDesc.text = LocalizationText.GetText("mail_msgunread");

            // 모두받기 보임.
            btnGetAll.gameObject.SetActive(true);

            escrMail.LoadDatas(mails);
            if (!RefreshMailList()) {
                RemoveLimitOverMail();
                UpdateMailList(false);
            }
        } else {
            iSvType = 1;
            escrMail.SetType(iSvType);

            txtMailEmpty.text = LocalizationText.GetText("mail_readempty");
            txtMailDesc.text = LocalizationText.GetText("mail_msgread");

            // 모두받기 안보임.
            btnGetAll.gameObject.SetActive(false);

            if (!RefreshReadList()) {
                UpdateReadList();
            }
        }

        SoundMgr.PlaySfx(SoundName.BtnPress);

        iLoading--;
    }

    private void UpdateReadList() {
        int newcnt = DataHandler.GetMailReads().Length;
        txtMailEmpty.gameObject.SetActive(newcnt == 0);
        // Same resize-to-count scheme as UpdateMailList, but the read list is always reloaded.
        while (newcnt < reads.Count) {
            reads.RemoveEnd();
        }
        while (newcnt > reads.Count) {
            reads.Add(reads.Count);
        }
        escrMail.LoadDatas(reads);
    }
    private EnhancedUI.SmallList<int> mails;
    private EnhancedUI.SmallList<int> reads;


    bool RefreshReadList() {
        if (DataHandler.MailReadRefreshTime > TimeUtils.Now())
            return false;

        iMailLoading++;
        CoverCamera.Hold();

        SvConnectManager.Instance.RequestSvGet(true, 0, UrlApi.GetUrl("mail/past"),
            typeof(nMailRefreshReturn),
            AReadRefreshSucc, AReadRefreshFail);

        return true;
    }
    void AReadRefreshFail(SvError error) {
        CoverCamera.Release();
        iMailLoading--;
    }
    void AReadRefreshSucc(object result) {
        // update list. mailmgr's var is must changed by mail/InfoCommand? or return?
        nMailRefreshReturn ret = result as nMailRefreshReturn;
        if ((ret == null) || (ret.playMail == null)) {
            AReadRefreshFail(new SvError(eErrorCode.NULL_OR_EMPTY));
            return;
        }

        // server sends desc.
        DataHandler.LoadMailRead(ret.playMail, true);
        // This forces the next UpdateMailList to rebuild instead of only redrawing cells.
        bUpdateMail = true;
        UpdateReadList();

        CoverCamera.Release();
        iMailLoading--;
    }

    /// <summary>
    /// mails holds only the positions 0..n-1, resized to the current mail count. When bUpdateMail
    /// is false, only the visible cells are redrawn.
    /// </summary>
    void UpdateMailList(bool bstaypos) {
        int newcnt = DataHandler.GetMails().Length;
        txtMailEmpty.gameObject.SetActive(newcnt == 0);
        if (!bUpdateMail) {
            escrMail.scroller.RefreshActiveCellViews();
            return;
        }
        bUpdateMail = false;

        while (newcnt < mails.Count) {
            mails.RemoveEnd();
        }
        while (newcnt > mails.Count) {
            mails.Add(mails.Count);
        }
        // The scroll offset is kept as a fraction, and a zero size falls back to the top to avoid
        // dividing by zero. Example: position 300 in size 1200 reloads at 0.25.
        if (bstaypos && escrMail.scroller.ScrollSize != 0f)
            escrMail.scroller.ReloadData(escrMail.scroller.ScrollPosition
                / escrMail.scroller.ScrollSize);
        else
            escrMail.scroller.ReloadData(0.0f);
    }

    /// <summary>
    /// The main badge, the up badge and the get-all button all follow whether the count is above
    /// zero.
    /// </summary>
    public static void SSetMailCount() {
        curMgr.goMainBadge.SetActive(DataHandler.MailCount > 0);
        curMgr.goUpBadge.SetActive(curMgr.goMainBadge.activeSelf);
        curMgr.btnGetAll.interactable = curMgr.goMainBadge.activeSelf;
    }
    public static void SAddMailCount() {
        DataHandler.SetMailCount(DataHandler.MailCount + 1);
        curMgr.goMainBadge.SetActive(true);
        curMgr.goUpBadge.SetActive(curMgr.goMainBadge.activeSelf);
        curMgr.btnGetAll.interactable = true;
    }

    /// <summary>
    /// Example: 5 mails with 2 expired leaves 3 in their original order. Now() is read again in the
    /// copy pass.
    /// </summary>
    void RemoveLimitOverMail() {
        int limitovercnt = 0;
        dMail[] mails = DataHandler.GetMails();
        for (int i = 0; i < mails.Length; i++) {
            if (mails[i].endAt <= TimeUtils.Now()) {
                limitovercnt++;
            }
        }
        if (limitovercnt == 0)
            return;

        bUpdateMail = true;
        int index = 0;
        dMail[] resortmails = new dMail[mails.Length - limitovercnt];
        for (int i = 0; i < mails.Length; i++) {
            // A mail that expires between the two passes would leave too many to copy, so this
            // stops writing past the end of the array.
            if (index >= resortmails.Length)
                break;
            if (mails[i].endAt <= TimeUtils.Now())
                continue;

            resortmails[index] = mails[i];
            index++;
        }
        DataHandler.LoadMail(resortmails, true, false);
    }

    /// <summary>
    /// Each Hold and iMailLoading++ must be matched by exactly one Release and decrement, on either
    /// the success or the fail path.
    /// </summary>
    bool RefreshMailList() {
        if (DataHandler.MailRefreshTime > TimeUtils.Now())
            return false;

        iMailLoading++;
        CoverCamera.Hold();

        SvConnectManager.Instance.RequestSvGet(true, 0, UrlApi.GetUrl("mail/info"),
            typeof(nMailRefreshReturn),
            AMailRefreshSucc, AMailRefreshFail);

        return true;
    }
    void AMailRefreshFail(SvError error) {
        CoverCamera.Release();
        iMailLoading--;
    }
    void AMailRefreshSucc(object result) {
        // update list. mailmgr's var is must changed by mail/InfoCommand? or return?
        nMailRefreshReturn ret = result as nMailRefreshReturn;
        if ((ret == null) || (ret.playMail == null)) {
            AMailRefreshFail(new SvError(eErrorCode.NULL_OR_EMPTY));
            return;
        }

        // server sends desc.
        DataHandler.LoadMail(ret.playMail, true, true);
        bUpdateMail = true;
        UpdateMailList(false);
        // The badge count is taken from the length of the list the server returned.
        DataHandler.SetMailCount(ret.playMail.Length);
        SSetMailCount();

        CoverCamera.Release();
        iMailLoading--;
    }

    public static void SGetMailItem(int index) {
        if (curMgr != null)
            curMgr.GetMailItem(index);
    }
    /// <summary>
    /// While any mail request is in flight, taps are ignored.
    /// </summary>
    void GetMailItem(int index) {
        if (iMailLoading > 0)
            return;

        dMail mail = DataHandler.GetMailByIndex(index);
        // A missing or expired mail is pruned locally with no request, and the scroll position is
        // kept.
        if ((mail == null) || (mail.endAt <= TimeUtils.Now())) {
            RemoveLimitOverMail();
            UpdateMailList(true);
            return;
        }

        iMailLoading++;
        CoverCamera.Hold();

        SvConnectManager.Instance.RequestSvPost(true, 0, UrlApi.GetUrl("mail/readone"),
            typeof(nMailGetReturn), AMailGetSucc, AMailGetFail, new nIdStr(mail.id));
    }
    void AMailGetFail(SvError error, object request) {
        CoverCamera.Release();
        iMailLoading--;
    }
    void AMailGetSucc(object result, object request) {
        // get goods
        nMailGetReturn ret = result as nMailGetReturn;
        if ((ret == null) || (ret.playCurrency == null) || (ret.playMail == null)) {
            AMailGetFail(new SvError(eErrorCode.NULL_OR_EMPTY), request);
            return;
        }

        // save datas and goods
        DataHandler.AddGoods(ret.result, ret.playCurrency, true);
        DataHandler.SaveData();
        DataHandler.LoadMail(ret.playMail, true, true);

        // set result popup
        GameUIMgr.SOpenPopupGoods(ret.result, null, LocalizationText.GetText("mail_get"));

        // changes
        bUpdateMail = true;
        UpdateMailList(true);
        DataHandler.UpdateMailReadTime();
        DataHandler.SetMailCount(ret.playMail.Length);
        SSetMailCount();

        CoverCamera.Release();
        iMailLoading--;
    }

    public void BtnGetAll() {
        if (iMailLoading > 0)
            return;

        iMailLoading++;
        CoverCamera.Hold();

        dMail[] mails = DataHandler.GetMails();
        int cnt = 0;
        for (int j = 0; j < mails.Length; j++) {
            if ((mails[j] == null) || (mails[j].endAt <= TimeUtils.Now()))
                continue;
            cnt++;
        }
        // With nothing claimable, show a message and undo the lock taken above, since no callback
        // will run.
        if (cnt == 0) {
            GameUIMgr.SOpenPopup1Button(LocalizationText.GetText("msg_nomail"));
            CoverCamera.Release();
            iMailLoading--;
            return;
        }

        SoundMgr.PlaySfx(SoundName.BtnPress);
        SvConnectManager.Instance.RequestSvPost(true, 0, UrlApi.GetUrl("mail/readall"),
            typeof(nMailGetReturn), AMailGetAllSucc, AMailGetAllFail, new nIdCnt());
    }
    void AMailGetAllFail(SvError error, object request) {
        CoverCamera.Release();
        iMailLoading--;
    }
    void AMailGetAllSucc(object result, object request) {
        // get goods
        nMailGetReturn ret = result as nMailGetReturn;
        nIdLv data = request as nIdLv;
        if ((ret == null) || (ret.playCurrency == null) || (ret.playMail == null)) {
            AMailGetAllFail(new SvError(eErrorCode.NULL_OR_EMPTY), request);
            return;
        }

        // save datas and goods
        DataHandler.AddGoods(ret.result, ret.playCurrency, true);
        DataHandler.SaveData();
        DataHandler.LoadMail(ret.playMail, true, true);

        // set result popup
        GameUIMgr.SOpenPopupGoods(ret.result, null, LocalizationText.GetText("mail_get"));

        // changes
        bUpdateMail = true;
        UpdateMailList(true);
        DataHandler.UpdateMailReadTime();
        DataHandler.SetMailCount(ret.playMail.Length);
        SSetMailCount();

        CoverCamera.Release();
        iMailLoading--;
    }
}
