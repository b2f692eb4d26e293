/*
 * Holds the runtime game data for boxes, costumes, palette colors, stages, player level and
 * character stats. Table loaders fill keyed dictionaries first. Play-data loaders then mark
 * ownership, counts and levels on top of those rows and push the resulting bonuses into BuffMgr.
 * Currency and box changes update Goods or Box, refresh the matching UI manager and save through
 * PlayData.server at once. Stages are encoded as area*100+stage, and the clear, fail and jump
 * methods move PlayData.curStage within that scheme before saving PlayData.
 */
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using UnityEngine;

public static partial class DataHandler
{//이 class는 로딩된 테이블 데이터를 받아 처리하는 동작을 함.

    #region Box
    /// <summary>
    /// Each balance method here changes one Goods field, pushes the new value to GameUIMgr, then
    /// saves Goods, so every single call costs a save.
    /// </summary>
    public static void AddAwakenStone(int addvalue)
	{
		Goods.gearAwakenStone += addvalue;
		GameUIMgr.SSetAwakenStone(Goods.gearAwakenStone);

		Goods.Save(PlayData.server);
	}
	/// <summary>
	/// Nothing checks the balance here, so a subvalue larger than the current stock leaves it
	/// negative; the caller has to test it first.
	/// </summary>
	public static void SubAwakenStone(int subvalue)
	{
		Goods.gearAwakenStone -= subvalue;
		GameUIMgr.SSetAwakenStone(Goods.gearAwakenStone);

		Goods.Save(PlayData.server);
	}

	public static void SetAwakenSkillStone(int curvalue)
	{
		Goods.skillAwakenStone = curvalue;
		GameUIMgr.SSetAwakenSkillStone(Goods.skillAwakenStone);

		Goods.Save(PlayData.server);
	}
	public static void AddAwakenSkillStone(int addvalue)
	{
		Goods.skillAwakenStone += addvalue;
		GameUIMgr.SSetAwakenSkillStone(Goods.skillAwakenStone);

		Goods.Save(PlayData.server);
	}
	public static void SubAwakenSkillStone(int subvalue)
	{
		Goods.skillAwakenStone -= subvalue;
		GameUIMgr.SSetAwakenSkillStone(Goods.skillAwakenStone);

		Goods.Save(PlayData.server);
	}

	public static void SetChangeStone(int curvalue)
	{
		Goods.changeStone = curvalue;
		GameUIMgr.SSetChangeStone(Goods.changeStone);

		Goods.Save(PlayData.server);
	}
	public static void AddChangeStone(int addvalue)
	{
		Goods.changeStone += addvalue;
		GameUIMgr.SSetChangeStone(Goods.changeStone);

		Goods.Save(PlayData.server);
	}
	public static void SubChangeStone(int subvalue)
	{
		Goods.changeStone -= subvalue;
		GameUIMgr.SSetChangeStone(Goods.changeStone);

		Goods.Save(PlayData.server);
	}	
	
	public static void SetPudding(int curvalue)
	{
		Goods.pudding = curvalue;
		GameUIMgr.SSetPudding(Goods.pudding);

		Goods.Save(PlayData.server);
	}
	public static void AddPudding(int addvalue)
	{
		Goods.pudding += addvalue;
		GameUIMgr.SSetPudding(Goods.pudding);

		Goods.Save(PlayData.server);
	}
	public static void SubPudding(int subvalue)
	{
		Goods.pudding -= subvalue;
		GameUIMgr.SSetPudding(Goods.pudding);

		Goods.Save(PlayData.server);
	}

