/*
 * Shows a panel describing each currency in goodsId, with icon, name, description and content text
 * read from localization keys built from each id. Awake stores the instance in curMgr for the
 * static wrappers and runs init, which caches the row components by child index. The row texts are
 * filled on the first open and again after SReLocalize marks them stale.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.Events;

public class GoodsInfo : MonoBehaviour
{
    /// <summary>
    /// True while the row texts need refilling; it starts true so the first OpenGoodsInfo fills
    /// them.
    /// </summary>
    bool bReLocalize = true;
    int iloading = -1;


    public static GoodsInfo curMgr;


    [SerializeField] Canvas canvasUi;

    Transform trfScroll;
    Transform content;

    Image[] goodsIcon;
    TextMeshProUGUI title;
    TextMeshProUGUI[] txtName;
    TextMeshProUGUI[] txtDesc;
    TextMeshProUGUI[] txtContent;

    [SerializeField] TextMeshProUGUI mainText;

    int[] goodsId;

    int len;

    void Awake()
    {
        curMgr = this;

        init();
    }

    public static void SLocalize(bool bmain)
    {

        if (curMgr != null) curMgr.Localize(bmain);

    }

    public void Localize(bool bmain)
    {
        // With bmain true only the main label is refreshed, and the rows wait for the next open.
        if (bmain)
        {
            mainText.text = LocalizationText.GetText("goods_info");
        }
        else
        {
            if (bReLocalize)
            {
                mainText.text = LocalizationText.GetText("goods_info");

                title.text = LocalizationText.GetText("goods_info");
                for (int i = 0; i < len; ++i)
                {
                    int id = goodsId[i];

                    goodsIcon[i].sprite = AddressableMgr.GetGoodsIcon(id);

                    // Keys are "currency" plus the id, e.g. id 11 reads "currency11",
                    // "currency11_desc" and "currency11_content".
                    txtName[i].text = LocalizationText.GetText("currency" + id);
                    txtDesc[i].text = LocalizationText.GetText("currency" + id + "_desc");
                    txtContent[i].text = LocalizationText.GetText("currency" + id + "_content");
                }
                bReLocalize = false;
                iloading = 0;
            }
        }

    }

    public static void SReLocalize()
    {
        curMgr.bReLocalize = true;
        curMgr.Localize(true);
    }


    public void init()
    {

        setGoodsId();

        trfScroll = canvasUi.transform.Find("Scroll");


        title = canvasUi.transform.Find("title").GetComponent<TextMeshProUGUI>();

        len = goodsId.Length;

        goodsIcon = new Image[len];

        txtName = new TextMeshProUGUI[len];
        txtDesc = new TextMeshProUGUI[len];
        txtContent = new TextMeshProUGUI[len];

        // Rows are the children of the scroll's first grandchild; row i must match goodsId[i],
        // with icon, name, description and content at child indices 2 to 5.
        content = trfScroll.transform.GetChild(0).transform.GetChild(0);

        for (int i = 0; i < len; ++i)
        {
            goodsIcon[i] = content.GetChild(i).GetChild(2).GetComponent<Image>();

            txtName[i] = content.GetChild(i).GetChild(3).GetComponent<TextMeshProUGUI>();

            txtDesc[i] = content.GetChild(i).GetChild(4).GetComponent<TextMeshProUGUI>();

            txtContent[i] = content.GetChild(i).GetChild(5).GetComponent<TextMeshProUGUI>();
        }
    }

    public static bool SCloseMenu()
    {
        return curMgr.CloseMenu();
    }
    bool CloseMenu()
    {
        if (canvasUi.enabled)
        {
            CloseGoodsInfo();
            return true;
        }
        return false;
    }

    public void OpenGoodsInfo()
    {
        // Each open raises iloading and each close lowers it; once it is above zero, further opens
        // return early.
        if (iloading > 0) return;
        ++iloading;

        if (bReLocalize) Localize(false);


        canvasUi.enabled = true;
        SoundMgr.PlaySfx(SoundName.BtnPress);
    }

    public void CloseGoodsInfo()
    {

        canvasUi.enabled = false;
        SoundMgr.PlaySfx(SoundName.BtnPress);

        --iloading;
    }




    void setGoodsId()
    {
        // The order of ids here sets which row each one fills.
        goodsId = new int[] {1,11,12,13,14,17,18,15,16,19,
                            1000301,1000303,1000302,1000304,1000305,
                            1000700,1000702,1000701,
                             20,21,22,23,99};
    }
}
