using GameHost;
using UnityStandIn;
using Xunit;

// J03 played the way the host plays it.
public class JobTests : GameTest
{
    [Fact]
    public void J03_LogInAndEnterTheGame()
    {
        LogIn();
        Boot.Run(2);
        // Count matches a path suffix after a slash, so one received request for each entry is
        // enough.
        foreach (string path in new[] { "game/info", "game/master/login", "game/login", "game/system", "game/play", "user/save" })
            Assert.True(Count(path) > 0, path + " not requested");
        string screen = Screen();
        Assert.Contains("GameUIMgr/txtName: " + DataHandler.PlayData.playerName, screen);
        Assert.Contains("GameUIMgr/txtLv: Lv." + DataHandler.PlayData.playerLv, screen);
        Assert.Contains("GameUIMgr/txtGold: " + DataHandler.Goods.gold.ToString("#,0"), screen);
        Assert.Contains("BattleMgr/trfStageInfo/txtStage: 1-1", screen);
        Assert.Empty(EngineLoop.LoggedExceptions);
    }
}
