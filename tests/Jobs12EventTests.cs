using System;
using System.Linq;
using System.Numerics;
using GameHost;
using GameServer;
using TorbeLor;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;

// The events screen (J27-J33) played the way the host plays it, on the server stand-in's running events (sysEvent ids 4-7).
public class Jobs12EventTests : GameTest
{
    /// <summary>
    /// xUnit builds a new instance for every test, so this runs before each one.
    /// </summary>
    public Jobs12EventTests()
    {
        LogIn();
        Boot.Run(1);
        // Zeroing first makes Cover read the raw CoverCnt, which then becomes the baseline;
        // otherwise the previous test's baseline would be subtracted. If CoverCnt is 2 after
        // login, the baseline is 2 and Cover later reads 0 once only those two holds remain.
        s_Cover0 = 0;
        s_Cover0 = Cover;
    }

    static Slot Account { get { return Boot.Server.State.Current; } }

    /// <summary>
    /// Takes the first EventMgr the engine finds.
    /// </summary>
    static EventMgr Ev { get { return EngineLoop.FindAll<EventMgr>()[0]; } }

    // Holds of the screen cover beyond those held once play has started.
    static int s_Cover0;
    /// <summary>
    /// A value of 0 means every hold taken during the test has been released.
    /// </summary>
    static int Cover { get { return Get<int>(typeof(CoverCamera), "CoverCnt") - s_Cover0; } }

    static T[] Live<T>() where T : Component
    {
        // Inactive objects are left out, so counts and Single lookups only see what is shown.
        return EngineLoop.FindAll<T>().Where(c => c.gameObject.activeInHierarchy).ToArray();
    }

    // The events menu, then the tab of that event key (tabs follow the keys 0..7).
    static void OpenTab(int key)
    {
        Commands.Run("EventMgr.OpenEvent");
        // One frame lets the menu build its tabs before tabEvent is indexed by key; a key outside
        // the array's range throws.
        Boot.Run(1);
        Get<EventTab[]>(Ev, "tabEvent")[key].BtnOpenEvent();
        Boot.Run(1);
    }

    // ---- J27 ----

    [Fact]
    public void J27_EventListShowsEachEventAndOpensIt()
    {
        Commands.Run("EventMgr.OpenEvent");
        // The tabs fill only after the event data arrives, so this waits until tab 7's title is
        // shown before reading the screen once for the rest.
        Assert.True(RunUntil(() => Screen().Contains("EventMgr/canvasUI/tabEvent7/txtTabTitle: Raise event"), 5), "tabs not filled");
        string screen = Screen();
        Assert.Contains("EventMgr/canvasUI/tabEvent5/txtTabTitle: Hottime event", screen);
        Assert.Contains("EventMgr/canvasUI/tabEvent4/bgDoubleTime/txtTabLimitShopTime: Shop period : ", screen);
        EventTab[] tabs = Get<EventTab[]>(Ev, "tabEvent");
        // One active tab per key, 0 through 7.
        Assert.Equal(8, tabs.Count(t => t.gameObject.activeSelf));
        // The picture comes from the asset host (event/<path>).
        Assert.Equal("event4", Get<Image>(tabs[4], "imgEvent").sprite.name);
        // The sprite's name matches the last part of the asset request path.
        Assert.Contains(Boot.Server.Received, r => r.Path == "/cdn/event/event4");

        // An event shown in the popup: its texts and panel; closing hides it.
        tabs[5].BtnOpenEvent();
        Boot.Run(1);
        Assert.Contains("EventMgr/eventPopUp/bg (1)/txtTabTitle: Hottime event", Screen());
        Assert.True(Get<GameObject>(Ev, "canvasHotTimeUI").activeInHierarchy);
        // The popup is hidden at once, without running a frame.
        Ev.CloseEventWindow();
        Assert.False(Get<RectTransform>(Ev, "eventPopUp").gameObject.activeSelf);

        // The pass and shop events open those screens and close the events menu.
        tabs[0].BtnOpenEvent();
        Boot.Run(1);
        Assert.True(Get<Canvas>(EngineLoop.FindAll<PassMgr>()[0], "canvasUI").enabled, "pass not opened");
        Assert.False(Get<Canvas>(Ev, "canvasUI").enabled);
        // The pass screen closed the events menu, so it is closed here and OpenTab reopens the
        // menu before tab 1 leads to the shop.
        Commands.Run("PassMgr.ClosePass");
        OpenTab(1);
        Assert.True(Get<Canvas>(EngineLoop.FindAll<ShopMgr>()[0], "canvasUI").enabled, "shop not opened");
        Assert.Empty(EngineLoop.LoggedExceptions);
    }

