public static partial class DataHandler
{
	public static void LoadPvp(TorbeLor.dPvp pvpsys)
	{
		// A null input leaves the previous PvP state untouched.
		if (pvpsys == null)
			return;

		pvpSys = pvpsys;
		pvpRewards = pvpSys.missions;
		pvpTiers = pvpSys.tier;

		// Missions and tiers move into their own fields and are cleared on pvpSys, so they stay
		// reachable only through pvpRewards and pvpTiers.
		pvpSys.missions = null;
		pvpSys.tier = null;
	}

	public static void LoadPvpPlay(TorbeLor.cPvpPlay pvpplay, TorbeLor.dPvpRank pvpmyrank)
	{
		if (pvpplay == null)
			return;

		pvpPlay = pvpplay;
		pvpMyRank = pvpmyrank;

		pvpPlay.availWeeklyIndex = -1;
		// Picks the highest index whose condValue is at or below weeklyTry, or -1 if none
		// qualifies. Example: condValues 5, 10 and 20 with weeklyTry 12 give 1. This needs LoadPvp
		// to have set pvpRewards first.
		for (int i = pvpRewards.Length - 1; i >= 0; i--)
		{
			if (pvpPlay.weeklyTry >= pvpRewards[i].condValue)
			{
				pvpPlay.availWeeklyIndex = i;
				break;
			}
		}

		// Tier is 1-based, so tier 1 passes index 0.
		TorbeLor.dPvpTier tierdata = GetPvpTier(pvpMyRank.tier - 1);
		BuffMgr.Instance.SetPvpTier(tierdata.abilityValue1, tierdata.abilityValue2, tierdata.abilityValue3, tierdata.abilityValue4);
	}

	public static void UpdatePvpPlay(TorbeLor.cPvpPlay pvpplay)
	{
		pvpPlay = pvpplay;

		pvpPlay.availWeeklyIndex = -1;
		for (int i = pvpRewards.Length - 1; i >= 0; i--)
		{
			if (pvpPlay.weeklyTry >= pvpRewards[i].condValue)
			{
				pvpPlay.availWeeklyIndex = i;
				break;
			}
		}
	}

	public static void UpdatePvpPreset(int iskillpreset, int ipetpreset, int iawakenpreset)
	{
		pvpPlay.usePreset = iskillpreset;
		pvpPlay.usePetPreset = ipetpreset;
		pvpPlay.useExtraPreset = iawakenpreset;
	}
}
