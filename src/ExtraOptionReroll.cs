using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Extra-option auto-reroll shared by BagMgr, PetMgr, GuardianMgr and EnhanceMgr: option list, wanted options, auto mode, locked lines, cost, the roll itself and the request that keeps it on the server.
/// </summary>
public class ExtraOptionReroll
{
	// Change stones paid for one reroll, plus this much for every locked line (a screen may give its own price).
	public const int I_CostBase = 1;

	private List<eEffectType> listTypes = new List<eEffectType>();
	private HashSet<int> setSelected = new HashSet<int>();

	public bool bAuto = false;
	private Coroutine coAuto = null;
	// Reroll requests sent and not answered yet: the auto reroll waits for them.
	private int iPending = 0;
	// Lowest rarity (1..7) that stops an auto reroll when a wanted option rolls.
	public int iStopRarity = 1;

	/// <summary>
	/// Rebuilds the option list from the extra-ability table; wanted options are kept by index.
	/// </summary>
	public void Refresh()
	{
		listTypes.Clear();
		Dictionary<eEffectType, int>[] ids = DataHandler.GetExtraAbilityIds();
		if (ids == null || ids.Length == 0 || ids[0] == null) return;
		foreach (eEffectType type in ids[0].Keys) listTypes.Add(type);
	}

	public int Count()
	{
		if (listTypes.Count == 0) Refresh();
		return listTypes.Count;
	}

	public eEffectType GetEffectType(int index)
	{
		if (index < 0 || index >= Count()) return eEffectType.None;
		return listTypes[index];
	}

	public bool IsSelected(int index)	{ return setSelected.Contains(index); }

	public void Toggle(int index, bool bselect)
	{
		if (bselect) setSelected.Add(index);
		else setSelected.Remove(index);
	}

	public bool HasSelected()	{ return setSelected.Count > 0; }

	public static int GetCost(int ilocked, int iprice = I_CostBase)	{ return iprice * (1 + ilocked); }

	public static bool CanPay(int ilocked, int iprice = I_CostBase)	{ return DataHandler.Goods.changeStone >= GetCost(ilocked, iprice); }

	public static void Pay(int ilocked, int iprice = I_CostBase)	{ DataHandler.SubChangeStone(GetCost(ilocked, iprice)); }

	/// <summary>
	/// The lines a reroll may change: the first iopen of ilength lines whose lock toggle is off (a
	/// line without a toggle is never locked).
	/// </summary>
	public static bool[] GetChangable(int ilength, int iopen, EfcAddItem[] efcItems)
	{
		bool[] changable = new bool[ilength];
		for (int i = 0; i < changable.Length; ++i)
			changable[i] = i < iopen && (i >= efcItems.Length || efcItems[i].IsChangable());
		return changable;
	}

	/// <summary>
	/// Open lines that may not change: each adds to the reroll's cost.
	/// </summary>
	public static int CountLocked(bool[] changable, int iopen)
	{
		int ilocked = 0;
		for (int i = 0; i < changable.Length && i < iopen; ++i) if (!changable[i]) ++ilocked;
		return ilocked;
	}

	/// <summary>
	/// Rolls one extra-ability id: a rarity weighted by the rarity rates, then any option of it.
	/// </summary>
	public static int RollId()
	{
		Dictionary<eEffectType, int>[] ids = DataHandler.GetExtraAbilityIds();
		if (ids == null || ids.Length == 0) return -1;

		int itotal = 0;
		for (int r = 1; r <= ids.Length; ++r) itotal += Mathf.Max(0, DataHandler.GetExtraRarityRate(r));

		int irarity = 1;
		if (itotal > 0)
		{
			int ipick = Random.Range(0, itotal);
			for (int r = 1; r <= ids.Length; ++r)
			{
				ipick -= Mathf.Max(0, DataHandler.GetExtraRarityRate(r));
				if (ipick < 0) { irarity = r; break; }
			}
		}

		var dic = ids[irarity - 1];
		if (dic == null || dic.Count == 0) return -1;
		int iindex = Random.Range(0, dic.Count);
		foreach (int id in dic.Values)
		{
			if (iindex-- == 0) return id;
		}
		return -1;
	}