    // ---- J28 ----

    [Fact]
    public void J28_GrowthMissionClaimsOneThenTheDay()
    {
        // The client's totals are raised before the tab opens, so the quest cells are built
        // already claimable.
        cTotalRecord record = Get<cTotalRecord>(typeof(DataHandler), "PlayerTotalRecord");
        record.monsterKill = 10;        // quest 2: 10 monsters; quest 3: 1 minute played
        record.playTime = 1;
        int dia = DataHandler.Goods.diaFree;
        OpenTab(3);
        // Single throws unless exactly one live cell carries quest 2.
        EScrQuest cell = Live<EScrQuest>().Single(c => Get<int>(c, "itemID") == 2);
        Assert.True(Get<Button>(cell, "btnGet").interactable);
        Assert.False(Get<Button>(Live<EScrQuest>().Single(c => Get<int>(c, "itemID") == 4), "btnGet").interactable);   // stage 1-2 not cleared

        cell.OnBtnGet();
        // A cond of 2 is the claimed state the client waits for; claiming quest 2 also adds 50
        // free diamonds, checked below.
        Assert.True(RunUntil(() => DataHandler.GetPlayEventQuestPlay(2).cond == 2, 5), "event/mission not applied");
        Assert.Equal(1, Count("event/mission"));
        Assert.Equal(dia + 50, DataHandler.Goods.diaFree);
        Assert.Contains("escrEventQuest/scroller/Container/Cell0000/btnGet/txt: Done", Screen());
        Assert.Contains("PanelDayMission/sldClearRate/txtValue: 1/6", Screen());

        // The day's all: what is left claimable (quest 3), in one request.
        Ev.ClearGrowMissionQuestAll();
        Assert.True(RunUntil(() => DataHandler.GetPlayEventQuestPlay(3).cond == 2, 5), "event/missionAll not applied");
        Assert.Equal(1, Count("event/missionAll"));
        Assert.Equal(2, Account.Play.playQuestEvent[2].cond);
        Assert.Equal(0, Account.Play.playQuestEvent[3].cond);
        // Neither request left the screen cover held.
        Assert.Equal(0, Cover);
        Assert.Empty(EngineLoop.LoggedExceptions);
    }

    [Fact]
    public void GrowthMission_NothingClaimableSendsNothingAndLeavesTheScreenFree_LockedDaysIgnoreTheTap()
    {
        // Nothing is claimable on a fresh account, so claim-all must neither send a request nor
        // hold the cover.
        OpenTab(3);
        Ev.ClearGrowMissionQuestAll();
        Boot.Run(1);
        Assert.Equal(0, Count("event/missionAll"));
        Assert.Equal(0, Cover);     // was held for good (EventMgr.cs:1056)

        Ev.BtnDayPanel(2);          // attendance day 1: day 2 locked
        // The tap on day 2 is ignored: SelectDay stays at 1 and day 2's lock, at index 1, stays
        // shown.
        Assert.Equal(1, Get<int>(Ev, "SelectDay"));
        Assert.True(Get<GameObject[]>(Ev, "dayLock")[1].activeSelf);
    }

    // ---- J29 ----

    [Fact]
    public void J29_TradeBuysTheCountPickedWithEventItems()
    {
        // Trade tab; the account starts with 100 event items, shown in the goods icon.
        OpenTab(4);
        Assert.Contains("txtGoodsIcon: 100", Screen());
        EscrExchangePanel gold = Live<EscrExchangePanel>().First();     // reward 1: 10000 gold for 10 items, 5 at most
        gold.PressButton();
        Commands.Run("IVPpItemBuyCount.BtnAddPressed");
        Commands.Run("IVPpItemBuyCount.BtnAddPressed");
        // The picker starts at 1, and two add presses make 3.
        Assert.Contains("GameUIMgr/ppItemBuyCount/txtCount: 3", Screen());
        Commands.Run("IVPpItemBuyCount.BtnYesPressed");
        // Three buys at 10 items each spend 30, so 100 becomes 70; the row shows 2 left of its
        // limit of 5.
        Assert.True(RunUntil(() => DataHandler.GetPlayEventTrade().item == 70, 5), "event/trade not applied");
        Assert.Equal(70, Account.Play.playEventTrade.item);
        Assert.Equal(3, Account.Play.playEventTrade.rewards[0].buyCnt);
        Assert.Equal(3, DataHandler.GetPlayEventTrade().rewards[0].buyCnt);
        string screen = Screen();
        Assert.Contains("GameUIMgr/ppGoods/", screen);
        Assert.Contains("txtGoodsIcon: 70", screen);
        Assert.Contains("Cell0000/EscrGoodsExchangePanel/txtChangeCount: Left 2/5", screen);
        Assert.Empty(EngineLoop.LoggedExceptions);
    }

