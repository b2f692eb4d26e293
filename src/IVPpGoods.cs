/*
 * Reward popup: Init collects the item slots under wrapper, inactive ones included, and Open sizes
 * the panel by reward count, fills one slot per reward and hides the rest. Pressing yes hides the
 * popup, releases every slot's data and then runs the stored callback; a timed Close does neither.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class IVPpGoods : MonoBehaviour
{
    protected RectTransform rtrfSelf;
    protected TextMeshProUGUI txtTitle;

    protected GoodsNameItem[] goodsNameItems;

    protected System.Action actionBtnYes;


    public bool IsOpen()
    {
        return this.gameObject.activeSelf;
    }

    public void Init()
    {
        rtrfSelf = this.GetComponent<RectTransform>();

        txtTitle = rtrfSelf.Find("titlebg").transform.Find("txtTitle").GetComponent<TextMeshProUGUI>();

        goodsNameItems = rtrfSelf.Find("wrapper").GetComponentsInChildren<GoodsNameItem>(true);
    }

    public void Open(TorbeLor.nGoods[] goods,   System.Action actionyes = null, string strtitle = null, float ftime = 0f)
    {
        CancelInvoke("Close");
        if (string.IsNullOrEmpty(strtitle)) strtitle = LocalizationText.GetText("all_rewardget");

        txtTitle.text = strtitle;


        actionBtnYes = actionyes;

        // Height steps by rows of up to 11 items, e.g. 12 rewards give height 340 and line setting
        // 2, and more than 22 give 480 and 3.
        if (goods.Length <= 11)
        {
            var ds = rtrfSelf.sizeDelta;
            ds.y = 200;
            rtrfSelf.sizeDelta = ds;
            GameUIMgr.SetLineSML(1);
        }
        else if (goods.Length <= 22)
        {
            var ds = rtrfSelf.sizeDelta;
            ds.y = 340;
            rtrfSelf.sizeDelta = ds;
            GameUIMgr.SetLineSML(2);
        }
        else
        {
            var ds = rtrfSelf.sizeDelta;
            ds.y = 480;
            rtrfSelf.sizeDelta = ds;
            GameUIMgr.SetLineSML(3);
        }


        // The loop runs over slots, not rewards, so rewards beyond the slot count are not shown.
        for(int i = 0; i < goodsNameItems.Length; ++i)
        {
            if(i < goods.Length)
            {
                goodsNameItems[i].SetData(goods[i]);
                goodsNameItems[i].gameObject.SetActive(true);
            }
            else
            {
                goodsNameItems[i].gameObject.SetActive(false);
            }
        }


        this.gameObject.SetActive(true);
        if (ftime > 0) Invoke("Close", ftime);
    }

    protected void Close()
    {
        GameUIMgr.SOnClosePopup();
        this.gameObject.SetActive(false);
    }

    public void BtnYesPressed()
    {
        CancelInvoke("Close");
        GameUIMgr.SOnClosePopup();
        this.gameObject.SetActive(false);

        // Slot data is released after the popup is hidden and before the callback runs.
        for(int i = 0; i < goodsNameItems.Length; ++i)
        {
            goodsNameItems[i].ReleaseData();
        }

        if (actionBtnYes != null) actionBtnYes();
    }
}