	//	Box
	public static void LoadBox(TorbeLor.dBox[] datas)
    {
        // On duplicate ids the first row is kept. The costume, monster and stat loaders below
        // overwrite instead.
        for (int i = 0; i < datas.Length; i++)
        {
            int key = datas[i].id;
            if (dicBox.ContainsKey(key) == false)
            {
                dicBox.Add(key, datas[i]);
            }
        }
    }
    /// <summary>
    /// Builds Box from either the server array or the local save, then makes sure every box id from
    /// the table has a count entry.
    /// </summary>
    public static void LoadPlayBox(TorbeLor.nIdCnt[] boxdatas)
    {
        // Null server data while a Box is already in memory means there is nothing new to apply,
        // so the current state stays.
        if (boxdatas == null && Box != null)
            return;

        if (boxdatas != null)
        {
            // The local save is read first; bLoadLocalData decides whether it or a Box built from
            // the server array becomes the live state.
            var playtmp = TorbeLor.cBoxData.Load(PlayData.server);
			if (bLoadLocalData)
                Box = playtmp;
            else
                Box = new TorbeLor.cBoxData(boxdatas);
        }
        else
        {
            // No server data and no Box yet, so the local save is the only source.
            Box = TorbeLor.cBoxData.Load(PlayData.server);
        }

        //서버가 늘렸다면 (play데이터가 작거나 같으면, 테이블 보다 플레이에 없는 값)
        if (Box.dicBoxCount.Count < dicBox.Count)
        {
            // Table ids missing from the play counts get a count of 0, the dictionary is re-sorted
            // by key and saved. For example, 10 table boxes against 9 saved counts adds the
            // missing id with 0. Only the two sizes are compared to decide whether to pad.
            foreach (var item in dicBox)
            {
                if (Box.dicBoxCount.ContainsKey(item.Key) == false)
                {
                    Box.dicBoxCount.Add(item.Key, 0);
                }
                Box.dicBoxCount = Box.dicBoxCount.OrderBy(x => x.Key).ToDictionary(x => x.Key, x => x.Value);
                Box.Save(PlayData.server);
            }
        }
    }
    public static TorbeLor.dBox GetBox(int key)
    {
        if (dicBox.ContainsKey(key))
            return dicBox[key];
        else
            return null;
    }
    public static TorbeLor.nIdCnt[] GetBoxPlayDatas()
    {
        if (Box == null)
            return null;

        return Box.GetPlayData();
    }
    /// <summary>
    /// Returns the live dictionary; changes made through it skip the UI refresh and save done by
    /// AddBox/SubBox.
    /// </summary>
    public static Dictionary<int, int> GetBoxCounts()
    {
        return Box.dicBoxCount;
    }
    public static int GetBoxCount(int key)
    {
        if (Box.dicBoxCount.ContainsKey(key))
            return Box.dicBoxCount[key];
        else
            return 0;
    }
    public static void AddBox(int key, int addvalue)
    {
        // The key must already be in dicBoxCount, which LoadPlayBox pads from the table; the
        // compound indexer throws KeyNotFoundException otherwise.
        Box.dicBoxCount[key] += addvalue;

        IsNeedDataSave = true;

        if (boxNew.Contains(key) == false)
            boxNew.Add(key);

        // A result equal to addvalue means the count was 0 before. For example, 0+3=3 triggers the
        // bag refresh so the item appears, while 2+3=5 does not.
        if (Box.dicBoxCount[key] == addvalue)
            BagMgr.SSetUpdateConsume();

        Box.Save(PlayData.server);
    }
    public static void SubBox(int key, int subvalue)
    {
        if (Box.dicBoxCount.ContainsKey(key))
        {
			Box.dicBoxCount[key] -= subvalue;
            // Counts can go below zero. Any result of 0 or less clears the new mark and refreshes
            // the bag list, and the save below runs even when the key was absent.
            if (Box.dicBoxCount[key] <= 0)
            {
                boxNew.Remove(key);
                BagMgr.SSetUpdateConsume();
            }
		}

		Box.Save(PlayData.server);
    }
    public static bool IsBoxNewHave()
    {
        return boxNew.Count > 0;
    }
    public static bool IsBoxNew(int key)
    {
        return boxNew.Contains(key);
    }
    /// <summary>
    /// Returns true only if the key was marked as new before this call.
    /// </summary>
    public static bool RemoveBoxNew(int key)
    {
        return boxNew.Remove(key);
    }
	#endregion

	#region Costume

    #region 테이블
    /// <summary>
    /// A row whose id is already present replaces the old row, so the last duplicate wins. Its have
    /// flag is replaced along with it.
    /// </summary>
    public static void LoadCostumes(TorbeLor.dCostume[] cldatas, TorbeLor.dCostume[] wpdatas)
    {
        //Cloth 
        for (int i = 0; i < cldatas.Length; i++)
        {
            int key = cldatas[i].id;
            if (dicCosCloth.ContainsKey(key))
                dicCosCloth[key] = cldatas[i];
            else
                dicCosCloth.Add(key, cldatas[i]);
        }

        //Weapon
        for (int i = 0; i < wpdatas.Length; i++)
        {
            int key = wpdatas[i].id;
            if (dicCosWeapon.ContainsKey(key))
                dicCosWeapon[key] = wpdatas[i];
            else
                dicCosWeapon.Add(key, wpdatas[i]);
        }
    }
    /// <summary>
    /// Must run after LoadCostumes. Every member id not found in the costume tables is rewritten to
    /// -1 inside the set row itself, and the set checks skip negative slots.
    /// </summary>
    public static void LoadCostumeSets(TorbeLor.dCostumeSet[] cldatas, TorbeLor.dCostumeSet[] wpdatas)
    {
        //Cloth Set
        for (int i = 0; i < cldatas.Length; i++)
        {
            int key = cldatas[i].id;
            var setarr = cldatas[i].set;
            for (int j = 0; j < setarr.Length; j++)
            {
                // For example, set {3, 7, -1} with no costume 7 in the table becomes {3, -1, -1};
                // negative entries are left as they are.
                if (setarr[j] >= 0 && dicCosCloth.ContainsKey(setarr[j]) == false)
                    setarr[j] = -1;
            }

            if (dicCosClothSet.ContainsKey(key))
                dicCosClothSet[key] = cldatas[i];
            else
                dicCosClothSet.Add(key, cldatas[i]);
        }

        //Weapon
        for (int i = 0; i < wpdatas.Length; i++)
        {
            int key = wpdatas[i].id;
            var setarr = wpdatas[i].set;
            for (int j = 0; j < setarr.Length; j++)
            {
                if (setarr[j] >= 0 && dicCosWeapon.ContainsKey(setarr[j]) == false)
                    setarr[j] = -1;
            }

            if (dicCosWeaponSet.ContainsKey(key))
                dicCosWeaponSet[key] = wpdatas[i];
            else
                dicCosWeaponSet.Add(key, wpdatas[i]);
        }
    }
    #endregion