    [Fact]
    public void Trade_PickerStopsAtTheLimitLeft_SoldOutAfter_RefusalLeavesItemsAndUnblocks()
    {
        OpenTab(4);
        EscrExchangePanel gold = Live<EscrExchangePanel>().First();
        // Client and server both set to 3 bought. The items would pay for 10, but only 2 remain
        // under the limit, so Max and then Add stop at 2.
        DataHandler.GetPlayEventTrade().rewards[0].buyCnt = Account.Play.playEventTrade.rewards[0].buyCnt = 3;     // 100 items would pay 10, 2 are left of the limit
        gold.PressButton();
        Commands.Run("IVPpItemBuyCount.BtnMaxPressed");
        Commands.Run("IVPpItemBuyCount.BtnAddPressed");
        Assert.Contains("GameUIMgr/ppItemBuyCount/txtCount: 2", Screen());

        // The server has sold none: it takes 2, then the row shows sold out.
        Commands.Run("IVPpItemBuyCount.BtnYesPressed");
        // Two buys at 10 items each: 100 becomes 80. With 5 of 5 bought, the buy button turns off
        // and sold out shows.
        Assert.True(RunUntil(() => DataHandler.GetPlayEventTrade().item == 80, 5), "trade not applied");
        Assert.False(Get<ButtonIV>(gold, "btnBuy").interactable);
        Assert.True(Get<GameObject>(gold, "soldOut").activeSelf);

        // The client thinks 5 are left, the server has sold all 5: refused, nothing spent, and the next trade goes through.
        DataHandler.GetPlayEventTrade().rewards[0].buyCnt = 0;
        gold.PressButton();
        Commands.Run("IVPpItemBuyCount.BtnMaxPressed");
        Commands.Run("IVPpItemBuyCount.BtnYesPressed");
        Boot.Run(2);
        Assert.Equal(80, DataHandler.GetPlayEventTrade().item);
        Assert.Equal(80, Account.Play.playEventTrade.item);
        Assert.Equal(0, Cover);
        // A different row is bought next, to show a refusal leaves nothing held; an item count of
        // 60 shows the server handled it.
        Live<EscrExchangePanel>()[1].PressButton();
        Commands.Run("IVPpItemBuyCount.BtnYesPressed");
        Assert.True(RunUntil(() => DataHandler.GetPlayEventTrade().item == 60, 5), "trade blocked after a refusal");
    }

    // ---- J30 ----

    [Fact]
    public void J30_RouletteStopsOnTheWonSlot_KeepsEachPrize_SpinsN_ThenTakesTheCountReward()
    {
        // Slot 3 becomes the only one with a nonzero count, so the server always answers slot 3.
        foreach (nRewardLimit p in Boot.Server.State.System.sysEventRoulette.props) p.cnt = 0;
        Boot.Server.State.System.sysEventRoulette.props[3].cnt = 1;     // every spin lands on slot 3
        OpenTab(6);
        Assert.Contains("groupRight/btnRoulette10/txt: Spin x30", Screen());
        Ev.BtnRouletteOne();
        Assert.True(RunUntil(() => Count("event/roulette/1") == 1 && Cover == 0, 8), "spin did not end");
        Transform wheel = Get<Image>(Ev, "imgRoulettePanel").transform;
        // Slot 3 at 45 degrees a slot is 135; Repeat folds the angle into 0..360, compared to one
        // decimal place.
        Assert.Equal(3 * 45f, Mathf.Repeat(wheel.eulerAngles.z, 360f), 1);
        Assert.Equal(290, DataHandler.GetPlayEventRoulette().item);
        Assert.Contains("goCanvasRouletteUI/txtCount: Spins 1/40", Screen());

        Boot.Server.State.System.sysEventRoulette.props[3].cnt = 0;
        Boot.Server.State.System.sysEventRoulette.props[0].cnt = 1;     // the next spins land on slot 0, gold 10,000
        BigInteger gold = DataHandler.Goods.gold;
        // Each spin waits for its request and for the cover to be released, so spins never
        // overlap.
        for (int i = 2; i <= 20; i++)
        {
            Ev.BtnRouletteOne();
            Assert.True(RunUntil(() => Count("event/roulette/1") == i && Cover == 0, 8), "spin " + i + " did not end");
        }
        // 19 spins on slot 0 at 10,000 gold each; >= allows battle gold that came in between.
        Assert.True(DataHandler.Goods.gold >= gold + 19 * 10000, "a gold prize was lost");     // the save sent with each spin reaches the server first

        // For example, 195 items gives 19 spins, all sent in one request, which leaves fewer than
        // 10 items.
        int n = DataHandler.GetPlayEventRoulette().item / 10;      // 10 or more: the battle may have dropped some
        Ev.BtnRouletteMulti();
        Assert.True(RunUntil(() => Count("event/roulette/" + n) == 1 && Cover == 0, 8), n + " spins not sent");
        Assert.True(DataHandler.GetPlayEventRoulette().item < 10);
        Assert.False(Get<ButtonIV>(Ev, "btnRoulette1").interactable);
        Assert.True(Get<ButtonIV[]>(Ev, "btnRouletteGet")[0].interactable);     // 30 spins: the 5-spin reward is open

        // Reward button 1 maps to rewards[0], the 5-spin reward.
        Ev.btnRouletteReward(1);
        Assert.True(RunUntil(() => DataHandler.GetPlayEventRoulette().rewards[0].cond > 0, 5), "count reward not taken");
        Assert.True(Get<GameObject[]>(Ev, "goRouletteDones")[0].activeSelf);
        Assert.Equal(1, Account.Play.playEventRoulette.rewards[0].cond);
        Assert.Empty(EngineLoop.LoggedExceptions);
    }

