/*
 * One row of a weekly PvP reward list. InitCell caches the child parts and must run before SetData
 * or SetFloat, which set up the row from a reward id and drive the icon's shine effect.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PvpRewItem : MonoBehaviour
{
    TextMeshProUGUI txtCond;
    GoodsItem goodsRew;
    Coffee.UIEffects.UIShiny shinyRew;
    GameObject goBadge;
    GameObject goClose;
    GameObject goClear;

    public void InitCell()
    {
        Transform trf = transform;
        txtCond = trf.Find("txtCond").GetComponent<TextMeshProUGUI>();
        goodsRew = trf.Find("GoodsItem").GetComponent<GoodsItem>();
        shinyRew = goodsRew.transform.Find("icon").GetComponent<Coffee.UIEffects.UIShiny>();
        goBadge = trf.Find("badge").gameObject;
        goClose = trf.Find("close").gameObject;
        goClear = trf.Find("clear").gameObject;   
    }

    public void SetFloat(float fvalue) { shinyRew.effectFactor = fvalue; }

    public void SetData(int itemid)
    {
        TorbeLor.dPvpRew pvpRew = DataHandler.GetPvpReward(itemid);
        txtCond.text = FormatString.StringFormat(LocalizationText.GetText("all_trycnt"),pvpRew.condValue);
        
        goodsRew.SetGoods(pvpRew.rewardType, pvpRew.rewardId, pvpRew.rewardCount, true);

        // avlid is the reward id at availWeeklyIndex, or 0 when that index is negative, and rewid
        // is the claimed id. With ids 1 to 5, rewid 3 and avlid 5, rows 4 and 5 show the badge,
        // while rows 1 to 3 show as cleared and closed.
        int avlid = DataHandler.pvpPlay.availWeeklyIndex < 0 ? 0 : DataHandler.GetPvpReward(DataHandler.pvpPlay.availWeeklyIndex).id;
        int rewid = DataHandler.pvpPlay.rewardWeekly;

        goBadge.SetActive(rewid < pvpRew.id && avlid >= pvpRew.id);
        goClear.SetActive(rewid >= pvpRew.id);
        goClose.SetActive(goClear.activeSelf);
    }

    public void BtnGetReward()
    {
        if (goClose.activeSelf == false && goBadge.activeSelf)
        {
            SoundMgr.PlaySfx(SoundName.BtnPress);
            PvpMgr.SGetReward();
        }
    }
}