    #region Play
    /// <summary>
    /// Needs both table loaders to have run. Each saved id known to the table is marked owned and
    /// both of its ability effects go to BuffMgr; unknown ids are skipped. Set bonuses are checked
    /// only after both loops, so each set is judged on the complete ownership state.
    /// </summary>
    public static void LoadCostumePlay(int[] clplaydatas, int[] wpplaydatas)
    {
        //Cloth
        for (int i = 0; i < clplaydatas.Length; i++)
        {
            int key = clplaydatas[i];
            if (dicCosCloth.ContainsKey(key) == false)
                continue;

            dicCosCloth[key].have = true;
            BuffMgr.Instance.AddCostumeEfc(dicCosCloth[key].abilityType1, dicCosCloth[key].abilityValue1, false);
            BuffMgr.Instance.AddCostumeEfc(dicCosCloth[key].abilityType2, dicCosCloth[key].abilityValue2, false);
        }
        //Weapon
        for (int i = 0; i < wpplaydatas.Length; i++)
        {
            int key = wpplaydatas[i];
            if (dicCosWeapon.ContainsKey(key) == false)
                continue;

            dicCosWeapon[key].have = true;
            BuffMgr.Instance.AddCostumeEfc(dicCosWeapon[key].abilityType1, dicCosWeapon[key].abilityValue1, false);
            BuffMgr.Instance.AddCostumeEfc(dicCosWeapon[key].abilityType2, dicCosWeapon[key].abilityValue2, false);
        }

        foreach (var item in dicCosClothSet)
        {
            int setid = item.Key;
            if (IsHaveClothSet(setid))
            {
                BuffMgr.Instance.AddCostumeEfc(dicCosClothSet[setid].abilityType, dicCosClothSet[setid].abilityValue, false);
            }
        }
        foreach (var item in dicCosWeaponSet)
        {
            int setid = item.Key;
            if (IsHaveWeaponSet(setid))
            {
                BuffMgr.Instance.AddCostumeEfc(dicCosWeaponSet[setid].abilityType, dicCosWeaponSet[setid].abilityValue, false);
            }
        }

	}
	#endregion
	/// <summary>
	/// Both set getters return the live dictionaries, not copies.
	/// </summary>
	public static Dictionary<int, TorbeLor.dCostumeSet> GetCosClothSets()
    {
        return dicCosClothSet;
    }
    public static Dictionary<int, TorbeLor.dCostumeSet> GetCosWeaponSets()
    {
        return dicCosWeaponSet;
    }
    /// <summary>
    /// Unknown keys fall back to set 1, which must exist or the indexer throws.
    /// </summary>
    public static TorbeLor.dCostumeSet GetCosClothSet(int setkey)
    {
        if (dicCosClothSet.ContainsKey(setkey))
            return dicCosClothSet[setkey];
        else
            return dicCosClothSet[1];
    }
    public static TorbeLor.dCostumeSet GetCosWeaponSet(int setkey)
    {
        if (dicCosWeaponSet.ContainsKey(setkey))
            return dicCosWeaponSet[setkey];
        else
            return dicCosWeaponSet[1];
    }
    /// <summary>
    /// Scans the sets in dictionary enumeration order and returns the first one that lists the
    /// costume id, else set 1. Because the fallback is a real set, callers that need true
    /// membership must check the returned set again, as AddCosCloth does.
    /// </summary>
    public static TorbeLor.dCostumeSet GetCosClothSetByItem(int key)
    {
        foreach (KeyValuePair<int, TorbeLor.dCostumeSet> item in dicCosClothSet)
        {
            var setarr = item.Value.set;
            for (int j = 0; j < setarr.Length; j++)
            {
                if (setarr[j] == key)
                    return item.Value;
            }
        }
        return dicCosClothSet[1];
    }
    public static TorbeLor.dCostumeSet GetCosWeaponSetByItem(int key)
    {
        foreach (KeyValuePair<int, TorbeLor.dCostumeSet> item in dicCosWeaponSet)
        {
            var setarr = item.Value.set;
            for (int j = 0; j < setarr.Length; j++)
            {
                if (setarr[j] == key)
                    return item.Value;
            }
        }
        return dicCosWeaponSet[1];
    }

