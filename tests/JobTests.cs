using System;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Reflection;
using GameHost;
using UnityStandIn;
using Xunit;

// Jobs played the way the host plays them: its scene builders and loop, the server stand-in in-process, a fresh save folder.
[CollectionDefinition("Game", DisableParallelization = true)]
public class GameCollection { }

[Collection("Game")]
public class JobTests : IDisposable
{
    public JobTests()
    {
        string saves = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Boot.Start(new Settings { SaveDir = saves, Quiet = true });
    }

    public void Dispose()
    {
        Boot.Stop();
    }

    // Runs game time until the condition holds or `limit` seconds have passed.
    static bool RunUntil(Func<bool> done, float limit)
    {
        for (float t = 0; t < limit && !done(); t += 0.5f) Boot.Run(0.5f);
        return done();
    }

    static bool Received(string path)
    {
        return Boot.Server.Received.Any(r => r.Path.EndsWith(path));
    }

    static bool Playing()
    {
        return (bool)typeof(SingleMgr).GetField("B_PLAY", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
    }

    static string Screen()
    {
        return string.Join("\n", Commands.Screen());
    }

    // A first launch: accept the terms, tap the guest login, pick server 1 from the list, then wait for GameScene to start play.
    static void LogIn()
    {
        Assert.True(RunUntil(() => Screen().Contains("MainMgr/objTerms/txtTermsTitle: "), 10), "no terms");
        Commands.Run("MainMgr.CheckAllTermsInteractive");
        Commands.Run("MainMgr.TermsCheck");
        Boot.Run(2);
        Commands.Run("MainMgr.BtnLoginPress");
        Assert.True(RunUntil(() => Screen().Contains("MainMgr/groupServer_2/txtSvNames_20: "), 10), "no server list");
        Commands.Run("MainMgr.SelectServerToggle 1");
        Commands.Run("MainMgr.ConfirmServer");
        Assert.True(RunUntil(() => EngineLoop.ActiveScene == "GameScene" && Playing(), 60), "play did not start in GameScene");
    }

    [Fact]
    public void J03_LogInAndEnterTheGame()
    {
        LogIn();
        Boot.Run(2);
        foreach (string path in new[] { "game/info", "game/master/login", "game/login", "game/system", "game/play", "user/save" })
            Assert.True(Received(path), path + " not requested");
        string screen = Screen();
        Assert.Contains("GameUIMgr/txtName: " + DataHandler.PlayData.playerName, screen);
        Assert.Contains("GameUIMgr/txtLv: Lv." + DataHandler.PlayData.playerLv, screen);
        Assert.Contains("GameUIMgr/txtGold: " + DataHandler.Goods.gold.ToString("#,0"), screen);
        Assert.Contains("BattleMgr/trfStageInfo/txtStage: 1-1", screen);
        Assert.Empty(EngineLoop.LoggedExceptions);
    }

    [Fact]
    public void J06_TheIdleBattleClearsAStageAndStartsTheNext()
    {
        LogIn();
        int stage = DataHandler.PlayData.curStage;
        BigInteger gold = DataHandler.Goods.gold;
        Assert.True(RunUntil(() => DataHandler.PlayData.curStage > stage, 600), "stage " + stage + " not cleared");
        Assert.Equal(stage, DataHandler.PlayData.clearStage);
        Assert.True(DataHandler.Goods.gold > gold, "gold did not rise");
        Assert.True(RunUntil(() => Received("user/stage"), 10), "user/stage not sent");
        Boot.Run(5);
        Assert.Contains("BattleMgr/trfStageInfo/txtStage: 1-" + (DataHandler.PlayData.curStage % 100), Screen());
        Assert.Contains("GameUIMgr/txtGold: " + DataHandler.Goods.gold.ToString("#,0"), Screen());
    }
}
