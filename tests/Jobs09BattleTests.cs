using System;
using System.Linq;
using BigInteger = System.Numerics.BigInteger;
using GameHost;
using GameServer;
using UnityEngine;
using UnityStandIn;
using Xunit;

// Battle jobs (J07-J14, and J06's rules) played the way the host plays them: its scene builders and loop, the server stand-in in-process, a fresh save folder.
public class Jobs09BattleTests : GameTest
{
    public Jobs09BattleTests() { Step = 0.1f; }

    static AccountSeed Seed { get { return Boot.Server.State.Seed; } }

    static BattleMgr Battle { get { return UnityEngine.Object.FindObjectOfType<BattleMgr>(); } }

    static bool FailOpen { get { return ((Canvas)Get(Battle, "canvasStageFail")).enabled; } }

    // J06's rules: a first clear pays the next stage's area gold and exp at the buff rates (as the success window shows),
    // the levels gained give as many level points, and user/stage reports the clear; the stage change does not play the area change.
    [Fact]
    public void J06_AFirstClearPaysAreaGoldAndExpAtBuffRatesAndReportsTheClear()
    {
        LogIn();
        BigInteger gold = DataHandler.Goods.gold;
        int lv = DataHandler.PlayData.playerLv, points = DataHandler.Goods.point;
        GameObject cover = ((Component)Get(Battle, "imgBattleCover")).gameObject;
        bool covered = false;
        Assert.True(RunUntil(() => { covered |= DataHandler.PlayData.clearStage == 101 && cover.activeSelf; return DataHandler.PlayData.curStage == 102 && DataHandler.Goods.gold != gold; }, 400), "stage 1-1 not cleared and paid");
        TorbeLor.dArea area = DataHandler.GetArea(102);
        BigInteger paid = area.gold * (BigInteger)BuffMgr.Instance.GetGoldDropRate() / 1000000;
        Assert.True(BuffMgr.Instance.GetGoldDropRate() > 1000000f, "no gold buff to apply");
        Assert.Equal(gold + paid, DataHandler.Goods.gold);
        Assert.True(DataHandler.PlayData.playerLv > lv, "no level-up");
        Assert.Equal(points + DataHandler.PlayData.playerLv - lv, DataHandler.Goods.point);
        Assert.Contains("GameUIMgr/txtLvPoint: " + DataHandler.Goods.point, Screen());
        Assert.Contains(Boot.Server.Received, r => r.Path.EndsWith("user/stage") && r.Body.Contains("\"curStage\":101") && r.Body.Contains("\"clearStage\":101") && r.Body.Contains("\"isClear\":true"));
        GoodsItem[] window = (GoodsItem[])Get(Battle, "stageSuccessGoodsItem");
        Assert.Equal(FormatString.BigIntString1(paid), ((TMPro.TMP_Text)Get(window[0], "txtCount")).text);
        Assert.Equal(FormatString.BigIntString1(area.exp * (BigInteger)BuffMgr.Instance.GetExpDropRate() / 1000000), ((TMPro.TMP_Text)Get(window[1], "txtCount")).text);
        Boot.Run(3);
        Assert.False(covered, "a stage change within the area played the area change");
        Assert.Contains("BattleMgr/trfStageInfo/txtStage: 1-2", Screen());
        Assert.Contains("GameUIMgr/txtGold: " + DataHandler.Goods.gold.ToString("#,0"), Screen());
    }

    // J07: the hero dies at 10-1 → back one stage, across the area (9-50), the fail scroll opens, repeat is set; the scroll then closes.
    [Fact]
    public void J07_LosingStepsBackAStageAndShowsTheFailScroll()
    {
        Seed.clearStage = 1000;
        Seed.curStage = 1001;
        LogIn();
        Assert.True(RunUntil(() => FailOpen, 120), "the fail scroll did not open");
        Assert.Equal(950, DataHandler.PlayData.curStage);
        Assert.True(DataHandler.PlayData.stageRepeat);
        string screen = Screen();
        Assert.Contains("BattleMgr/canvasStageFail/txtFailed: ", screen);
        Assert.Contains("BattleMgr/txtRetry: Repeat", screen);
        Assert.True(RunUntil(() => !FailOpen, 10), "the fail scroll did not close");
        Assert.Contains("BattleMgr/trfStageInfo/txtStage: 9-50", Screen());
        Assert.Empty(EngineLoop.LoggedExceptions);
    }