    /// <summary>
    /// ichildindex must lie within the set's array, and a value of -1 marks a slot whose costume is
    /// absent from the table.
    /// </summary>
    public static int GetCosClothId(int key, int ichildindex)
    {
        if (dicCosClothSet.ContainsKey(key))
            return dicCosClothSet[key].set[ichildindex];
        else
            return dicCosClothSet[1].set[ichildindex];
    }
    public static int GetCosWeaponId(int key, int ichildindex)
    {
        if (dicCosWeaponSet.ContainsKey(key))
            return dicCosWeaponSet[key].set[ichildindex];
        else
            return dicCosWeaponSet[1].set[ichildindex];
    }
    public static TorbeLor.dCostume GetCosCloth(int key)
    {
        if (dicCosCloth.ContainsKey(key))
            return dicCosCloth[key];
        else
            return dicCosCloth[1];
    }	
	public static TorbeLor.dCostume GetCosWeapon(int key)
    {
        if (dicCosWeapon.ContainsKey(key))
            return dicCosWeapon[key];
        else
            return dicCosWeapon[1];
    }
    /// <summary>
    /// Builds a resource name from a prefix and the id, so cloth 7 gives "c7"; unknown ids give
    /// "c1".
    /// </summary>
    public static string GetCosClothPath(int key)
    {
        if (dicCosCloth.ContainsKey(key))
            return FormatString.CombineAllString("c", key.ToString());
        else
            return "c1";
    }
    /// <summary>
    /// Unknown weapon ids fall back to "w2", not "w1".
    /// </summary>
    public static string GetCosWeaponPath(int key)
    {
        if (dicCosWeapon.ContainsKey(key))
            return FormatString.CombineAllString("w", key.ToString());
        else
            return "w2";
    }
    public static bool IsCosClothHave(int key)
    {
        if (dicCosCloth.ContainsKey(key))
            return dicCosCloth[key].have;
        else
            return false;
    }
    public static bool IsCosWeaponHave(int key)
    {
        if (dicCosWeapon.ContainsKey(key))
            return dicCosWeapon[key].have;
        else
            return false;
    }
    /// <summary>
    /// Slots of -1 are ignored, so a set whose slots are all -1 counts as owned. The direct member
    /// lookups rely on LoadCostumeSets having turned unknown ids into -1.
    /// </summary>
    public static bool IsHaveClothSet(int setkey)
    {
        if (dicCosClothSet.ContainsKey(setkey) == false)
            return false;
        var setitemarr = dicCosClothSet[setkey].set;
        for (int i = 0; i < setitemarr.Length; i++)
        {
            if (setitemarr[i] < 0)
                continue;

            if (dicCosCloth[setitemarr[i]].have == false)
                return false;
        }
        return true;
    }
    public static bool IsHaveWeaponSet(int setkey)
    {
        if (dicCosWeaponSet.ContainsKey(setkey) == false)
            return false;
        var setitemarr = dicCosWeaponSet[setkey].set;
        for (int i = 0; i < setitemarr.Length; i++)
        {
            if (setitemarr[i] < 0)
                continue;

            if (dicCosWeapon[setitemarr[i]].have == false)
                return false;
        }
        return true;
    }
    /// <summary>
    /// Returns false for unknown or already owned costumes, so this path adds each costume's
    /// effects to BuffMgr at most once. The id is also marked in cosClothNew.
    /// </summary>
    public static bool AddCosCloth(int key)
    {
        if (dicCosCloth.ContainsKey(key) == false)
            return false;
        if (dicCosCloth[key].have)
            return false;

        var get = dicCosCloth[key];
        get.have = true;
        cosClothNew.Add(key);

        BuffMgr.Instance.AddCostumeEfc(get.abilityType1, get.abilityValue1, false);
        BuffMgr.Instance.AddCostumeEfc(get.abilityType2, get.abilityValue2, false);

        //set
        TorbeLor.dCostumeSet getset = GetCosClothSetByItem(key);
        // Contains filters out the set-1 fallback. This piece was unowned until now, so the set
        // can only have become complete in this call, and the set bonus is granted once, at
        // completion.
        if (getset.set.Contains(key) && IsHaveClothSet(getset.id))
        {
            BuffMgr.Instance.AddCostumeEfc(getset.abilityType, getset.abilityValue, false);
        }
        return true;
    }
    /// <summary>
    /// Same flow as AddCosCloth, using the weapon tables, cosWeaponNew and the weapon set bonus.
    /// </summary>
    public static bool AddCosWeapon(int key)
    {
        if (dicCosWeapon.ContainsKey(key) == false)
            return false;
        if (dicCosWeapon[key].have == true)
            return false;

        var get = dicCosWeapon[key];
        get.have = true;
        cosWeaponNew.Add(key);

        BuffMgr.Instance.AddCostumeEfc(get.abilityType1, get.abilityValue1, false);
        BuffMgr.Instance.AddCostumeEfc(get.abilityType2, get.abilityValue2, false);

        //set
        TorbeLor.dCostumeSet getset = GetCosWeaponSetByItem(key);
        if (getset.set.Contains(key) && IsHaveWeaponSet(getset.id))
        {
	        BuffMgr.Instance.AddCostumeEfc(getset.abilityType, getset.abilityValue, false);
        }
        return true;
    }
	#endregion

	#region Color

    #region 테이블
    /// <summary>
    /// New ids also get a zero count in each of the three ownership dictionaries: index 0, 1 and 2,
    /// in the hair, top and eye order used by LoadColorPlay. Re-loaded ids only replace the color
    /// row and keep their counts.
    /// </summary>
    public static void LoadColors(TorbeLor.dColor[] datas)
    {
        for (int i = 0; i < datas.Length; i++)
        {
            int key = datas[i].id;
            if (dicColor.ContainsKey(key))
            {
                dicColor[key] = datas[i];
            }
            else
            {
                dicColor.Add(key, datas[i]);
                dicColorHave[0].Add(key, 0);
                dicColorHave[1].Add(key, 0);
                dicColorHave[2].Add(key, 0);
            }
        }
    }
    /// <summary>
    /// Counts are assigned, not added. Saved ids that are missing from the color table are dropped,
    /// so LoadColors must run first.
    /// </summary>
    public static void LoadColorPlay(TorbeLor.nIdCnt[] hairplaydatas, TorbeLor.nIdCnt[] topplaydatas, TorbeLor.nIdCnt[] eyeplaydatas)
    {
        for (int i = 0; i < hairplaydatas.Length; i++)
        {
            int key = hairplaydatas[i].sid;
            if (dicColorHave[0].ContainsKey(key))
                dicColorHave[0][key] = hairplaydatas[i].cnt;
        }
        for (int i = 0; i < topplaydatas.Length; i++)
        {
            int key = topplaydatas[i].sid;
            if (dicColorHave[1].ContainsKey(key))
                dicColorHave[1][key] = topplaydatas[i].cnt;
        }
        for (int i = 0; i < eyeplaydatas.Length; i++)
        {
            int key = eyeplaydatas[i].sid;
            if (dicColorHave[2].ContainsKey(key))
                dicColorHave[2][key] = eyeplaydatas[i].cnt;
        }
    }
    #endregion

