/*
 * Tracks level passes built from definition records and player save records. Passes of passType 1
 * live in dicPass with one per condition type. A passType 2 pass becomes passEvent if it has
 * started, or passEventNext if it has not. Levels are grouped into pages of passUnit levels, and
 * each page has a bought flag (isPaid) plus the claimed-up-to level for its free and paid tracks.
 * LoadPass must run before LoadPassPlay, which merges saved state and derives availLevel (the
 * number of levels reached), and before LoadShop, which fills shopIds. ResetPass later moves the
 * next event pass into place when the current one ends.
 */
using ES3Types;
using System;
using System.Collections.Generic;

public static partial class DataHandler
{
	public static void LoadPass(TorbeLor.dPass[] datas)
	{
		for (int i = 0; i < datas.Length; i++)
		{
			TorbeLor.eCondition key = datas[i].condType;
			// Page count is the ceiling of levels / passUnit. For example, 25 levels with a unit
			// of 10 gives 24 / 10 + 1 = 3 pages.
			int size = (datas[i].levels.Length - 1) / datas[i].passUnit + 1;
			datas[i].isPaid = new bool[size];
			datas[i].haveLvFrees = new int[size];
			datas[i].haveLvPaids = new int[size];
			// refreshAt starts at endAt, and LoadPassPlay only ever moves it earlier.
			datas[i].refreshAt = datas[i].endAt;
			datas[i].shopIds = new int[size];
			// -1 marks a page with no linked shop item until LoadShop fills it in.
			for (int j = 0; j < size; j++) datas[i].shopIds[j] = -1;

			if (datas[i].passType == 1)
			{
				if (dicPass.ContainsKey(key))
					dicPass[key] = datas[i];
				else
					dicPass.Add(key, datas[i]);
			}
			else if (datas[i].passType == 2)
			{
				// If several type 2 passes are loaded, a later one overwrites an earlier one in
				// the same slot.
				if (datas[i].startAt <= TimeUtils.Now())
					passEvent = datas[i];
				else
					passEventNext = datas[i];
			}
		}
	}

	public static void LoadPassPlay(TorbeLor.sPassPlay[] playdatas)
	{
		for (int i = 0; i < playdatas.Length; i++)
		{
			// The saved record is matched by sid against passEvent, then passEventNext, then each
			// pass in dicPass. Records with no match are skipped.
			TorbeLor.dPass passdata = null;
			if (passEvent != null && playdatas[i].sid == passEvent.id)
			{
				passdata = passEvent;
			}
			else if (passEventNext != null && playdatas[i].sid == passEventNext.id)
			{
				passdata = passEventNext;
			}
			else
			{
				foreach (var item in dicPass)
				{
					if (playdatas[i].sid == item.Value.id)
					{
						passdata = item.Value;
						break;
					}
				}
			}

			if (passdata == null)
				continue;

			if (playdatas[i].refreshAt < passdata.endAt)
				passdata.refreshAt = playdatas[i].refreshAt;

			// StageClear and PlayerLv take progress straight from PlayData. Other conditions read
			// the local cps.es3 file under the pass id (default 0) when bLoadLocalData is set,
			// which are the keys SavePass writes; otherwise they use the server value.
			switch (passdata.condType)
			{
				case TorbeLor.eCondition.StageClear:
					passdata.progress = PlayData.clearStage;
					break;

				case TorbeLor.eCondition.PlayerLv:
					passdata.progress = PlayData.playerLv;
					break;

				default:
					if (bLoadLocalData)
						passdata.progress = ES3.Load<int>(playdatas[i].sid.ToString(), "cps.es3", 0);
					else
						passdata.progress = playdatas[i].progress;
					break;
			}

			int size = passdata.isPaid.Length;
			// Copies only the overlapping prefix, so a save with a different page count does not
			// overrun. Pages it does not cover keep false and 0.
			for (int j = 0; j < size; j++)
			{
				if (playdatas[i].isPaid != null && j < playdatas[i].isPaid.Length)
					passdata.isPaid[j] = playdatas[i].isPaid[j];

				if (playdatas[i].haveLvFrees != null && j < playdatas[i].haveLvFrees.Length)
					passdata.haveLvFrees[j] = playdatas[i].haveLvFrees[j];

				if (playdatas[i].haveLvPaids != null && j < playdatas[i].haveLvPaids.Length)
					passdata.haveLvPaids[j] = playdatas[i].haveLvPaids[j];
			}

			TorbeLor.dPassLevel[] datalevels = passdata.levels;
			int iLevel = 0;
			// availLevel is the number of leading levels whose condValue is at or below progress.
			// With condValues 10, 20 and 30, progress 25 gives 2 and progress 30 or more gives 3.
			// The loop needs at least one level.
			while (passdata.progress >= datalevels[iLevel].condValue)
			{
				iLevel++;
				if (iLevel >= datalevels.Length)
					break;
			}
			passdata.availLevel = iLevel;
		}
	}