    // J07's time-out: the clock runs out → the stage is lost as by a death; 1-1 is the floor.
    [Fact]
    public void J07_TimeOutLosesTheStageAndStage1_1StaysPut()
    {
        Boot.Server.State.System.constData.stageTimeout = 8;
        LogIn();
        Assert.True(RunUntil(() => FailOpen, 30), "no time-out");
        Assert.Equal(101, DataHandler.PlayData.curStage);
        Assert.Equal(0, DataHandler.PlayData.clearStage);
    }

    // J08: repeat on → toast, saved; a clear then keeps the stage, and a clear already made sends no user/stage; off → advancing.
    [Fact]
    public void J08_RepeatKeepsTheStageAndIsSaved()
    {
        Seed.clearStage = 101;
        LogIn();
        Commands.Run("BattleMgr.BtnRetry");
        Boot.Run(0.2f);
        Assert.Contains("GameUIMgr/ppToast/txtMsg: Repeating this stage.", Screen());
        Assert.Contains("BattleMgr/txtRetry: Repeat", Screen());
        Assert.True(ES3.Load<TorbeLor.cPlayData>("PlayDatas1", "pd.es3").stageRepeat);
        BigInteger gold = DataHandler.Goods.gold;
        Assert.True(RunUntil(() => DataHandler.Goods.gold != gold, 400), "stage not cleared");
        Assert.Equal(101, DataHandler.PlayData.curStage);
        Assert.DoesNotContain(Boot.Server.Received, r => r.Path.EndsWith("user/stage"));
        Commands.Run("BattleMgr.BtnRetry");
        Boot.Run(0.2f);
        Assert.Contains("GameUIMgr/ppToast/txtMsg: Advancing to the next stage.", Screen());
        Assert.False(ES3.Load<TorbeLor.cPlayData>("PlayDatas1", "pd.es3").stageRepeat);
    }

    // J09: with auto off a skill waits for its button; the tap casts it (its object plays, the cooldown restarts); auto casts it unasked;
    // a preset switch is saved and empties the buttons, and an index past the presets wraps to the first.
    [Fact]
    public void J09_SkillsCastByButtonAndAutoAndPresetsSwitch()
    {
        Seed.skillPreset = new[] { 1, -1, -1, -1 };
        LogIn();
        GameObject skill = ((System.Collections.Generic.Dictionary<int, IVSkill>)Get(Battle, "dicIvSkill"))[1].gameObject;
        Commands.Run("BattleMgr.OnOffAuto");
        Assert.False(BattleMgr.GetAuto());
        Assert.True(RunUntil(() => !Screen().Contains("btnSkill0/txtSec"), 6), "the cooldown did not end");
        Boot.Run(2);
        Assert.False(skill.activeSelf, "cast without a tap");
        Commands.Run("BattleMgr.UseButtonSkill 0");
        Commands.Run("BattleMgr.UseButtonSkill 1");     // an empty slot: ignored
        Assert.True(RunUntil(() => skill.activeSelf, 1), "the skill was not cast");
        Assert.Contains("BattleMgr/trfRB/btnSkill0/txtSec: 5", Screen());
        Assert.True(RunUntil(() => !skill.activeSelf, 2), "the skill did not end");
        Commands.Run("BattleMgr.OnOffAuto");
        Assert.True(RunUntil(() => skill.activeSelf, 6), "auto did not cast the skill");
        Commands.Run("BattleMgr.ChangeSkillPreset 1");
        Assert.Equal(1, ES3.Load<TorbeLor.cPlayData>("PlayDatas1", "pd.es3").usePreset);
        Assert.DoesNotContain("btnSkill0/txtSec", Screen());
        Commands.Run("BattleMgr.ChangeSkillPreset 6");
        Assert.Equal(0, DataHandler.PlayData.usePreset);
        Assert.Contains("BattleMgr/trfRB/btnSkill0/txtSec: ", Screen());
        Assert.Empty(EngineLoop.LoggedExceptions);
    }

    // J10: a drag shows the pad, its stick held within 82 units of where the finger went down, and walks the hero that way each frame; lifting the finger stops it.
    [Fact]
    public void J10_DraggingThePadMovesTheHero()
    {
        LogIn();
        Transform hero = ((Component)Get(Battle, "ivChar")).transform;
        VirtualPad pad = UnityEngine.Object.FindObjectOfType<VirtualPad>();
        Commands.Run("VirtualPad.OnPointerDown 500,300");
        Commands.Run("VirtualPad.OnDrag 380,300");
        Assert.True(((UnityEngine.UI.Image)Get(pad, "Controller")).enabled);
        Assert.Equal(new Vector2(418, 300), ((UnityEngine.UI.Image)Get(pad, "stick")).rectTransform.anchoredPosition);
        float x = hero.position.x;
        Boot.Run(0.5f);
        Assert.True(hero.position.x < x - 0.5f, "the hero did not walk left: " + x + " -> " + hero.position.x);
        Commands.Run("VirtualPad.OnPointerUp 380,300");
        Assert.False(((UnityEngine.UI.Image)Get(pad, "Controller")).enabled);
        Assert.False(VirtualPad.isTouchScreen());
    }