    public static Dictionary<int, int>[] GetColorCounts()
    {
        return dicColorHave;
    }
    public static Dictionary<int, TorbeLor.dColor> GetColors()
    {
        return dicColor;
    }
    /// <summary>
    /// Unknown keys fall back to color 1, which must exist.
    /// </summary>
    public static TorbeLor.dColor GetColorData(int key)
    {
        if (dicColor.ContainsKey(key))
            return dicColor[key];
        else
            return dicColor[1];
    }
    /// <summary>
    /// Returns the row's realColor, with the same fallback to color 1.
    /// </summary>
    public static Color GetColor(int key)
    {
        if (dicColor.ContainsKey(key))
            return dicColor[key].realColor;				
        else
            return dicColor[1].realColor;
    }
    public static int GetColorCount(int iclrtype, int key)
    {
        if (dicColorHave[iclrtype].ContainsKey(key))
            return dicColorHave[iclrtype][key];
        else
            return 0;
    }
    /// <summary>
    /// Only the first paletteOpens[iclrtype] slots are open, so a color stored in a slot past that
    /// count is not reported.
    /// </summary>
    public static bool IsColorInSlot(int iclrtype, int key)
    {
        int size = PlayCostume.paletteOpens[iclrtype];
        for (int i = 0; i < size; i++)
        {
            if (PlayCostume.paletteSlots[iclrtype][i] == key)
                return true;
        }
        return false;
    }
    /// <summary>
    /// Opens one more palette slot, up to Const.colorSlotMax, and returns the index of the last
    /// open slot. For example, 3 open becomes 4 and returns 3. At the maximum nothing opens and
    /// max-1 is returned; an out-of-range type returns -1.
    /// </summary>
    public static int OpenSlotColor(int iclrtype)
    {
        if (iclrtype < 0 || iclrtype >= PlayCostume.paletteOpens.Length)
            return -1;

        if (PlayCostume.paletteOpens[iclrtype] < Const.colorSlotMax)
            PlayCostume.paletteOpens[iclrtype]++;

        return PlayCostume.paletteOpens[iclrtype] - 1;
    }
    /// <summary>
    /// Spends one owned color and writes it to the slot; the color that was in that slot is not
    /// added back to the counts here. An unknown key or a count of 0 refuses the change.
    /// </summary>
    public static bool ChangeSlotColor(int iclrtype, int index, int key)
    {
        if (dicColorHave[iclrtype].ContainsKey(key) == false)
            return false;
        if (dicColorHave[iclrtype][key] <= 0)
            return false;

        SubColor(iclrtype, key, 1);
        PlayCostume.paletteSlots[iclrtype][index] = key;
        return true;
    }
    /// <summary>
    /// A result equal to icount means the color was at 0 before, so it gets a new mark and a
    /// customize UI refresh: 0+2=2 marks it, 1+2=3 does not. Unknown keys are ignored.
    /// </summary>
    public static void AddColor(int iclrtype, int key, int icount)
    {
        if (dicColorHave[iclrtype].ContainsKey(key) == false)
            return;

        dicColorHave[iclrtype][key] += icount;
        if (dicColorHave[iclrtype][key] == icount)
        {
            colorNew[iclrtype].Add(key);
            CustomizeMgr.SSetUpdateColor(iclrtype);
        }
    }
    /// <summary>
    /// A count reaching 0 or less refreshes the customize UI; nothing clamps the value at zero.
    /// </summary>
    public static void SubColor(int iclrtype, int key, int icount)
    {
        if (dicColorHave[iclrtype].ContainsKey(key) == false)
            return;

        dicColorHave[iclrtype][key] -= icount;
        if (dicColorHave[iclrtype][key] <= 0)
            CustomizeMgr.SSetUpdateColor(iclrtype);

    }
	#endregion
	/// <summary>
	/// Stores the chosen outfit, weapon and three color ids exactly as given, with no ownership
	/// check and no save.
	/// </summary>
	public static void ChangeCustomize(int icloth, int iweapon, int iclrhair, int iclrtop, int iclreye)
	{
		PlayCostume.outfitId = icloth;
		PlayCostume.weaponId = iweapon;
		PlayCostume.hairColor = iclrhair;
		PlayCostume.topColor = iclrtop;
		PlayCostume.eyeColor = iclreye;
	}

