/*
 * A list cell that shows a notice's title and end date, and opens its detail view through
 * NoticeMgr when its button is pressed.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EScrNotice : EScrCell
{
    private Image imgIcon;
    private ButtonIV btnView;
    private TextMeshProUGUI txtHeader;
    private TextMeshProUGUI txtTitle;
    private TextMeshProUGUI txtDate;

    public override void InitCell()
    {
        Transform trCell = transform;
        imgIcon = trCell.Find("icon").GetComponent<Image>();
        txtHeader = trCell.Find("txtHeader").GetComponent<TextMeshProUGUI>();
        txtTitle = trCell.Find("txtTitle").GetComponent<TextMeshProUGUI>();
        txtDate = trCell.Find("txtDate").GetComponent<TextMeshProUGUI>();
        btnView = trCell.Find("btnView").GetComponent<ButtonIV>();
        btnView.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("all_see");
    }
    /// <summary>
    /// Re-applies the view button label after a language change, matching InitCell.
    /// </summary>
    public override void Localize()
    {
        btnView.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = LocalizationText.GetText("all_see");
    }
    public override void SetData(int itemid)
    {
        itemID = itemid;
        TorbeLor.dNotice data = DataHandler.GetNotice(itemid);
        // A missing notice leaves the previous text in place.
        if (data == null)
            return;
        txtTitle.text = data.GetTitle();
        txtDate.text = FormatString.TextDateTimeUtc9Line1(data.endAt);
    }
    public override void RefreshCellView()
    {
        base.RefreshCellView();
        SetData(itemID);
    }
    public void BtnView()
    {
        SoundMgr.PlaySfx(SoundName.BtnPress, SoundName.none, SoundName.none);
        NoticeMgr.SOpenDetail(itemID);
    }
}