	public static Dictionary<TorbeLor.eCondition, TorbeLor.dPass> GetPasses()
	{
		return dicPass;
	}

	public static TorbeLor.dPass GetPassById(int id)
	{
		if (passEvent != null)
		{
			if (id == passEvent.id)
				return passEvent;
		}

		if (passEventNext != null)
		{
			if (id == passEventNext.id)
				return passEventNext;
		}

		foreach (var item in dicPass)
		{
			if (id == item.Value.id)
				return item.Value;
		}

		return null;
	}

	public static TorbeLor.dPass GetPass(int passtype, TorbeLor.eCondition condtype)
	{
		// Type 1 is looked up by condition and type 2 returns the current event pass. Any other
		// type, or a missing condition, gives null.
		if (passtype == 1)
		{
			if (dicPass.ContainsKey(condtype))
				return dicPass[condtype];
		}
		else if (passtype == 2)
		{
			return passEvent;
		}

		return null;
	}

	public static DateTime GetPassResetTime()
	{
		return DateTime.MaxValue;
	}

	public static bool ResetPass()
	{
		bool bChange = false;

		// Returns false only when a current event pass exists and has not ended. An ended pass is
		// replaced by the next pass if that has started, or cleared otherwise; a next pass that
		// has not started stays queued.
		if (passEvent != null)
		{
			if (passEvent.endAt <= TimeUtils.Now())
			{
				bChange = true;
				if (passEventNext == null)
				{
					passEvent = null;
				}
				else if (passEventNext != null && passEventNext.startAt <= TimeUtils.Now())
				{
					passEvent = passEventNext;
					passEventNext = null;
				}
				else
				{
					passEvent = null;
				}
			}
		}
		else if (passEventNext != null && passEventNext.startAt <= TimeUtils.Now())
		{
			bChange = true;
			passEvent = passEventNext;
			passEventNext = null;
		}
		else
		{
			bChange = true;
			passEvent = null;
		}

		return bChange;
	}

	public static TorbeLor.dPassLevel GetPassLevel(int passtype, TorbeLor.eCondition condtype, int ilevel)
	{
		if (passtype == 1)
		{
			// ilevel is 1-based, so level 1 reads levels[0].
			if (dicPass.ContainsKey(condtype))
				return dicPass[condtype].levels[ilevel - 1];
		}
		else if (passtype == 2)
		{
			if (passEvent != null)
				return passEvent.levels[ilevel - 1];
		}

		return null;
	}

	private static void SavePass()
	{
		// Saves progress under each pass id in cps.es3, the same keys LoadPassPlay reads back for
		// conditions other than stage and player level.
		foreach (var item in dicPass)
		{
			ES3.Save<int>(item.Value.id.ToString(), item.Value.progress, "cps.es3");
		}

		if (passEvent != null)
			ES3.Save<int>(passEvent.id.ToString(), passEvent.progress, "cps.es3");
	}

	public static void SetPassProgress(TorbeLor.eCondition condtype, int ivalue)
	{
		if (dicPass.ContainsKey(condtype))
			dicPass[condtype].progress = ivalue;

		if (passEvent != null && passEvent.condType == condtype)
			passEvent.progress = ivalue;
	}

	public static void AddPassProgress(TorbeLor.eCondition condtype, int ivalue)
	{
		// The same delta goes to the regular pass for condtype and to the event pass when it
		// tracks that condition.
		if (dicPass.ContainsKey(condtype))
			dicPass[condtype].progress += ivalue;
		
		if (passEvent != null && passEvent.condType == condtype)
			passEvent.progress += ivalue;
	}

