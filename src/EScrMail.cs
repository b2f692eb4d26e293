/*
 * A list cell showing one mail: header, title, up to as many reward slots as exist, and either its
 * expiry or read time. SetData looks up the mail by list type (iType) and index; type 0 shows the
 * closed icon, time left and claim button, and any other type shows the open icon and read time.
 * The claim button hands the index to MailMgr.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EScrMail : EScrCell
{
    private GoodsItem[] goodsItems;
    private Image imgIcon;
    private ButtonIV btnGet;
    private TextMeshProUGUI txtHeader;
    private TextMeshProUGUI txtTitle;
    private TextMeshProUGUI txtLimit;
    private TextMeshProUGUI txtRead;
    public override void InitCell()
    {
        Transform trCell = transform;
        // Includes inactive slots, so the slot count is fixed by the prefab and not by what is
        // showing.
        goodsItems = trCell.Find("goods").GetComponentsInChildren<GoodsItem>(true);
        imgIcon = trCell.Find("icon").GetComponent<Image>();
        txtHeader = trCell.Find("txtHeader").GetComponent<TextMeshProUGUI>();
        txtTitle = trCell.Find("txtTitle").GetComponent<TextMeshProUGUI>();
        txtLimit = trCell.Find("txtLimit").GetComponent<TextMeshProUGUI>();
        txtRead = trCell.Find("txtRead").GetComponent<TextMeshProUGUI>();
        btnGet = trCell.Find("btnGet").GetComponent<ButtonIV>();
        btnGet.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("all_get");
    }
    /// <summary>
    /// Re-applies the claim button label after a language change, matching InitCell.
    /// </summary>
    public override void Localize()
    {
        btnGet.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("all_get");
    }
    public override void SetData(int itemid)
    {
        itemID = itemid;
        TorbeLor.dMail data = DataHandler.GetMailByIndex(iType, itemid);
        // A missing mail leaves the cell showing its previous content.
        if (data == null)
            return;
        txtHeader.text = LocalizationText.GetText(data.header);
        txtTitle.text = LocalizationText.GetText(data.title);
        for (int i = 0; i < goodsItems.Length; ++i)
        {
            // Slots beyond the reward count are hidden. For example, 3 rewards in 5 slots shows
            // slots 0–2.
            if (i >= data.rewards.Length)
            {
                goodsItems[i].gameObject.SetActive(false);
            }
            else
            {
                goodsItems[i].gameObject.SetActive(true);
                goodsItems[i].SetGoods(data.rewards[i].rewardType, data.rewards[i].rewardId, data.rewards[i].rewardCount, false);
            }
        }
        // iType 0 is the list with a claim button and time-left text. Other types show read time
        // and hide the button.
        if (iType == 0)
        {
            imgIcon.sprite = MailMgr.SGetIconClose();
            txtLimit.text = FormatString.TextLeftTimeDH(data.endAt);
            txtLimit.enabled = true;
            txtRead.enabled = false;
            btnGet.gameObject.SetActive(true);
        }
        else
        {
            imgIcon.sprite = MailMgr.SGetIconOpen();
            txtRead.text = FormatString.TextDateTimeUtc9Line2(data.readAt);
            txtLimit.enabled = false;
            txtRead.enabled = true;
            btnGet.gameObject.SetActive(false);
        }
    }
    public override void RefreshCellView()
    {
        SetData(itemID);
    }
    public void BtnSelf()
    {
        SoundMgr.PlaySfx(SoundName.BtnPress, SoundName.none, SoundName.none);
        MailMgr.SGetMailItem(itemID);
    }
}
