using System.Linq;
using GameHost;
using TorbeLor;
using UnityEngine;
using UnityStandIn;
using Xunit;

// J65 costumes and colours, J66 summon levels, J71 profile: played through the screens the host builds, against the server stand-in, and kept after a relaunch on a new save folder.
public class Jobs19CostumeGachaProfileTests : GameTest
{
    /// <summary>
    /// Stepping the loop half a second after each command gives server answers and screen refreshes
    /// time to land before the next assertion reads them.
    /// </summary>
    static void Tap(string line)
    {
        Commands.Run(line);
        Boot.Run(0.5f);
    }

    // The active list cell of class T showing row `row`.
    static T Cell<T>(int row) where T : Component
    {
        // Cells are named by row with four digits, so row 3 matches "Cell0003"; inactive cells are
        // skipped, and First throws when no active cell shows that row.
        return EngineLoop.FindAll<T>().First(c => c.gameObject.activeInHierarchy && c.name == "Cell" + row.ToString("D4"));
    }

    static GameServer.Slot Account { get { return Boot.Server.State.Current; } }

    const string NotHave = "GameUIMgr/ppToast/txtMsg: You do not have it.";

    [Fact]
    public void J65_OutfitColourPaletteAndComposeAreKeptAfterARelaunch()
    {
        LogIn();
        Tap("SettingMgr.OpenSetting");
        // Typing only fills the coupon field, so no loop step is needed; the button tap that
        // follows runs the loop.
        Commands.Run("type SettingMgr.inputCoupon COLORS");     // hair colour 4 x12 (account.json)
        Tap("SettingMgr.BtnCouponUse");
        Tap("SettingMgr.CloseSetting");
        Assert.Equal(12, DataHandler.GetColorCount(0, 4));

        Tap("CustomizeMgr.OpenCustomize 0");
        Cell<EScrCostume>(0).OnBtnSelect(1);             // outfit 2, not owned: refused before any request
        Cell<EScrCostume>(0).OnBtnSelect(1);
        Assert.Contains(NotHave, Screen());
        Tap("SettingMgr.TestCosCloth");                  // the test panel's grant: outfit 2
        Cell<EScrCostume>(0).OnBtnSelect(1);
        Boot.Run(0.5f);
        // Exactly one outfit request: the refused tap on the unowned outfit sent none.
        Assert.Equal(1, Count("costume/outfit"));
        Assert.Equal(2, DataHandler.PlayCostume.outfitId);

        Tap("CustomizeMgr.TabPress 2");                  // hair: colour 1 (in the palette), colour 4 (12 copies)
        Cell<EScrColor>(0).OnBtnSelect(1);
        Cell<EScrColor>(0).OnBtnSelect(1);               // not in the palette: not worn
        Boot.Run(0.5f);
        Assert.Equal(0, Count("costume/color"));
        Assert.Equal(1, DataHandler.PlayCostume.hairColor);
        int dia = DataHandler.Dia;
        // Colour 4 starts at 12 copies: slot 1 takes one and the opened slot 3 takes another,
        // leaving the 10 asserted below.
        Tap("CustomizeMgr.OnBtnPaletteSlot 1");          // an open slot takes a copy
        Tap("CustomizeMgr.OnBtnPaletteSlot 3");          // the first locked slot opens for dia
        Tap("CustomizeMgr.OnBtnPaletteSlot 3");
        Assert.Equal(dia - DataHandler.Const.colorSlotPrice, DataHandler.Dia);
        Assert.Equal(10, DataHandler.GetColorCount(0, 4));
        Cell<EScrColor>(0).OnBtnSelect(1);               // now in the palette: worn
        Boot.Run(0.5f);
        Assert.Equal(4, DataHandler.PlayCostume.hairColor);
        Assert.Contains("CustomizeMgr/goPanel/txtPalette: Color 1 | Color 4 (Equipped) | - | Color 4 (Equipped)  4/6", Screen());

        // The compose uses all 10 remaining copies, so the count drops to 0 and colour 5 gains
        // one.
        Tap("CustomizeMgr.OnBtnCompose");                // 10 of colour 4 make one of colour 5
        Assert.Contains("CustomizeMgr/goPanel/ppItemsUseTo/uses/GoodsItem0/txtUse: 10/10", Screen());
        Tap("IVPpItemsUseTo.BtnYesPressed");
        Assert.Equal(0, DataHandler.GetColorCount(0, 4));
        Assert.Equal(1, DataHandler.GetColorCount(0, 5));
        // With no copies left the yes button sends nothing, so the compose request count stays at
        // one and only a toast appears.
        Tap("CustomizeMgr.OnBtnCompose");                // none left: the popup's yes sends nothing
        Tap("IVPpItemsUseTo.BtnYesPressed");
        Assert.Equal(1, Count("costume/compose/hair"));
        Assert.Contains("GameUIMgr/ppToast/txtMsg: Not enough goods.", Screen());

        Relaunch();
        LogIn();
        cPlayCostume cos = DataHandler.PlayCostume;
        Assert.Equal(new[] { 2, 4, 4 }, new[] { cos.outfitId, cos.hairColor, cos.paletteOpens[0] });
        // The first palette's slots as saved: colour 1, colour 4, the empty slot shown as "-",
        // then colour 4 again.
        Assert.Equal(new[] { 1, 4, 0, 4 }, cos.paletteSlots[0].Take(4));
        Assert.Equal(new[] { 0, 1 }, new[] { DataHandler.GetColorCount(0, 4), DataHandler.GetColorCount(0, 5) });
        Assert.Empty(EngineLoop.LoggedExceptions);
    }

