/*
 * Purchase confirmation popup: Init caches the button images, texts and a goods preview from named
 * children, and Open fills them for one item, its price and the currency icon on the yes button.
 * Either button plays a sound, reports the close, hides the popup and then runs its own callback.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class IVPpItemBuy : MonoBehaviour
{
    protected Image imgBtnYes;
    protected Image imgBuyIcon;
    protected TextMeshProUGUI txtTitle;
    protected TextMeshProUGUI txtBtnYes;
    protected TextMeshProUGUI txtBtnNo;
    protected TextMeshProUGUI txtName;

    protected GoodsItem goodsItem;
    protected System.Action actionBtnYes;
    protected System.Action actionBtnNo;


    public bool IsOpen()
    {
        return this.gameObject.activeSelf;
    }

    public virtual void Init()
    {
        imgBtnYes = transform.Find("btnYes").GetComponent<Image>();
        imgBuyIcon = imgBtnYes.transform.Find("icon").GetComponent<Image>();
        txtTitle = transform.Find("txtTitle").GetComponent<TextMeshProUGUI>();
        txtBtnYes = imgBtnYes.transform.Find("txt").GetComponent<TextMeshProUGUI>();
        txtBtnNo = transform.Find("btnNo").Find("txt").GetComponent<TextMeshProUGUI>();
        txtName = transform.Find("txtName").GetComponent<TextMeshProUGUI>();

        goodsItem = transform.Find("GoodsItem").GetComponent<GoodsItem>();
    }

    public void Open(TorbeLor.nGoods goods, int ibuytype, int ibuyid, int iprice, System.Action actionyes, System.Action actionno = null, string strtitle = null, string strno = null, Sprite sprBtn = null)
    {
        if (string.IsNullOrEmpty(strtitle)) strtitle = LocalizationText.GetText("all_use");
        if (string.IsNullOrEmpty(strno)) strno = LocalizationText.GetText("all_cancel");

        txtTitle.text = strtitle;
        txtBtnNo.text = strno;
        // The price shows on the yes button, with its icon chosen by ibuytype and ibuyid.
        txtBtnYes.text = FormatString.TextInt(iprice);
        txtName.text = FormatString.GetGoodsName(goods.propertyType, goods.propertyId);

        // Without a sprite argument the yes button keeps whatever sprite it had before.
        if (sprBtn != null)
        {
            imgBtnYes.sprite = sprBtn;
        }
        imgBuyIcon.sprite = AddressableMgr.GetIcon(ibuytype, ibuyid);

        // The price text color is set to white on every open.
        txtBtnYes.color = Global.CLR_White;

        goodsItem.SetData(goods);


        actionBtnYes = actionyes;
        actionBtnNo = actionno;

        this.gameObject.SetActive(true);
    }

    public void BtnYesPressed()
    {
        SoundMgr.PlaySfx(SoundName.BtnPress);
        GameUIMgr.SOnClosePopup();
        this.gameObject.SetActive(false);

        // The callback runs after the popup is hidden, so it can open this or another popup
        // without being hidden afterward.
        if (actionBtnYes != null) actionBtnYes();
    }

    public void BtnNoPressed()
    {
        SoundMgr.PlaySfx(SoundName.BtnPress);
        GameUIMgr.SOnClosePopup();
        this.gameObject.SetActive(false);

        if (actionBtnNo != null) actionBtnNo();
    }
}