    [Fact]
    public void Roulette_CountRewardNotReachedIsRefusedAndFreesTheScreen()
    {
        OpenTab(6);
        Assert.False(Get<ButtonIV[]>(Ev, "btnRouletteGet")[0].interactable);     // no spin yet
        // The button is off, but calling the handler still sends one request, which the server
        // refuses; the reward stays untaken and the cover is released.
        Ev.btnRouletteReward(1);
        Boot.Run(2);
        Assert.Equal(1, Count("event/roulette"));
        Assert.Equal(0, DataHandler.GetPlayEventRoulette().rewards[0].cond);
        Assert.Equal(0, Cover);
    }

    // ---- J31 ----

    [Fact]
    public void J31_RaiseDrawsOneThenThirtyAndGrows()
    {
        OpenTab(7);
        Assert.Contains("goCanvasRaiseUI/groupLeft/Child3/txt: Get 30", Screen());
        // One draw first, so the 30-draw button then asks for only 29 more: its label reads Get
        // 29.
        Ev.BtnRaise1Button();
        Assert.True(RunUntil(() => Count("event/raise/1") == 1 && Cover == 0, 8), "draw did not end");
        Assert.Equal(1, DataHandler.GetPlayEventRaise().rewards.Sum(r => r.cnt));
        Assert.Contains("goCanvasRaiseUI/txtHave: 290", Screen());
        Assert.Contains("goCanvasRaiseUI/groupLeft/Child3/txt: Get 29", Screen());

        Ev.BtnRaise30Button();
        Assert.True(RunUntil(() => Count("event/raise/29") == 1 && Cover == 0, 8), "29 draws not sent");
        Assert.Equal(30, Account.Play.playEventRaise.rewards.Sum(r => r.cnt));
        // 30 draws at 10 items each is 300 used.
        Assert.Equal(300, DataHandler.GetPlayEventRaise().itemUsed);
        Assert.Equal("raise2", Get<Image>(Ev, "imgRaiseFront").sprite.name);    // 30 draws / 10 a stage: the last stage
        // 180 prizes in the system table minus 30 drawn leaves 150.
        int left = 180 - 30;
        Assert.Equal(left, DataHandler.GetSysEventRaise().rewards.Sum(r => r.cnt) - DataHandler.GetPlayEventRaise().rewards.Sum(r => r.cnt));

        // After a language change the list is rebuilt with the same rows, none added.
        int rows = Live<EScrEventRaise>().Length;
        Ev.CloseEventWindow();
        foreach (string line in new[] { "SettingMgr.OpenSetting", "SettingMgr.OpenLang", "SettingMgr.BtnLangKo", "SettingMgr.BtnLangApply" }) Commands.Run(line);
        Boot.Run(1);
        Commands.Run("SettingMgr.CloseSetting");
        OpenTab(7);
        Assert.Equal(rows, Live<EScrEventRaise>().Length);
        Assert.Empty(EngineLoop.LoggedExceptions);
    }

