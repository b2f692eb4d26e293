using System;
using System.Linq;
using GameHost;
using GameServer;
using Google;
using TorbeLor;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;

// The start scene's jobs (terms, server choice, Google sign-in, version gate) and the game-wide pause and quit paths, played through the host.
public class Jobs08StartTests : GameTest
{
    /// <summary>
    /// Tests change slots and seed here before the game asks for them, and rely on the server
    /// answering from these edited values.
    /// </summary>
    static AccountState Account { get { return Boot.Server.State; } }

    /// <summary>
    /// Looked up on each use, so after Boot.Stop and Launch it reads the MainMgr of the current
    /// launch.
    /// </summary>
    static MainMgr Main { get { return UnityEngine.Object.FindObjectOfType<MainMgr>(); } }

    /// <summary>
    /// J01 sets these toggles directly and then has MainMgr re-check them, since setting isOn alone
    /// does not update the confirm button.
    /// </summary>
    static Toggle[] Terms { get { return (Toggle[])Get(Main, "toggleTermsCheck"); } }

    /// <summary>
    /// activeSelf is the object's own flag, regardless of its parents, so a panel under a hidden
    /// parent still reads as active.
    /// </summary>
    static bool Active(string field) { return ((GameObject)Get(Main, field)).activeSelf; }

    // Terms shown, all agreed, the guest button tapped: the server list of game/master/login is up.
    static void ToServerList()
    {
        Assert.True(RunUntil(() => Screen().Contains("MainMgr/objTerms/txtTermsTitle: "), 10), "no terms");
        Commands.Run("MainMgr.CheckAllTermsInteractive");
        Commands.Run("MainMgr.TermsCheck");
        // The guest button may appear on a later frame, so this waits instead of checking at once.
        Assert.True(RunUntil(() => Active("objGuestLogin"), 5), "no guest login");
        Commands.Run("MainMgr.BtnLoginPress");
        Assert.True(RunUntil(() => Screen().Contains("MainMgr/groupServer_2/txtSvNames_20: "), 10), "no server list");
    }

    // The sign-in stand-in answers after a moment and the game's ContinueWith runs on the thread pool, outside the frames: waits for it in real time.
    static void AwaitSignIn(Func<bool> done)
    {
        // SpinUntil returns false after 5000 ms of wall-clock time; no Boot.Run happens meanwhile,
        // so only the continuation itself can make done true.
        Assert.True(System.Threading.SpinWait.SpinUntil(done, 5000), "the sign-in continuation did not run");
    }

    /// <summary>
    /// Unlike GameTest.LogIn, this takes the server number and does not run the extra second of
    /// play after play starts.
    /// </summary>
    static void LogIn(int server)
    {
        ToServerList();
        // The number is the 1-based server as listed: J02 passes 3 and later sees Server 3 saved
        // and shown.
        Commands.Run("MainMgr.SelectServerToggle " + server);
        Commands.Run("MainMgr.ConfirmServer");
        Assert.True(RunUntil(Playing, 60), "play did not start");
    }

    [Fact]
    public void J01_TermsConfirmNeedsBothRequiredToggles()
    {
        Assert.True(RunUntil(() => Screen().Contains("MainMgr/objTerms/txtTermsCheck1: "), 10), "no terms");
        Button confirm = (Button)Get(Main, "termsConfirm");
        // isOn is set without going through MainMgr; CheckTermsInteractive then recomputes whether
        // confirm is interactable.
        Terms[0].isOn = true;
        Terms[2].isOn = true;
        Commands.Run("MainMgr.CheckTermsInteractive");
        Assert.False(confirm.interactable);
        Commands.Run("MainMgr.TermsCheck");              // refused: the privacy toggle is off
        Assert.True(Active("objTerms"));
        Assert.False(ES3.Load<bool>("Terms", "sm.es3"));

        Terms[1].isOn = true;
        Commands.Run("MainMgr.CheckTermsInteractive");
        Assert.True(confirm.interactable);
        Commands.Run("MainMgr.TermsCheck");
        // One second of game time lets whatever TermsCheck leaves to later frames run before the
        // panels are read.
        Boot.Run(1);
        Assert.False(Active("objTerms"));
        Assert.True(ES3.Load<bool>("Terms", "sm.es3"));
        Assert.True(Active("objGuestLogin"), "first login shows the guest button");

        // Stop then Launch reuses this test's save folder, so the Terms flag written to sm.es3
        // carries into the second launch.
        Boot.Stop();
        Launch();                                        // the next launch skips the terms
        Assert.True(RunUntil(() => Active("objGuestLogin"), 10), "no login");
        Assert.False(Active("objTerms"));
    }