	#region Stage,Monster
    /// <summary>
    /// Keeps the array itself. GetArea reads it by position, and the stage methods use Areas.Length
    /// as the number of areas.
    /// </summary>
    public static void LoadAreas(TorbeLor.dArea[] datas)
    {
        Areas = datas;
    }
    /// <summary>
    /// Duplicate ids overwrite, so the last row wins; the background and bgm loaders below work the
    /// same way.
    /// </summary>
    public static void LoadMonsters(TorbeLor.dMonster[] datas)
    {
        for (int i = 0; i < datas.Length; i++)
        {
            int key = datas[i].id;
            if (dicMonster.ContainsKey(key))
                dicMonster[key] = datas[i];
            else
                dicMonster.Add(key, datas[i]);
        }
    }
    public static void LoadBgs(TorbeLor.dBg[] datas)
    {
        for (int i = 0; i < datas.Length; i++)
        {
            int key = datas[i].id;
            if (dicBg.ContainsKey(key))
                dicBg[key] = datas[i];
            else
                dicBg.Add(key, datas[i]);
        }
    }
    public static void LoadBgms(TorbeLor.dBgm[] datas)
    {
        for (int i = 0; i < datas.Length; i++)
        {
            int key = datas[i].id;
            if (dicBgm.ContainsKey(key))
                dicBgm[key] = datas[i];
            else
                dicBgm.Add(key, datas[i]);
        }
    }
    /// <summary>
    /// Each area occupies 50 consecutive entries. For stage 203, iarea = 1 and the index is
    /// 1*50+3-1 = 52; 101 gives index 0. Anything up to 100 returns the first entry, and an index
    /// past the end returns the last entry.
    /// </summary>
    public static TorbeLor.dArea GetArea(int iareastage)
    {
        if (iareastage <= 100)
            return Areas[0];

        int iarea = iareastage / 100 - 1;
        int iindex = iarea * 50 + iareastage % 100 - 1;
        if (iindex >= Areas.Length)
            return Areas[Areas.Length - 1];

        return Areas[iindex];
    }
    /// <summary>
    /// Unknown ids return the literal string "null", not a null reference.
    /// </summary>
    public static string GetMonsterPath(int idx)
    {
        if (dicMonster.ContainsKey(idx))
            return dicMonster[idx].path;
        else
            return "null";
    }
    public static int GetMonsterSpeed(int idx)
    {
        if (dicMonster.ContainsKey(idx))
            return dicMonster[idx].speed;
        else
            return 0;
    }
    public static int GetMonsterGroup(int idx)
    {
        if (dicMonster.ContainsKey(idx))
            return dicMonster[idx].group;
        else
            return 0;
    }
    public static TorbeLor.dBg GetBg(int idx)
    {
        if (dicBg.ContainsKey(idx))
            return dicBg[idx];
        else
            return dicBg[1];
    }
    public static bool IsAvailBgm(int idx)
    {
        if (dicBgm.ContainsKey(idx))
            return true;
        else
            return false;
    }
    /// <summary>
    /// Unknown ids fall back to the "intro" track name.
    /// </summary>
    public static string GetBgmPath(int idx)
    {
        if (dicBgm.ContainsKey(idx))
        {
            return dicBgm[idx].path;
        }

        return "intro";
    }
    /// <summary>
    /// Records a first clear, optionally advances the stage, saves, and returns true only when the
    /// move crossed into a new area.
    /// </summary>
    public static bool ClearStage(bool bgonext)
    {//다음 Stage로 변경 후 true
        bool bfirst = false;
        bool bnext = false;
        if (PlayData.curStage > PlayData.clearStage)
        {
            PlayData.clearStage = PlayData.curStage;//curstage가 이전에 clear한 stage보다 크면
            bfirst = true;

            // Pass progress is only reported when a higher stage is cleared for the first time;
            // replays do not report it.
            SetPassProgress(TorbeLor.eCondition.StageClear, PlayData.clearStage);
        }

        if (bgonext)
        {
            int inext = PlayData.curStage / 100;//Area
            int istage = PlayData.curStage % 100;//Stage

            // For example, 312 with 12 below stageMax becomes 313. The last stage of an area jumps
            // to stage 1 of the next area, e.g. area 3 goes to 401. On the last stage of the last
            // area nothing moves and false is returned.
            if (istage < Const.stageMax)
            {
                PlayData.curStage++;
            }
            else if (inext < Areas.Length)
            {
                bnext = true;
                inext++;
                PlayData.curStage = inext * 100 + 1;
            }
        }

        // bfirst tells BattleMgr whether this was a first clear. PlayData is saved whether or not
        // the stage moved.
        BattleMgr.SStageMoveSave(bfirst);
        PlayData.Save();

        return bnext;
    }
    /// <summary>
    /// Steps back one stage: 312 becomes 311, and 301 becomes 200+stageMax. Stage 101 has nowhere
    /// lower to go and stays.
    /// </summary>
    public static void FailStage()
    {//패배시 이전 Stage로 변경
        int inext = PlayData.curStage / 100;
        int istage = PlayData.curStage % 100;

        if (istage > 1)
        {
            PlayData.curStage--;
        }
        else if (inext > 1)
        {
            inext--;
            PlayData.curStage = inext * 100 + Const.stageMax;
        }

        PlayData.Save();
    }
    /// <summary>
    /// Area and stage are clamped from above only, then the target is capped by progress. For
    /// example, with clearStage 205, GoToStage(3, 1) asks for 301 but lands on 206.
    /// </summary>
    public static void GoToStage(int iarea, int istage)
    {
        if (iarea > Areas.Length)
            iarea = Areas.Length;
        if (istage > Const.stageMax)
            istage = Const.stageMax;

        int iset = iarea * 100 + istage;
        // In test mode the cap equals the request itself, so any stage within the clamps is
        // allowed.
        int icur = SettingMgr.SGetTest() ? iset : GetMaxStage();
        if (iset <= icur)
            PlayData.curStage = iset;
        else
            PlayData.curStage = icur;

        PlayData.Save();
    }
    public static bool IsAvailStage(int iareastage)
    {
        return iareastage <= GetMaxStage();
    }
    public static bool IsClearStage(int iareastage)
    {
        return iareastage <= PlayData.clearStage;
    }
    /// <summary>
    /// Returns the next playable stage after clearStage: 205 gives 206, and the last stage of area
    /// a gives (a+1)*100+1 while more areas exist; otherwise clearStage itself. A clearStage of 0
    /// yields 1.
    /// </summary>
    public static int GetMaxStage()
    {
        int iarea = PlayData.clearStage / 100;
        int istage = PlayData.clearStage % 100;

        if (istage < Const.stageMax)
            return PlayData.clearStage + 1;
        else if (iarea < Areas.Length)
            return (iarea + 1) * 100 + 1;
        else
            return PlayData.clearStage;
    }
    #endregion

	#region Level
    public static void LoadPlayerLevels(TorbeLor.dPlayerLv[] datas)
    {
        PlayerLevels = datas;
    }

