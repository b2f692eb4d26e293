/*
 * Shows one row of awakening material gear for one gear type. itemID 0–6 selects the type code,
 * and slot i shows gear index 25 + i. Each slot shows the item and its count, a lock when the
 * count is zero or less, and an exp label taken from DataHandler.Const. Equipment constants are
 * used for itemID below 4 and accessory constants otherwise. A highlight frame sits on the slot
 * that BagMgr reports as selected. Clicking a slot sends it to GuardianMgr and lowers the gear's
 * count locally.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class EScrGuardienAwakenGear : EScrCell
{
    /// <summary>
    /// Highlight frame; SetData moves it onto the selected slot or hides it.
    /// </summary>
    RectTransform rtrfSelect;
    GoodsItem[] goodsItems;
    RectTransform[] rtrfGoodsItems;
    GameObject[] objBadges;
    Image[] imgLocks;
    Transform[] trfExps;
    TextMeshProUGUI[] txtExps;

    /// <summary>
    /// Gear index of the first slot; OnBtnSelect adds the slot index to it.
    /// </summary>
    int startRareity = 25;

    /// <summary>
    /// The badge and exp arrays hold four entries, and the exp children are read by position. The
    /// loop therefore needs at most four GoodsItem children and at least as many children under
    /// "exps".
    /// </summary>
    public override void InitCell()
    {
        Transform tr = transform;
        rtrfSelect      = tr.Find("select").GetComponent<RectTransform>();
        Transform badges = tr.Find("badges");
        objBadges       = new GameObject[4];
        objBadges[0]    = badges.Find("badge0").gameObject;
        objBadges[1]    = badges.Find("badge1").gameObject;
        objBadges[2]    = badges.Find("badge2").gameObject;
        objBadges[3]    = badges.Find("badge3").gameObject;

        txtExps         = new TextMeshProUGUI[4];
        trfExps         = new Transform[4];
        imgLocks        = tr.Find("locks").GetComponentsInChildren<Image>(true);
        goodsItems      = gameObject.GetComponentsInChildren<GoodsItem>(true);

        Transform trfexps = tr.Find("exps");
        rtrfGoodsItems = new RectTransform[goodsItems.Length];
        for (int i = 0; i < rtrfGoodsItems.Length; i++)
        {
            rtrfGoodsItems[i] = goodsItems[i].GetComponent<RectTransform>();
            trfExps[i] = trfexps.GetChild(i);
            txtExps[i] = new TextMeshProUGUI();
            txtExps[i] = trfExps[i].Find("txt").GetComponent<TextMeshProUGUI>();
        }

    }

    public override void Localize()
    {

    }


    public override void RefreshCellView()
    {
        SetData(itemID);
    }



    public override void SetData(int itemid)
    {
        itemID = itemid;


        // Maps itemID to a gear type code: 0 to 201, 1–3 to 211–213, 4–6 to 221–223. Any other id
        // leaves iType as it was.
        for (int i = 0; i < goodsItems.Length; i++)
        {
            switch (itemID)
            {
                case 0:
                    iType = 201;
                    break;
                case 1:
                    iType = 211;
                    break;

                case 2:
                    iType = 212;
                    break;

                case 3:
                    iType = 213;
                    break;

                case 4:
                    iType = 221;
                    break;

                case 5:
                    iType = 222;
                    break;

                case 6:
                    iType = 223;
                    break;

            }

        }
        int selectIdx = -1;
        int lastHaveIdx = -1;

        // Id of the equipped gear of this type, or 0 when nothing is equipped.
        TorbeLor.dGear dgear = DataHandler.GetGearEquip(iType, DataHandler.GetEquipedGear(iType));
        int lastHaveId = DataHandler.GetGearLastHaveId(iType);

        int gid;
        int gindx;
        if (dgear == null)
        {
            gid = 0;
            gindx = 0;
        }
        else
        {
            gid = dgear.id;
            gindx = dgear.rarity * 100 + dgear.grade;
        }

        for (int i = 0; i < goodsItems.Length; i++)
        {
            int curidx = 25 + i;
            if (curidx < 0)
            {
                goodsItems[i].gameObject.SetActive(false);
                goodsItems[i].ReleaseData();
                imgLocks[i].enabled = false;
                objBadges[i].SetActive(false);
                trfExps[i].gameObject.SetActive(false);
            }
            else
            {


                // Gear indices 25 to 28 map to the first to fourth grade exp values. Example: slot
                // 2 is index 27 and shows the third grade value.
                if (itemID < 4)
                {
                    switch (curidx)
                    {
                        case 25:
                            txtExps[i].text = FormatString.CombineAll("exp + ", DataHandler.Const.firstGradeEquipExp.ToString());
                            break;
                        case 26:
                            txtExps[i].text = FormatString.CombineAll("exp + ", DataHandler.Const.secondGradeEquipExp.ToString());
                            break;
                        case 27:
                            txtExps[i].text = FormatString.CombineAll("exp + ", DataHandler.Const.thirdGradeEquipExp.ToString());
                            break;
                        case 28:
                            txtExps[i].text = FormatString.CombineAll("exp + ", DataHandler.Const.fourthGradeEquipExp.ToString());
                            break;
                    }
                }
                else
                {
                    switch(curidx)
                    {
                        case 25:
                            txtExps[i].text = FormatString.CombineAll("exp + ", DataHandler.Const.firstGradeAccExp.ToString());
                            break;
                        case 26:
                            txtExps[i].text = FormatString.CombineAll("exp + ", DataHandler.Const.secondGradeAccExp.ToString());
                            break;
                        case 27:
                            txtExps[i].text = FormatString.CombineAll("exp + ", DataHandler.Const.thirdGradeAccExp.ToString());
                            break;
                        case 28:
                            txtExps[i].text = FormatString.CombineAll("exp + ", DataHandler.Const.fourthGradeAccExp.ToString());
                            break;
                    }
                }
                TorbeLor.dGear g = DataHandler.GetGearEquip(iType, curidx);
                int gidx = g.rarity * 100 + g.grade;

                goodsItems[i].gameObject.SetActive(true);

                goodsItems[i].SetGoods(iType, curidx, g.count, false);

                // A slot stays visible with a lock image while its count is zero or less.
                imgLocks[i].enabled = g.count <= 0;

                // If BagMgr reports more than one slot as selected, the last one wins.
                if (BagMgr.SIsSelectGear(curidx)) selectIdx = i;
                if (curidx == gid) lastHaveIdx = i;
            }
        }

        // Puts the highlight at the selected slot's anchored position, so both need the same
        // parent layout.
        if (selectIdx >= 0)
        {
            rtrfSelect.anchoredPosition = rtrfGoodsItems[selectIdx].anchoredPosition;
            rtrfSelect.gameObject.SetActive(true);
        }
        else
        {
            rtrfSelect.gameObject.SetActive(false);
        }
    }
    #region Button_Event
    /// <summary>
    /// ichildindex is the slot position from the button. Example: slot 1 is gear index 26. The
    /// count is lowered and passed to SetExpGear only while it is above zero.
    /// </summary>
    public void OnBtnSelect(int ichildindex)
    {
        SoundMgr.PlaySfx(SoundName.BtnPress);

        GuardianMgr.plusMinusGear(iType, itemID, ichildindex);
        TorbeLor.dGear currgear = DataHandler.GetGearEquip(iType, startRareity + ichildindex);
        if (currgear.count > 0)
        {
            currgear.count = currgear.count - 1;
            GuardianMgr.SetExpGear(itemID, ichildindex, currgear);
        }
    }
    #endregion
}