    [Fact]
    public void J02_FirstLoginListsEachServersCharacterAndLogsIntoTheChosenOne()
    {
        // Slot 3's level is raised to 12 so its list line differs from a new character's Lv.1, and
        // slot 2 shows that a server with no character is listed too.
        string name1 = Account.GetSlot(1).Play.playUser.playerName, name3 = Account.GetSlot(3).Play.playUser.playerName;
        Account.GetSlot(3).Play.playUser.playerLv = 12;
        ToServerList();
        string screen = Screen();
        Assert.Contains("MainMgr/groupServer_2/txtSvInfos_20: Lv.1 " + name1, screen);
        Assert.Contains("MainMgr/groupServer_2/txtSvInfos_21: No character", screen);
        Assert.Contains("MainMgr/groupServer_2/txtSvInfos_22: Lv.12 " + name3, screen);

        Commands.Run("MainMgr.SelectServerToggle 3");
        Button[] buttons = (Button[])Get(Main, "btnSvSelect");
        // The expected array marks the selected server's button (index 2 for server 3) as the only
        // one not interactable.
        Assert.Equal(new[] { true, true, false }, buttons.Select(b => b.interactable));
        Commands.Run("MainMgr.ConfirmServer");
        Assert.True(RunUntil(Playing, 60), "play did not start");
        Assert.Equal(3, DataHandler.PlayData.server);
        Assert.Equal(12, DataHandler.PlayData.playerLv);
        // Server and FirstLogin in sm.es3 drive the next launch: below it shows Server 3 on the
        // login group instead of opening the list.
        Assert.Equal(3, ES3.Load<int>("Server", "sm.es3"));
        Assert.False(ES3.Load<bool>("FirstLogin", "sm.es3"));
        Boot.Run(1);
        Assert.Contains("GameUIMgr/txtName: " + name3, Screen());

        Boot.Stop();
        Launch();                                        // later launches: the saved server, the list from the menu
        // The screen text is the failure message, so a failed wait shows what was on screen.
        Assert.True(RunUntil(() => Screen().Contains("MainMgr/groupLogin/txtMainServer: Server 3"), 10), Screen());
        Commands.Run("MainMgr.OpenSelectServerWindow");
        Assert.True(RunUntil(() => Screen().Contains("MainMgr/groupServer_2/txtSvNames_22: Server 3"), 10), "no server list");
        Assert.Equal(new[] { true, true, false }, ((Button[])Get(Main, "btnSvSelect")).Select(b => b.interactable));
        // BtnSelectServer goes straight into play from the menu's list, with no ConfirmServer
        // step.
        Commands.Run("MainMgr.BtnSelectServer 1");
        Assert.True(RunUntil(Playing, 60), "play did not start");
        Assert.Equal(1, DataHandler.PlayData.server);
    }

    // A failed Google sign-in or master login gives the login button back; a failed game/login gives the server list back.
    [Fact]
    public void LoginFailuresGiveTheLoginBack()
    {
        Assert.True(RunUntil(() => Screen().Contains("MainMgr/objTerms/txtTermsTitle: "), 10), "no terms");
        Commands.Run("MainMgr.CheckAllTermsInteractive");
        Commands.Run("MainMgr.TermsCheck");
        Assert.True(RunUntil(() => Active("objGuestLogin"), 5), "no guest login");
        Commands.Run("GoogleSignIn.set_NextSignInFails Canceled");     // as typed in the host
        // iLoading is read before the sign-in only so that its change can mark that SLoginFail
        // ran; its new value is not checked.
        int loading = (int)Get(Main, "iLoading");
        Commands.Run("FirebaseLoginMgr.SignInWithGoogleMain");
        AwaitSignIn(() => (int)Get(Main, "iLoading") != loading);     // SLoginFail ran
        Boot.Run(2);
        Assert.True(Active("objGuestLogin"), "a failed Google sign-in did not give the login back");
        // No master login was requested, so the failed sign-in stopped before reaching the server.
        Assert.Equal(0, Count("game/master/login"));

        int port = Boot.Server.Port;
        Boot.Server.Stop();                              // game/master/login cannot connect
        loading = (int)Get(Main, "iLoading");
        Commands.Run("MainMgr.BtnLoginPress");
        Assert.True(RunUntil(() => Active("objGuestLogin"), 10), "the guest button did not come back");
        Assert.Equal(loading, (int)Get(Main, "iLoading"));   // the press's count is returned

        // A fresh host on the old port, set as Boot.Server so that Count reads the new host's
        // requests from here on.
        Boot.Server = new GameServerHost();
        Boot.Server.Start(port);
        Commands.Run("MainMgr.BtnLoginPress");
        Assert.True(RunUntil(() => Active("groupServer_2"), 10), "no server list");
        Boot.Server.Stop();                              // game/login cannot connect
        Commands.Run("MainMgr.SelectServerToggle 1");
        Commands.Run("MainMgr.ConfirmServer");
        Assert.True(RunUntil(() => Active("groupServer"), 10), "the server list did not come back");
        Assert.False(Playing());
    }