    /// <summary>
    /// Computes buyingCnt times the geometric sum of buyingCntInc^k for k from curlevel to
    /// curlevel+addlevel-1. With r = 2, curlevel 1 and addlevel 1: (2^1-2^0)*2/(2-1) = 2, so
    /// buyingCnt 50 gives 100. r must differ from 1 because the sum divides by r-1.
    /// </summary>
    static public BigInteger CalcCharLvUpPriceAccum1(int curlevel, int addlevel, double buyingCntInc, BigInteger buyingCnt)
    {
        if (addlevel < 1)
            return buyingCnt;

        double resultval = curlevel + addlevel - 1;//    target level
        resultval = System.Math.Pow(buyingCntInc, resultval) - 1;
        double tempval = curlevel - 1;          //    current level
        tempval = System.Math.Pow(buyingCntInc, tempval) - 1;
        resultval -= tempval;
        resultval *= buyingCntInc;
        resultval /= (buyingCntInc - 1);
        // The multiplier is cut to two decimals by scaling by 100 before the BigInteger cast and
        // dividing by 100 after the multiplication.
        return (buyingCnt * (BigInteger)(resultval * 100) / (BigInteger)(100));
    }
    /// <summary>
    /// Fraction of the current level's exp requirement already earned, from 0 to 1; it is 1 once
    /// the level cap is full.
    /// </summary>
    public static float GetPlayerExpRate()
    {
        if (PlayData == null)
            return 0;

        int maxlevel = Const.playerMaxLv;
        int curlevel = PlayData.playerLv;
        // The level is taken modulo 1000 for the curve, and the per-level base comes from
        // PlayerLevelInterval.
        var needexp = CalcCharLvUpPriceAccum1(PlayData.playerLv % 1000, 1, (Const.playerLvExpInc) / 1000000.0, PlayerLevelInterval(PlayData.playerLv));

        // && binds tighter than ||, so this is (at max level with full exp) or (above max level).
        if (curlevel == maxlevel && PlayData.playerExp >= needexp ||
            curlevel > maxlevel)
        {
            return 1f;
        }

        // The ratio is scaled by 10^6 to keep six digits through BigInteger division: exp 250 with
        // need 1000 gives 250000, which becomes 0.25f.
        var rate = (PlayData.playerExp * 1000000) / needexp;
        return (float)rate / 1000000.0f;
    }
    /// <summary>
    /// Adds exp, possibly across several levels, and returns true if at least one level was gained.
    /// Level points for all gained levels are granted together, with one PlayData save.
    /// </summary>
    public static bool AddPlayerExp(BigInteger iaddexp)
    {
        if (PlayData == null)
            return false;

        int maxlevel = Const.playerMaxLv;
        int curlevel = PlayData.playerLv;
        var needexp = CalcCharLvUpPriceAccum1(PlayData.playerLv % 1000, 1, (Const.playerLvExpInc) / 1000000.0, PlayerLevelInterval(PlayData.playerLv));

        if (curlevel == maxlevel && PlayData.playerExp >= needexp ||
            curlevel > maxlevel)
        {
            return false;
        }

        int iuplv = 0;
        BigInteger bicur = PlayData.playerExp;
        // Each pass either stores the leftover exp and stops, or finishes the current level. For
        // example, need 100, current 60, add 150: -110 is not positive, so the player levels up
        // with 110 left; if the next level needs 120, then 10 > 0 stores exp 110 and grants one
        // level point. A result of exactly 0 also levels up.
        for (int i = curlevel; i <= maxlevel; i++)
        {
            var neednext = needexp - bicur - iaddexp;
            if (neednext > 0)
            {
                PlayData.playerExp = bicur + iaddexp;
                if (iuplv > 0)
                {
                    AddLvPoint(iuplv);
                    PlayData.Save();
                }
                EnhanceMgr.RefreshPlayerExpInfo();
                return iuplv > 0;
            }
            else if (i == maxlevel)
            {
                // At the cap the surplus is dropped and exp is pinned to the requirement, which
                // makes GetPlayerExpRate report 1.
                PlayData.playerExp = needexp;
                if (iuplv > 0)
                {
                    AddLvPoint(iuplv);
                    PlayData.Save();
                }

                EnhanceMgr.RefreshPlayerExpInfo();
                return iuplv > 0;
            }

            PlayData.playerLv++;
            iuplv++;
            // Only the part needed to finish this level is consumed, and the next level starts
            // from 0 stored exp.
            iaddexp -= needexp - bicur;
            bicur = 0;

			SetPassProgress(TorbeLor.eCondition.PlayerLv, PlayData.playerLv);

            EnhanceMgr.RefreshPlayerExpInfo();
            BattleMgr.LevelUpEffectOn();
            EnhanceMgr.levelUpScrolRefresh();

            // The requirement is recomputed because the next level has its own cost on the curve.
            needexp = CalcCharLvUpPriceAccum1(PlayData.playerLv % 1000, 1, (Const.playerLvExpInc) / 1000000.0, PlayerLevelInterval(PlayData.playerLv));

            CheckSkillsOpen();
        }

        if (iuplv > 0)
        {
            AddLvPoint(iuplv);
            PlayData.Save();
        }

        return iuplv > 0;
    }
	#endregion

    #region CharStat
    public static void LoadCharStats(TorbeLor.dCharStat[] datas)
    {
        for (int i = 0; i < datas.Length; i++)
        {
            int key = datas[i].id;
            if (dicCharStat.ContainsKey(key))
                dicCharStat[key] = datas[i];
            else
                dicCharStat.Add(key, datas[i]);
        }
    }
    /// <summary>
    /// Loads rows exactly like LoadCharStats: the last duplicate wins.
    /// </summary>
    public static void LoadLocalCharStats(TorbeLor.dCharStat[] datas, bool local)
    {
        for (int i = 0; i < datas.Length; i++)
        {
            int key = datas[i].id;
            if (dicCharStat.ContainsKey(key))
                dicCharStat[key] = datas[i];
            else
                dicCharStat.Add(key, datas[i]);
        }
    }
    public static void LoadCharStatsServer(TorbeLor.dCharStat[] datas)
    {
    }