    [Fact]
    public void J66_TenSummonsCountOnTheDailyQuestAndRaiseTheLevelWhoseRewardIsClaimed()
    {
        LogIn();
        Tap("SingleMgr.MoveContent SummonWeapon");
        Assert.Contains("GachaMgr/goPanel/txtExp: 0/10", Screen());
        Tap("GachaMgr.OnBtnLvReward");                   // level 1 has no reward waiting: nothing is sent
        Assert.Equal(0, Count("gacha/reward/weapon"));

        // Ten summons fill level 1's 10 points, so the level rises to 2 and its bar restarts at
        // 0/20.
        Tap("GachaMgr.OnBtnSummon 1");                   // ten summons
        Assert.True(RunUntil(() => DataHandler.PlayData.gachaWeaponLv == 2, 5), "the summon level did not rise");
        Assert.Equal(10, DataHandler.GetDailyRecord().gachaWeaponCnt);
        Assert.Equal(10, DataHandler.GetTotalRecord().gachaWeaponCnt);
        string screen = Screen();
        Assert.Contains("GachaMgr/goPanel/txtLevel: Lv.2", screen);
        Assert.Contains("GachaMgr/goPanel/txtExp: 0/20", screen);
        Assert.Contains("GachaMgr/goPanel/txtLvReward: Reward Lv.2", screen);

        Tap("GachaMgr.CloseGacha");
        Tap("QuestMgr.OpenQuest");
        Assert.Contains("Cell0003/sldClearRate/txtValue: 10/10", Screen());     // daily 5: summon 10
        Tap("QuestMgr.btnClearAll");
        // The server's daily quest 5 entry is read to confirm that clearing all quests reached the
        // server.
        Assert.Equal(2, Account.Play.playQuestDaily.First(q => q.sid == 5).cond);
        Tap("QuestMgr.CloseQuest");

        int dia = DataHandler.Dia;
        Tap("SingleMgr.MoveContent SummonWeapon");
        Tap("GachaMgr.OnBtnLvReward");
        // One request and 200 dia in total: the second tap finds the level 2 reward already
        // claimed.
        Tap("GachaMgr.OnBtnLvReward");                   // claimed: the second sends nothing
        Assert.Equal(1, Count("gacha/reward/weapon"));
        Assert.Equal(dia + 200, DataHandler.Dia);
        Assert.Equal(2, Account.Play.playUser.gachaWeaponReward);
        Assert.DoesNotContain("txtLvReward", Screen());

        Relaunch();
        LogIn();
        // Level, claimed reward level and the daily summon count all survive the relaunch.
        Assert.Equal(new[] { 2, 2, 10 }, new[] { DataHandler.PlayData.gachaWeaponLv, DataHandler.PlayData.gachaWeaponReward, DataHandler.GetDailyRecord().gachaWeaponCnt });
        Tap("SingleMgr.MoveContent SummonWeapon");
        Assert.Contains("GachaMgr/goPanel/txtLevel: Lv.2", Screen());
        Assert.DoesNotContain("txtLvReward", Screen());
    }

    [Fact]
    public void J71_AnIconAndATitleAreUnlockedWornAndKeptAfterARelaunch()
    {
        LogIn();
        Tap("SingleMgr.MoveContent ProfileIcon");
        Cell<EScrIcon>(0).btnSelectIcon(1);              // icon 2 needs Lv.5: neither unlocked nor sent
        Cell<EScrIcon>(0).btnSelectIcon(1);
        Boot.Run(0.5f);
        Assert.Equal(0, Count("profile/icon"));
        Assert.False(DataHandler.GetPlayerIcon(2).have);

        // Sets the client's level directly instead of playing to Lv.5; the icon's unlock check
        // reads this value on the next tap.
        DataHandler.PlayData.playerLv = 5;               // as if five levels were gained in battle
        Cell<EScrIcon>(0).btnSelectIcon(1);              // unlocks it
        Boot.Run(0.5f);
        Cell<EScrIcon>(0).btnSelectIcon(1);              // wears it
        Boot.Run(0.5f);
        Assert.Equal(2, DataHandler.PlayData.playerIcon);
        Assert.Equal(2, Account.Play.playUser.playerIcon);

        Assert.True(RunUntil(() => DataHandler.GetTotalRecord().monsterKill >= 10, 300), "10 monsters not killed");
        Tap("ProfileMgr.TabPress 1");                    // title 1 (battle) asks for 10 monsters
        // The first two taps select the title and unlock it, and the third wears it, so one unlock
        // request and one change request are expected.
        Cell<EScrTitle>(0).btnSelectTitle(0);
        Cell<EScrTitle>(0).btnSelectTitle(0);
        Boot.Run(0.5f);
        Cell<EScrTitle>(0).btnSelectTitle(0);
        Boot.Run(0.5f);
        Assert.Equal(new[] { 1, 1 }, new[] { Count("profile/title"), Count("profile/change/title") });
        Assert.Equal(1, Account.Play.playUser.playerTitle);
        Assert.Contains("ProfileMgr/goPanel/txtOwnEffect: Owned effect Atk Base 1.0%", Screen());

        Relaunch();
        LogIn();
        Assert.Equal(new[] { 2, 1 }, new[] { DataHandler.PlayData.playerIcon, DataHandler.PlayData.playerTitle });
        Assert.True(DataHandler.GetPlayerTitle(1).have && DataHandler.GetPlayerIcon(2).have);
        // The worn title's owned effect is applied again after the relaunch, read from BuffMgr's
        // title effects.
        Assert.Equal(10000, BuffMgr.Instance.GetTitleEfcs()[eEffectType.AtkBase]);
        // Adding a newline to the dump lets the title line match even when it is last, and the
        // trailing newline keeps "Title 1" from matching a longer title such as "Title 10".
        Assert.Contains("GameUIMgr/txtTitle: Title 1\n", Screen() + "\n");
    }
}