	public static void CalcPassProgress(int passtype, TorbeLor.eCondition condtype)
	{
		TorbeLor.dPass passdata = null;
		if (passtype == 1)
		{
			if (!dicPass.ContainsKey(condtype))
				return;
			passdata = dicPass[condtype];
		}
		else if (passtype == 2)
		{
			if (passEvent == null)
				return;
			passdata = passEvent;
		}
		else
			return;

		// A pass already at its top level is left as is.
		if (passdata.availLevel >= passdata.levels.Length)
			return;

		TorbeLor.dPassLevel[] datalevels = passdata.levels;
		// Resumes from the stored availLevel rather than from 0, so the reached level never drops
		// when progress goes down.
		int iLevel = passdata.availLevel;
		while (passdata.progress >= datalevels[iLevel].condValue)
		{
			iLevel++;
			if (iLevel >= datalevels.Length)
				break;
		}
		passdata.availLevel = iLevel;
	}

	public static bool IsPassRewAvail(int passtype, TorbeLor.eCondition condtype)
	{
		TorbeLor.dPass passdata = null;
		if (passtype == 1)
		{
			if (!dicPass.ContainsKey(condtype))
				return false;
			passdata = dicPass[condtype];
		}
		else if (passtype == 2)
		{
			if (passEvent == null)
				return false;
			passdata = passEvent;
		}
		else
			return false;

		int size = passdata.isPaid.Length;
		// Pages are checked in order, and the first page that starts at or above availLevel ends
		// the scan with false. A page counts as claimable when the claimed level on its relevant
		// track (paid if bought, else free) is below both the page end and availLevel. Example:
		// unit 10, availLevel 15, page 1 free claimed at 10 gives 10 < 20 and 10 < 15, so true.
		for (int i = 0; i < size; i++)
		{
			int ilevelleft = i * passdata.passUnit;
			if (passdata.availLevel <= ilevelleft)
				return false;

			int ilevelright = (i + 1) * passdata.passUnit;
			//무료.유료 둘중의 하나라도 받은거 없다면 true
			if (passdata.isPaid[i])
			{
				if (passdata.haveLvPaids[i] < ilevelright && passdata.haveLvPaids[i] < passdata.availLevel)
					return true;
			}
			else
			{
				if (passdata.haveLvFrees[i] < ilevelright && passdata.haveLvFrees[i] < passdata.availLevel)
					return true;
			}
		}

		return false;
	}

	public static bool IsPassRewAvail(int passtype, TorbeLor.eCondition condtype, int pageindex)
	{
		TorbeLor.dPass passdata = null;
		if (passtype == 1)
		{
			if (!dicPass.ContainsKey(condtype))
				return false;
			passdata = dicPass[condtype];
		}
		else if (passtype == 2)
		{
			if (passEvent == null)
				return false;
			passdata = passEvent;
		}
		else
			return false;

		int size = passdata.isPaid.Length;
		// An out-of-range page returns false; otherwise the page gets the same test as the
		// overload above.
		if (pageindex >= size)
			return false;

		int ilevelleft = pageindex * passdata.passUnit;
		if (passdata.availLevel <= ilevelleft)
			return false;

		int ilevelright = (pageindex + 1) * passdata.passUnit;
		//무료.유료 둘중의 하나라도 받은거 없다면 true
		if (passdata.isPaid[pageindex])
		{
			if (passdata.haveLvPaids[pageindex] < ilevelright && passdata.haveLvPaids[pageindex] < passdata.availLevel)
				return true;
		}
		else
		{
			if (passdata.haveLvFrees[pageindex] < ilevelright && passdata.haveLvFrees[pageindex] < passdata.availLevel)
				return true;
		}

		return false;
	}