    /// <summary>
    /// Restores saved levels and applies each stat bonus as abilityValue + abilityValueInc * level,
    /// e.g. 10 + 2*5 = 20.
    /// </summary>
    public static void LoadCharStatsPlay(TorbeLor.nIdLv[] playdatas)
    {
        for (int i = 0; i < playdatas.Length; i++)
        {
            int key = playdatas[i].sid;
            if (dicCharStat.ContainsKey(key))
            {
                dicCharStat[key].level = playdatas[i].lv;

                if (dicCharStat.ContainsKey(key))
                {
                    var getStat = GetCharStat(key);
	                // A stat applies when it has no condition (condType 0) or when the stat with
	                // id condType has reached condValue. Levels are set in array order, so a
	                // prerequisite that appears later in playdatas is checked at its level from
	                // before this load.
	                if (getStat.condType == 0 || GetCharStatLevel(getStat.condType) >= getStat.condValue)
		                BuffMgr.Instance.ChangeCharStat(dicCharStat[key].abilityType, dicCharStat[key].abilityValue + dicCharStat[key].abilityValueInc * dicCharStat[key].level, false);
                }

            }
        }
    }

    public static Dictionary<int, TorbeLor.dCharStat> GetCharStats()
    {
        return dicCharStat;
    }
    public static TorbeLor.dCharStat GetCharStat(int key)
    {
        if (dicCharStat.ContainsKey(key))
            return dicCharStat[key];
        else
            return null;
    }
    public static int GetCharStatLevel(int key)
    {
        if (dicCharStat.ContainsKey(key))
            return dicCharStat[key].level;
        else
            return 0;
    }
    /// <summary>
    /// Maps three effect types to unlock ids 1 to 3; None and any other type give 1.
    /// </summary>
    public static int GetCharStatUnlockID(TorbeLor.eEffectType unlockType)
    {
        int unlockID = 1;
        switch (unlockType)
        {
            case TorbeLor.eEffectType.None:
                unlockID = 1;
                break;

            case TorbeLor.eEffectType.AtkBase:
                unlockID = 1;
                break;

            case TorbeLor.eEffectType.HpBase:
                unlockID = 2;
                break;

            case TorbeLor.eEffectType.CrtRate:
                unlockID = 3;
                break;
        }

        return unlockID;
    }
    /// <summary>
    /// ilevel is the absolute new level, and cost and nextStat are precomputed by the caller. The
    /// gold check happens before anything changes, so a refused call leaves gold and level
    /// untouched.
    /// </summary>
    public static bool LvUpCharStatMulti(int key, int ilevel, int cost, int nextStat)
    {
        if (dicCharStat.ContainsKey(key) == false)
            return false;

        var getcost = cost;

        if (getcost > Goods.gold)
            return false;

        SubGold(cost);
        dicCharStat[key].level = ilevel;

        BuffMgr.Instance.ChangeCharStat(dicCharStat[key].abilityType, nextStat, true);
        return true;
    }

    /// <summary>
    /// Same as LvUpCharStatMulti but takes a BigInteger price and does no gold check before
    /// spending.
    /// </summary>
    public static void LvUpCharStatServer(int key, int ilevel, BigInteger biprice, int nextStat)
    {
        if (dicCharStat.ContainsKey(key) == false)
            return;
        SubGold(biprice);
        dicCharStat[key].level = ilevel;
        BuffMgr.Instance.ChangeCharStat(dicCharStat[key].abilityType, nextStat, true);
    }

    #endregion

    #region CharLvPoint
    public static void LoadCharLvPoints(TorbeLor.dCharStat[] datas)
    {
        for (int i = 0; i < datas.Length; i++)
        {
            int key = datas[i].id;
            if (dicCharLvPoint.ContainsKey(key))
                dicCharLvPoint[key] = datas[i];
            else
                dicCharLvPoint.Add(key, datas[i]);
        }
    }
    /// <summary>
    /// Restores saved levels, but a bonus is only applied once the player level reaches the row's
    /// condValue; the formula is the same as for character stats.
    /// </summary>
    public static void LoadCharLvPointsPlay(TorbeLor.nIdLv[] playdatas)
    {
        for (int i = 0; i < playdatas.Length; i++)
        {
            int key = playdatas[i].sid;
            if (dicCharLvPoint.ContainsKey(key))
            {
                dicCharLvPoint[key].level = playdatas[i].lv;

                if (PlayData.playerLv >= dicCharLvPoint[key].condValue)
                {
                    BuffMgr.Instance.ChangeCharLvPoint(dicCharLvPoint[key].abilityType, dicCharLvPoint[key].abilityValue + dicCharLvPoint[key].abilityValueInc * dicCharLvPoint[key].level, false);
                }
            }
        }
    }

    public static Dictionary<int, TorbeLor.dCharStat> GetCharLvPoints()
    {
        return dicCharLvPoint;
    }
    public static TorbeLor.dCharStat GetCharLvPoint(int key)
    {
        if (dicCharLvPoint.ContainsKey(key))
            return dicCharLvPoint[key];
        else
            return null;
    }
    public static int GetCharLvPointLevel(int key)
    {
        if (dicCharLvPoint.ContainsKey(key))
            return dicCharLvPoint[key].level;
        else
            return 0;
    }
    /// <summary>
    /// Spends level points (Goods.point) instead of gold. ilevel is absolute, and nothing changes
    /// if the cost exceeds the points held.
    /// </summary>
    public static bool LvUpCharLvPointMulti(int key, int ilevel, int cost, int nextStat)
    {
        if (dicCharLvPoint.ContainsKey(key) == false)
            return false;

        var getcost = cost;

        if (getcost > Goods.point)
            return false;

        SubLvPoint(getcost);        
        dicCharLvPoint[key].level = ilevel;
        BuffMgr.Instance.ChangeCharLvPoint(dicCharLvPoint[key].abilityType, nextStat, true);

        return true;
    }
    #endregion
}