    [Fact]
    public void J03_NewerLocalSaveWinsOverTheServers()
    {
        // A local save for server 1 stamped an hour ahead of now, and goods two hours ahead, so
        // both are newer than what the server holds.
        cPlayData local = new cPlayData { server = 1, playerLv = 7, curStage = 105 };
        local.SaveDate(DateTime.UtcNow.AddHours(1));
        SaveGold(777, DateTime.UtcNow.AddHours(2));
        LogIn(1);
        Assert.Equal(7, DataHandler.PlayData.playerLv);
        Assert.Equal(105, DataHandler.PlayData.curStage);
        // 777 is the locally saved gold, so the newer local goods won as well.
        Assert.Equal(777, (int)DataHandler.Goods.gold);

        Boot.Stop();                                     // an older local save loses to the server's
        Launch();
        Account.GetSlot(1).Play.playUser.curStage = 103;
        Assert.True(RunUntil(() => Screen().Contains("Touch to Start"), 10), "no login screen");
        // Loads the save the first half wrote, then sets it to stage 109 and dates it a day back,
        // so the server's 103 should win.
        cPlayData old = cPlayData.Load(1);
        old.curStage = 109;
        old.SaveDate(DateTime.UtcNow.AddDays(-1));
        SaveGold(777, DateTime.UtcNow.AddDays(-1));
        Commands.Run("MainMgr.BtnLoginPress");
        Assert.True(RunUntil(Playing, 60), "play did not start");
        Assert.Equal(103, DataHandler.PlayData.curStage);
        // 10000 rather than the back-dated local 777: the server's goods won too.
        Assert.Equal(10000, (int)DataHandler.Goods.gold);
    }

    /// <summary>
    /// Goods are saved under PrefsKey plus the server number in pg.es3; OnBeforeSerialize is called
    /// by hand because the ES3 contract rules add no serialization callbacks.
    /// </summary>
    static void SaveGold(int gold, DateTime time)
    {
        cGoodsData goods = new cGoodsData { gold = gold, lastTime = time };
        goods.OnBeforeSerialize();
        ES3.Save(cGoodsData.PrefsKey + "1", goods, "pg.es3");
    }

    [Fact]
    public void J04_GoogleSignInLogsIn()
    {
        Assert.True(RunUntil(() => Screen().Contains("MainMgr/objTerms/txtTermsTitle: "), 10), "no terms");
        Commands.Run("MainMgr.CheckAllTermsInteractive");
        Commands.Run("MainMgr.TermsCheck");
        Boot.Run(2);
        Commands.Run("FirebaseLoginMgr.SignInWithGoogleMain");
        AwaitSignIn(() => Count("game/master/login") > 0);
        Assert.True(RunUntil(() => Screen().Contains("MainMgr/groupServer_2/txtSvNames_20: "), 10), "no server list");
        // With no file name, ES3.Load reads its default file, not the sm.es3 used by the keys
        // above.
        Assert.Equal(1, ES3.Load<int>("login"));
        Commands.Run("MainMgr.SelectServerToggle 2");
        Commands.Run("MainMgr.ConfirmServer");
        Assert.True(RunUntil(Playing, 60), "play did not start");
        Assert.Equal(2, DataHandler.PlayData.server);
    }

    // game/info: maintenance inside its window, outside it, a forced update; none lets the boot go on.
    [Theory]
    [InlineData("maintenance", "Maintenance from ")]
    [InlineData("flag only", "The server is under maintenance.")]
    [InlineData("update", "A new version is available. Please update.")]
    public void J05_VersionGateStopsTheBoot(string kind, string message)
    {
        // The seed is changed right after the constructor's Launch, before any Boot.Run, and the
        // test relies on game/info being answered from it.
        SeedGameInfo g = Account.Seed.gameInfo;
        // For "update" only aosMin changes; the other two set isUpdate, and only "maintenance"
        // moves updateEndAt far ahead, so "flag only" keeps the seeded end time.
        if (kind == "update") g.aosMin = 2;
        else
        {
            g.isUpdate = true;
            g.updateEndAt = kind == "maintenance" ? "2099-01-01 00:00:00" : g.updateEndAt;
        }
        Assert.True(RunUntil(() => Screen().Contains("popup1Button0/txtMsg: " + message), 10), Screen());
        // No terms and no BanWord.xml request show that the boot stopped at the gate.
        Assert.DoesNotContain("objTerms/txtTermsTitle", Screen());
        Assert.Equal(0, Count("BanWord.xml"));
        Commands.Run("IVPp1Button.BtnYesPressed");
        Boot.Run(1);
        Assert.Equal(kind != "update", EngineLoop.QuitRequested);     // the update button opens the store and stays
        Assert.Equal(kind == "update", Screen().Contains("popup1Button0/txtMsg: " + message));
    }