    static GameObject Unlock(int i) { return ((GameObject[])Get(Battle, "canvasStageUnlock"))[i]; }

    // J11: the dungeons open at the stages of their data (gold at 1-2, then the enhance stone dungeon): the first clear (1-1) opens
    // nothing and shows no popup; each opening clear shows its content's popup; Close only hides it, Go hides it and opens that dungeon's screen.
    [Fact]
    public void J11_TheUnlockPopupClosesOrGoesToTheContent()
    {
        TorbeLor.nSystemData sys = Boot.Server.State.System;
        int gold = sys.sysDgGold.openStage, stone = sys.sysDgReinStone.openStage;
        Assert.True(101 < gold && gold < stone && stone < 150, "the data opens no dungeon early in area 1");
        for (int k = 0; k < stone - 100; k++) sys.sysArea[k].wave = 1;    // short stages, so a fresh hero clears them
        LogIn();
        Assert.True(RunUntil(() => DataHandler.PlayData.curStage == 102 && !BattleMgr.doNotInterupt, 400), "stage 1-1 not cleared");
        Assert.DoesNotContain((GameObject[])Get(Battle, "canvasStageUnlock"), go => go.activeSelf);
        Assert.True(RunUntil(() => Unlock(0).activeSelf, 400), "no gold dungeon popup");
        Assert.Equal(gold, DataHandler.PlayData.clearStage);
        Assert.Contains("BattleMgr/canvasStageUnlock0/txtTitle: Gold dungeon unlocked", Screen());
        Commands.Run("BattleMgr.ContentUnlockClose 0");
        Assert.False(Unlock(0).activeSelf);
        Assert.DoesNotContain("DungeonMgr/goPanel/txtTitle", Screen());
        Assert.True(RunUntil(() => Unlock(1).activeSelf, 400), "no enhance stone dungeon popup");
        Assert.Equal(stone, DataHandler.PlayData.clearStage);
        Commands.Run("BattleMgr.ContentUnlockGoto 1");
        Assert.False(Unlock(1).activeSelf);
        Assert.Contains("DungeonMgr/goPanel/txtTitle: Enhance stone dungeon", Screen());
    }

    // J11's limit: a first clear past every content's opening stage (the dungeons' from their data) shows no popup, and the checks stop for good.
    [Fact]
    public void J11_PastEveryOpeningStageNoPopupShows()
    {
        Boot.Server.State.System.constData.gearAccOpenStage = 50;
        Boot.Server.State.System.constData.gearTreasureOpenStage = 50;
        Seed.clearStage = Jobs21DungeonTests.LastOpenStage;
        Seed.curStage = Seed.clearStage + 1;
        Boot.Server.State.System.sysArea[Seed.curStage - 101].wave = 1;
        LogIn();
        Assert.True(RunUntil(() => DataHandler.PlayData.curStage == Seed.curStage + 1, 400), "the stage was not cleared");
        Boot.Run(5);
        Assert.DoesNotContain((GameObject[])Get(Battle, "canvasStageUnlock"), go => go.activeSelf);
        Assert.True((bool)Get(Battle, "doNotUnlockCheck"));
    }

    static EScrStage StageCell(int i) { return (EScrStage)EngineLoop.FindAll(typeof(EScrStage), false).First(c => c.name == "Cell000" + i); }