	/// <summary>
	/// New extras: every changeable line gets a fresh roll, the others are kept.
	/// </summary>
	public static int[] Reroll(int[] extras, bool[] changable)
	{
		int[] outextras = (int[])extras.Clone();
		for (int i = 0; i < outextras.Length; ++i)
		{
			if (changable == null || (i < changable.Length && changable[i])) outextras[i] = RollId();
		}
		return outextras;
	}

	/// <summary>
	/// True when one of the changed lines rolled a wanted option at or above the stop rarity.
	/// </summary>
	public bool IsHit(int[] extras, bool[] changable)
	{
		for (int i = 0; i < extras.Length; ++i)
		{
			if (changable != null && (i >= changable.Length || !changable[i])) continue;
			TorbeLor.dExtraAbility ab = DataHandler.GetExtraAbility(extras[i]);
			if (ab == null || ab.rarity < iStopRarity) continue;
			int iindex = listTypes.IndexOf(ab.abilityType);
			if (iindex >= 0 && setSelected.Contains(iindex)) return true;
		}
		return false;
	}

	/// <summary>
	/// The auto reroll every screen runs: one reroll every 0.2 s until a wanted option rolls on a
	/// changed line, the reroll can't be paid or the item is gone (extras gives null).
	/// </summary>
	private IEnumerator Auto(System.Func<int[]> extras, System.Func<bool[]> changable, System.Func<bool> rerollOnce)
	{
		while (bAuto)
		{
			while (iPending > 0) yield return null;
			if (!bAuto || extras() == null) break;
			bool[] bchangable = changable();
			if (!rerollOnce()) break;
			if (IsHit(extras(), bchangable)) break;
			yield return YieldInstructionCache.WaitForSeconds(0.2f);
		}
		bAuto = false;
	}

	/// <summary>
	/// Starts the auto reroll as a coroutine of the screen that shows it.
	/// </summary>
	public void StartAuto(MonoBehaviour owner, System.Func<int[]> extras, System.Func<bool[]> changable, System.Func<bool> rerollOnce)
	{
		bAuto = true;
		coAuto = owner.StartCoroutine(Auto(extras, changable, rerollOnce));
	}

	public void StopAuto(MonoBehaviour owner)
	{
		bAuto = false;
		if (coAuto != null) owner.StopCoroutine(coAuto);
		coAuto = null;
	}

	/// <summary>
	/// Keeps a reroll the screen has paid and shown: the server checks and takes the change stones
	/// and keeps the lines. A refusal gives the stones back, puts the lines from before back
	/// (actionset) and stops the auto reroll.
	/// </summary>
	public void Send(string url, int sid, int[] before, int[] after, bool[] changable, int icost, System.Action<int[]> actionset)
	{
		++iPending;
		CoverCamera.Hold();
		SvConnectManager.Instance.RequestSvPost(true, 0, ZenlaVia.UrlApi.GetUrl(url), typeof(TorbeLor.nExtraReturn),
			(result, request) =>
			{
				TorbeLor.nExtraReturn ret = result as TorbeLor.nExtraReturn;
				if (ret == null) { ASendFail(before, icost, actionset); return; }
				CoverCamera.Release();
				--iPending;
				DataHandler.SetGoods(ret.playCurrency);
			},
			(error, request) => ASendFail(before, icost, actionset),
			new TorbeLor.nIdExtras(sid, after, changable), true, true, -1);
	}

	private void ASendFail(int[] before, int icost, System.Action<int[]> actionset)
	{
		CoverCamera.Release();
		--iPending;
		bAuto = false;
		DataHandler.AddChangeStone(icost);
		actionset(before);
		GameUIMgr.SOpenToast(LocalizationText.GetText("msg_fail"), 2f, 1);
	}
}
