using System.Numerics;
using GameHost;
using UnityStandIn;
using Xunit;

// J03 and J06 played the way the host plays them.
public class JobTests : GameTest
{
    [Fact]
    public void J03_LogInAndEnterTheGame()
    {
        LogIn();
        Boot.Run(2);
        foreach (string path in new[] { "game/info", "game/master/login", "game/login", "game/system", "game/play", "user/save" })
            Assert.True(Count(path) > 0, path + " not requested");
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
        Assert.True(RunUntil(() => Count("user/stage") > 0, 10), "user/stage not sent");
        Boot.Run(5);
        Assert.Contains("BattleMgr/trfStageInfo/txtStage: 1-" + (DataHandler.PlayData.curStage % 100), Screen());
        Assert.Contains("GameUIMgr/txtGold: " + DataHandler.Goods.gold.ToString("#,0"), Screen());
    }
}
