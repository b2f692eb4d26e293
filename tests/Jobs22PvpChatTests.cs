/*
 * Drives the game as the host does: Commands.Run sends a text command, Boot.Run advances the
 * engine clock, and assertions read the screen dump, the client's DataHandler and the server's
 * account record. The PvP tests fight through FightPvp, which leaves the battle back on the stage
 * so fights can follow one another, then relaunch and log in to check that points, tier, tickets
 * and rank come back. The refusal test changes only client values and checks that the server's
 * record and the player's dia stay as they were. The chat test blocks a player, restarts and
 * checks that the block still holds.
 */
using System.Linq;
using GameHost;
using UnityEngine;
using UnityStandIn;
using Xunit;

// J70 (PvP through the server) and J72 (the chat's notices and block list), played the way the host plays them.
public class Jobs22PvpChatTests : GameTest
{
    /// <summary>
    /// Each command is followed by 0.2 s of engine time so the screen reflects it before the next
    /// read.
    /// </summary>
    static void Tap(string line)
    {
        Commands.Run(line);
        Boot.Run(0.2f);
    }

    /// <summary>
    /// Reads the server's copy of the play data, not the client's; comparing the two shows what the
    /// server kept.
    /// </summary>
    static TorbeLor.nPlayData Account() { return Boot.Server.State.Current.Play; }

    // One fight from the PvP screen to its result and back; the result panel's text.
    static string FightPvp()
    {
        // The join is tapped only once BattleMgr.doNotInterupt clears, so it does not land inside
        // a running stage sequence.
        Assert.True(RunUntil(() => !BattleMgr.doNotInterupt, 30), "a stage sequence is running");
        Tap("PvpMgr.OnBtnJoin");
        Assert.Equal(BattleMgr.BattleType.Pvp, BattleMgr.GetBattleType());
        Assert.True(RunUntil(() => Screen().Contains("PvpMgr/goResult/txtResult: "), 120), "no pvp result");
        // Keeps only the result panel's lines, joined by newlines, so callers can search them for
        // "Victory" and the fighters' names.
        string result = string.Join("\n", Commands.Screen().Where(l => l.StartsWith("PvpMgr/goResult/")));
        Tap("PvpMgr.OnBtnResultOk");
        Assert.Equal(BattleMgr.BattleType.Stage, BattleMgr.GetBattleType());
        return result;
    }

    [Fact]
    public void J70_ServerOpponentsScoreAndPointsTierTicketsStayAfterARelaunch()
    {
        LogIn();
        Tap("PvpMgr.OpenPvp");
        string name = DataHandler.PlayData.playerName;
        Assert.Contains("PvpMgr/goPanel/escrRank/scroller/Container/Cell0000/txtName: Blaze", Screen());    // account.json's players, by points
        Assert.True(Screen().Contains("PvpMgr/goPanel/escrRank/scroller/Container/Cell0007/txtName: " + name), name + "\n" + Screen());
        Assert.Contains("PvpMgr/goPanel/myRank/txtRank: Rank 8", Screen());

        string first = FightPvp(), second = FightPvp();
        Assert.Contains("Victory", first);
        Assert.Contains(name + " / Pebble", first);         // the nearest points: Pebble (0), then Moss (40)
        Assert.Contains("Victory", second);
        Assert.Contains(name + " / Moss", second);
        Assert.Equal(100, Account().rankPvp.point);
        Assert.Equal(2, Account().rankPvp.tier);
        Assert.Equal(3, Account().playPvp.ticket);
        Assert.Equal(10000L, Get<long>(BuffMgr.Instance, "PvpAtkAble"));       // tier 2's buff
        Assert.Contains("PvpMgr/goPanel/txtTier: Tier 2", Screen());

        Relaunch();
        LogIn();
        Tap("PvpMgr.OpenPvp");
        Assert.Contains("PvpMgr/goPanel/txtTier: Tier 2", Screen());
        Assert.Contains("PvpMgr/goPanel/txtPoint: 100", Screen());
        Assert.Contains("PvpMgr/goPanel/txtTicket: 3", Screen());
        // Before the fights the player was Rank 8; with 100 points they now sit two places higher.
        Assert.Contains("PvpMgr/goPanel/myRank/txtRank: Rank 6", Screen());
        Assert.Equal(2, DataHandler.pvpPlay.weeklyTry);
    }

