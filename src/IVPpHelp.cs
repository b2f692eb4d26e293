/*
 * Help popup with a fixed localized title and a scrollable message; Open shows the panel and sets
 * the message, and Close reports to the UI manager before hiding.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;

public class IVPpHelp : MonoBehaviour
{
    protected RectTransform rtrfSelf;
    protected TextMeshProUGUI txtTitle;
    protected TextMeshProUGUI txtMsg;

    public bool IsOpen()
    {
        return this.gameObject.activeSelf;
    }

    public void Init()
    {
        rtrfSelf = this.GetComponent<RectTransform>();

        txtTitle = rtrfSelf.transform.Find("txtTitle").GetComponent<TextMeshProUGUI>();
        txtTitle.text = LocalizationText.GetText("title_help");

        txtMsg= rtrfSelf.Find("Sv").transform.Find("txtMsg").GetComponent<TextMeshProUGUI>();
    }

    public void Open(string strtitle)
    {
        this.gameObject.SetActive(true);
        // The argument goes into the message text, not the title.
        txtMsg.text = strtitle;
    }

    public void Close()
    {
        GameUIMgr.SOnCloseHelp();
        this.gameObject.SetActive(false);
    }
}