    [Fact]
    public void Raise_ThirtyRefusedWithFewerThanTenPrizesLeft()
    {
        nRewardLimit[] sys = DataHandler.GetSysEventRaise().rewards;
        // Every client draw count is set to its limit except the first row, which is 5 short, so
        // only 5 prizes are left and a 30-draw is stopped before any request.
        for (int i = 0; i < sys.Length; i++) DataHandler.GetPlayEventRaise().rewards[i].cnt = sys[i].cnt - (i == 0 ? 5 : 0);
        OpenTab(7);
        Ev.BtnRaise30Button();
        Boot.Run(1);
        Assert.Equal(0, Boot.Server.Received.Count(r => r.Path.Contains("/event/raise/")));
        Assert.Contains("Not enough event items.", Screen());
        Assert.Equal(0, Cover);
    }

    // ---- J32 ----

    [Fact]
    public void J32_OneTimeRewardIsSentByMailOnce()
    {
        // The HUD badge for the one-time reward shows before it is taken.
        Assert.True(Get<GameObject>(EngineLoop.FindAll<GameUIMgr>()[0], "goRewardEvent").activeSelf);
        Ev.btnOpenRewardEvent();
        Assert.Contains("EventMgr/rewardCanvas/RewardText/txt0:  - Diamond x300", Screen());
        Ev.btnGetEventReward();
        // sid becoming 1 marks the reward as taken in the client; the server also files a mail
        // with id event-reward.
        Assert.True(RunUntil(() => DataHandler.GetPlayRewardEvent().sid == 1, 5), "event/reward not applied");
        Assert.Contains("GameUIMgr/pp1Button/txtMsg: Purchase complete. Your items were sent by mail.", Screen());
        Assert.False(Get<Canvas>(Ev, "rewardCanvas").enabled);
        Assert.False(Get<GameObject>(EngineLoop.FindAll<GameUIMgr>()[0], "goRewardEvent").activeSelf);
        Assert.Contains(Account.Mails, m => m.id == "event-reward");

        Ev.btnGetEventReward();     // taken: no second request
        Boot.Run(1);
        Assert.Equal(1, Count("event/reward"));
        Assert.Equal(0, Cover);

        // An event begun on the 20th that ends in 10 to 11 days shows that much time left.
        Boot.Server.State.System.sysEventReward.startAt = new DateTime(2026, 1, 20);
        Boot.Server.State.System.sysEventReward.endAt = DateTime.UtcNow.Date.AddDays(11);
        Relaunch();
        LogIn();
        Ev.btnOpenRewardEvent();
        Assert.Contains("EventMgr/rewardCanvas/txtDue: 10d ", Screen());
    }

    // ---- J33 ----

    [Fact]
    public void J33_HotTimeShowsItsTimerAndMultiplierOnlyInItsWindow()
    {
        // The client's own hot time record is edited, and HotTimeTimerSet is called to re-evaluate
        // it.
        dEvent hot = DataHandler.GetEventByKind(eEventMoveType.Hottime);
        GameObject hud = Get<GameObject>(EngineLoop.FindAll<GameUIMgr>()[0], "goHotTime");
        hot.startTime = hot.endTime = TimeSpan.Zero;      // an empty window: off all day
        EventMgr.HotTimeTimerSet();
        Assert.False(hud.activeSelf);
        // The gold rate with hot time off, the base for both comparisons below.
        float off = BuffMgr.Instance.GetGoldDropRate();

        // A window from 00:00 to 23:59:59 contains the current time, so the HUD turns on and the
        // gold rate is 1.5 times the base.
        hot.endTime = new TimeSpan(23, 59, 59);
        EventMgr.HotTimeTimerSet();
        Assert.True(hud.activeSelf);
        Assert.Equal(off * 1.5f, BuffMgr.Instance.GetGoldDropRate(), 3);
        // A second and a half lets the timer write its text.
        Boot.Run(1.5f);
        Assert.NotEmpty(Get<TMPro.TextMeshProUGUI>(EngineLoop.FindAll<GameUIMgr>()[0], "txtHotTime").text);

        // The HUD's hot time opens its panel with the rates.
        EventMgr.HotTimeLeftDownOpen();
        Boot.Run(1);
        string screen = Screen();
        Assert.Contains("EventMgr/eventPopUp/bg (1)/txtTabTitle: Hottime event", screen);
        Assert.Contains("EventMgr/eventPopUp/canvasHotTimeUI/hotTimeBox1/txtMultiful: x 1.5", screen);

        // The window ends: the game clock's minute check turns it off.
        Set(Ev, "endDay", DateTime.Now.AddSeconds(-1));
        Boot.Run(61);
        Assert.False(hud.activeSelf);
        Assert.DoesNotContain("txtHotTime:", Screen());
        Assert.Equal(off, BuffMgr.Instance.GetGoldDropRate(), 3);
        Assert.Empty(EngineLoop.LoggedExceptions);
    }
}