    // J12: with 1-5 cleared, the list shows stages up to 1-6 open and 1-7 locked; a cell's info previews its rewards at the buff rates;
    // Move closes the screen and plays the chosen stage; a second move within 3 s is refused, and a stage past the highest cleared stays refused.
    [Fact]
    public void J12_StageSelectPreviewsAndMovesUpToTheHighestCleared()
    {
        Seed.clearStage = 105;
        Seed.curStage = 106;
        LogIn();
        Assert.True(RunUntil(() => !BattleMgr.doNotInterupt, 10), "the stage did not start");
        Commands.Run("StageMgr.OpenStage");
        Boot.Run(0.5f);
        string screen = Screen();
        Assert.Contains("StageMgr/canvasUI/areabg/txtArea: Area 1", screen);
        Assert.Contains("Cell0005/Unlock/txtLevel: Stage 6", screen);
        Assert.Contains("Cell0006/Lock/UnlockCondition: ", screen);
        StageCell(2).OnInfoSelect();
        BigInteger gold = DataHandler.GetArea(103).gold * (BigInteger)BuffMgr.Instance.GetGoldDropRate() / 1000000;
        Assert.Contains("StageMgr/canvasUI/rewardListItem0/txtCount: " + FormatString.BigIntString1(gold), Screen());
        StageCell(2).OnBtnSelect();
        Assert.Equal(103, DataHandler.PlayData.curStage);
        Assert.DoesNotContain("StageMgr/canvasUI/", Screen());
        Commands.Run("StageMgr.OpenStage");
        StageCell(3).OnBtnSelect();                     // within the 3 s cooldown
        Assert.Equal(103, DataHandler.PlayData.curStage);
        Boot.Run(4);
        Assert.Contains("BattleMgr/trfStageInfo/txtStage: 1-3", Screen());
        StageCell(7).OnBtnSelect();                     // 1-8: not yet open
        Assert.Equal(103, DataHandler.PlayData.curStage);
        Commands.Run("StageMgr.BtnNextArea");
        Assert.Contains("StageMgr/canvasUI/areabg/txtArea: Area 2", Screen());
        Commands.Run("StageMgr.CloseStage");
        Assert.DoesNotContain("StageMgr/canvasUI/", Screen());
        Assert.Empty(EngineLoop.LoggedExceptions);
    }

    // J13: each zoom tap steps the camera through its three sizes and back, saved; each music tap plays and titles the next track, saved, and after the last track comes the first.
    [Fact]
    public void J13_ZoomAndMusicStepRoundAndAreSaved()
    {
        LogIn();
        Camera cam = (Camera)Get(UnityEngine.Object.FindObjectOfType<IVCameraController>(), "cameraControl");
        int zoom = IVCameraController.SGetZoom();
        float size = cam.orthographicSize;
        Assert.Equal((zoom + 1) % 3, IVCameraController.SChangeZoom());
        Assert.Equal((zoom + 1) % 3, ES3.Load<int>("zoom"));
        Assert.NotEqual(size, cam.orthographicSize);
        IVCameraController.SChangeZoom();
        Assert.Equal(zoom, IVCameraController.SChangeZoom());
        Assert.Equal(size, cam.orthographicSize);
        int first = -1, bgm;
        for (int i = 0; i < 9; i++)
        {
            Assert.True(SoundMgr.SChangeBgm());
            Boot.Run(0.2f);
            bgm = ES3.Load<int>("bgm");
            if (i == 0) first = bgm;
            Assert.Contains("GameUIMgr/txtBgm: Track " + bgm, Screen());
            Assert.Equal("ac" + DataHandler.GetBgmPath(bgm), ((AudioSource)Get(UnityEngine.Object.FindObjectOfType<SoundMgr>(), "asPlayer")).clip.name);
            if (bgm == 1) break;
        }
        Assert.Equal(1, ES3.Load<int>("bgm"));
        Assert.True(first > 1);
    }

    // J14: 300 s without a touch → sleep mode (its screen, sound off); a slide released short of the end snaps back and sleeps on;
    // a slide to the end with the finger down wakes it (screen closed, sound back); with auto sleep off it never sleeps.
    [Fact]
    public void J14_SleepModeAfterIdleAndTheWakeSlider()
    {
        ES3.Save("bgmvol", 0f);     // the player's music is off
        LogIn();
        Assert.True(RunUntil(SleepModeMgr.GetIsSleep, 320), "no sleep after 300 s idle");
        Assert.Contains("SleepModeMgr/canvasUI/SortingCanvas/txtSlide: Slide to wake", Screen());
        Assert.False(SoundMgr.EfcOn);
        const string slider = "SleepModeMgr/canvasUI/SortingCanvas/sldWaken/Child0";
        Commands.Run("SleepModeMgr.OnPointerDown");
        Commands.Run("slide " + slider + " 0.6");
        Commands.Run("SleepModeMgr.OnPointerUp");
        Boot.Run(2);
        Assert.True(SleepModeMgr.GetIsSleep());
        Commands.Run("SleepModeMgr.OnPointerDown");
        Commands.Run("slide " + slider + " 1");
        Commands.Run("SleepModeMgr.OnPointerUp");
        Assert.True(RunUntil(() => !SleepModeMgr.curMgr.canvasUI.enabled, 3), "did not wake");
        Assert.False(SleepModeMgr.GetIsSleep());
        Assert.True(SoundMgr.EfcOn);
        Assert.False(SoundMgr.BgmOn);
        SleepModeMgr.SSetAutoSleep(false);
        Boot.Run(320);
        Assert.False(SleepModeMgr.GetIsSleep());
    }
}