    [Fact]
    public void J05_EveryFiveMinutesOfPlayTheNoticeIsChecked()
    {
        LogIn(1);
        // Counts are taken after login, so only requests from the timed check are compared.
        int info = Count("game/info"), saves = Count("user/save");
        Account.Seed.gameInfo.isNotice = true;
        // Turned on only after login, so only the later check can show it; the screen test below
        // matches the text before {0}, whatever fills it.
        Account.Seed.gameInfo.updateMsg = "Maintenance at {0}.";
        // 310 s gives ten seconds past five minutes of game time, at the default 0.5 s Step.
        Assert.True(RunUntil(() => Count("game/info") > info, 310), "game/info not asked again");
        Assert.True(RunUntil(() => Screen().Contains("Maintenance at "), 5), "no notice");
        Assert.True(Count("user/save") > saves, "no save at five minutes");
        info = Count("game/info");
        Boot.Run(30);                                    // the next check is five minutes away, not every second
        // One extra request is allowed in case the next check fell inside these 30 s.
        Assert.True(Count("game/info") <= info + 1, "game/info asked " + (Count("game/info") - info) + " times in 30 s");
    }

    [Fact]
    public void J58_PauseStopsTheClockAndResumeRestartsIt()
    {
        LogIn(1);
        SoundMgr sound = UnityEngine.Object.FindObjectOfType<SoundMgr>();
        AudioSource bgm = (AudioSource)Get(sound, "asPlayer");
        SingleMgr single = UnityEngine.Object.FindObjectOfType<SingleMgr>();
        Assert.True(bgm.isPlaying);
        EngineLoop.SendApplicationPause(true);
        // Read after the pause, so an unchanged value across 3 s of game time shows the clock
        // stopped.
        int t = (int)Get(single, "iTimeSave");
        Boot.Run(3);
        Assert.Equal(t, (int)Get(single, "iTimeSave"));
        Assert.False(bgm.isPlaying);
        EngineLoop.SendApplicationPause(false);
        Boot.Run(3);
        Assert.True((int)Get(single, "iTimeSave") > t);
        Assert.True(bgm.isPlaying);
        Assert.Contains("GameUIMgr/txtTestLog: REPLAY", Screen());
    }

    [Fact]
    public void J58_QuitPathsEndTheProgramSavingWhatEachSaves()
    {
        LogIn(1);
        // Calls Load on each use, so each check sees the save as that quit path left it.
        Func<DateTime> saved = () => cPlayData.Load(1).lastTime;
        Commands.Run("SingleMgr.GameFinishDate");       // saved as yesterday, so the next start is a new day
        Assert.True(EngineLoop.QuitRequested);
        // More than 23 hours back, since GameFinishDate stored a time about a day old.
        Assert.True(saved() < DateTime.UtcNow.AddHours(-23));

        // QuitRequested is cleared by hand so the next path's quit can be seen; nothing is
        // relaunched between the paths.
        EngineLoop.QuitRequested = false;
        Commands.Run("SingleMgr.GameFinishOnly");       // ends without saving
        Assert.True(EngineLoop.QuitRequested);
        // Still a day old: GameFinishOnly wrote nothing over the earlier save.
        Assert.True(saved() < DateTime.UtcNow.AddHours(-23));

        EngineLoop.QuitRequested = false;
        Commands.Run("SingleMgr.GameFinish");           // saves on the device, then ends
        // GameFinish quits on a later frame, so this runs frames until the request appears.
        Assert.True(RunUntil(() => EngineLoop.QuitRequested, 2));
        Assert.True(saved() > DateTime.UtcNow.AddMinutes(-1));

        EngineLoop.QuitRequested = false;
        int svsaves = Count("user/save");
        Commands.Run("SingleMgr.GameFinishSvSave");     // saves on the server too, and ends on its answer
        // Checked before any frame runs, so the toast is shown by the call itself.
        Assert.Contains("GameUIMgr/ppToastTop/txtMsg: Saving...", Screen());
        Assert.True(RunUntil(() => EngineLoop.QuitRequested, 10));
        // Exactly one more user/save: the quit followed that single request's answer.
        Assert.Equal(svsaves + 1, Count("user/save"));
    }
}