	//-하이패스 실 레벨에 해당하는 리워드 구하기. 무료,유료 둘중 하나라도 리워드가 있다면 이리스트로 리워드를 표시
	public static List<TorbeLor.nGoods> GetPassRewards(int passtype, TorbeLor.eCondition condtype, int pageindex)
	{
		TorbeLor.dPass passdata = null;
		if (passtype == 1)
		{
			if (!dicPass.ContainsKey(condtype))
				return null;
			passdata = dicPass[condtype];
		}
		else if (passtype == 2)
		{
			if (passEvent == null)
				return null;
			passdata = passEvent;
		}
		else
			return null;

		//- 여기서 progress를 기준으로 availLevel를 한번더 구함.
		CalcPassProgress(passtype, condtype);

		// The range [startlevel, endlevel) is the page clipped to availLevel. For example, unit
		// 10, page 1 and availLevel 14 give levels 10 to 13.
		int startlevel = pageindex * passdata.passUnit;
		int endlevel = (pageindex + 1) * passdata.passUnit;
		if (endlevel > passdata.availLevel)
			endlevel = passdata.availLevel;

		//- 가능한 범위의 시작레벨 구하기
		if (passdata.isPaid[pageindex])	//유료구매했다면
		{
			// With the paid track bought, the range starts from the lower of the two claimed marks
			// so the lagging track is included. The loop below then skips levels each track has
			// already claimed.
			if (passdata.haveLvFrees[pageindex] >= passdata.haveLvPaids[pageindex])
			{
				if (startlevel < passdata.haveLvPaids[pageindex])
					startlevel = passdata.haveLvPaids[pageindex];
			}
			else
			{
				if (startlevel < passdata.haveLvFrees[pageindex])
					startlevel = passdata.haveLvFrees[pageindex];
			}
		}
		else
		{
			if (startlevel < passdata.haveLvFrees[pageindex])
				startlevel = passdata.haveLvFrees[pageindex];
		}
		// null means nothing is left to claim on this page.
		if (startlevel >= endlevel)
			return null;

		List<TorbeLor.nGoods> goodslist = new List<TorbeLor.nGoods>();
		// Rewards with the same type and id are summed into one entry. For example, levels 12 and
		// 13 each giving 100 of the same free goods produce one entry of 200.
		for (int i = startlevel; i < endlevel; i++)
		{
			if (i >= passdata.haveLvFrees[pageindex])
			{
				bool bNew = true;
				for (int j = 0; j < goodslist.Count; j++)
				{
					if (goodslist[j].propertyType == passdata.levels[i].freeRewardType && goodslist[j].propertyId == passdata.levels[i].freeRewardId)
					{
						bNew = false;
						goodslist[j].propertyCount += passdata.levels[i].freeReward;
						break;
					}
				}
				if (bNew)
				{
					goodslist.Add(new TorbeLor.nGoods(passdata.levels[i].freeRewardType, passdata.levels[i].freeRewardId, passdata.levels[i].freeReward));
				}
			}

			if (passdata.isPaid[pageindex])
			{
				if (i >= passdata.haveLvPaids[pageindex])
				{
					bool bNew = true;
					for (int j = 0; j < goodslist.Count; j++)
					{
						if (goodslist[j].propertyType == passdata.levels[i].paidRewardType && goodslist[j].propertyId == passdata.levels[i].paidRewardId)
						{
							bNew = false;
							goodslist[j].propertyCount += passdata.levels[i].paidReward;
							break;
						}
					}
					if (bNew)
					{
						goodslist.Add(new TorbeLor.nGoods(passdata.levels[i].paidRewardType, passdata.levels[i].paidRewardId, passdata.levels[i].paidReward));
					}
				}
			}
		}

		return goodslist;
	}

	public static void RecvPassReward(int passtype, TorbeLor.eCondition condtype, int pageindex, int level)
	{
		// Marks levels below level as claimed on the free track, and on the paid track as well
		// when the page is bought.
		if (passtype == 1)
		{
			if (dicPass.ContainsKey(condtype))
			{
				dicPass[condtype].haveLvFrees[pageindex] = level;
				if (dicPass[condtype].isPaid[pageindex])
					dicPass[condtype].haveLvPaids[pageindex] = level;
			}
		}
		else if (passtype == 2)
		{
			if (passEvent != null)
			{
				passEvent.haveLvFrees[pageindex] = level;
				if (passEvent.isPaid[pageindex])
					passEvent.haveLvPaids[pageindex] = level;
			}
		} 
	}

	public static void BuyPass(int passtype, TorbeLor.eCondition condtype, int pageindex)
	{
		// Only sets the bought flag. The claim checks and GetPassRewards then include the paid
		// track for that page.
		if (passtype == 1)
		{
			if (dicPass.ContainsKey(condtype))
				dicPass[condtype].isPaid[pageindex] = true;
		}
		else if (passtype == 2)
		{
			if (passEvent != null)
				passEvent.isPaid[pageindex] = true;
		}
	}
}