    [Fact]
    public void J70_TheServerRefusesARewardPastTheTierOrTriesAndAFightWithoutATicket()
    {
        LogIn();
        Tap("PvpMgr.OpenPvp");
        int dia = DataHandler.Dia;
        DataHandler.pvpMyRank.tier = 3;                 // a client that thinks it reached tier 3, and 5 tries
        // Only client-side values were raised, so the assertions below check the server's reward
        // fields and the dia against their starting values.
        PvpMgr.SGetTierReward();
        Boot.Run(0.5f);
        DataHandler.pvpPlay.weeklyTry = 5;
        DataHandler.UpdatePvpPlay(DataHandler.pvpPlay);
        PvpMgr.SGetReward();
        Boot.Run(0.5f);
        Assert.Contains("Failed.", Screen());
        Assert.Equal(dia, DataHandler.Dia);
        Assert.Equal(0, Account().playPvp.rewardTier);
        Assert.Equal(0, Account().playPvp.rewardWeekly);
        Assert.Equal(0, DataHandler.pvpPlay.rewardTier);

        Account().playPvp.ticket = 0;                   // the client still shows 5 tickets
        Assert.True(RunUntil(() => !BattleMgr.doNotInterupt, 30), "a stage sequence is running");
        Tap("PvpMgr.OnBtnJoin");
        // A pvp/join request is still sent, yet the battle type stays Stage and the server's
        // ticket count stays 0.
        Assert.Equal(BattleMgr.BattleType.Stage, BattleMgr.GetBattleType());
        Assert.True(Count("pvp/join") > 0);
        Assert.Equal(0, Account().playPvp.ticket);
    }

    [Fact]
    public void J72_AChatNoticeShowsAndABlockedNameStaysBlockedAfterARelaunch()
    {
        LogIn();
        Assert.Contains("ChatMgr/txtChatMain: [No title] Notice: Welcome to the chat.", Screen());    // account.json's chat notice
        Tap("ChatMgr.OpenChat");
        Assert.True(Count("game/noticechat") > 0);
        Tap("ChatMgr.AddChat u2 Bob hello 1 1 0");      // another player's line, as a chat service hands it over
        Assert.Contains("escrChat/scroller/Container/Cell0000/txtMsg: <color=#B0A0FFFF>[No title] Notice</color>\\nWelcome to the chat. Be kind to each other.", Screen());
        Assert.Contains("ChatMgr/txtChatMain: [Title 1] Bob: hello", Screen());
        // Cell 0 holds the notice and cell 1 holds Bob's line, which is the one blocked next.
        ChatMgr.SSelectChat(0);                         // a notice has no user menu
        Assert.False(((GameObject)Get(Get(typeof(ChatMgr), "curMgr"), "goUserMenu")).activeSelf);
        ChatMgr.SSelectChat(1);
        Tap("ChatMgr.OnBtnBlock");
        Assert.DoesNotContain("Bob</color>", Screen());

        // With no LogIn helper here, the login screen is waited for and tapped by hand, then play
        // is awaited.
        Boot.Stop();
        Launch();                                       // the same save folder
        Assert.True(RunUntil(() => Screen().Contains("Touch to Start"), 10), "no login screen");
        Commands.Run("MainMgr.BtnLoginPress");
        Assert.True(RunUntil(Playing, 60), "play did not start");
        Tap("ChatMgr.OpenChat");
        Tap("ChatMgr.AddChat u2 Bob again 1 1 0");
        Assert.DoesNotContain("Bob</color>", Screen());
        Assert.DoesNotContain("Bob: again", Screen());
        Tap("ChatMgr.OpenBlockList");
        // The block list shows Bob as its first entry.
        Assert.Contains("goBlockPanel/escrBlock/scroller/Container/Cell0000/txtName: Bob", Screen());
    }
}
