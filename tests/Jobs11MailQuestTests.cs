using System;
using System.Linq;
using System.Reflection;
using GameHost;
using GameServer;
using UnityStandIn;
using Xunit;

// J21-J26 (mail, attendance, quests, guide mission, notices, goods info), played the way the host plays them.
public class Jobs11MailQuestTests : GameTest
{
    // The mail refresh times are statics a fresh start has due (DataHandler.ResetAll).
    public Jobs11MailQuestTests() { MailDue(); }

    // Whether a request to `path` carried `part` in its body.
    static bool Sent(string path, string part)
    {
        // The path must end with a slash plus `path`, so "quest/daily" matches ".../quest/daily"
        // but not ".../quest/dailyall". The body check is a plain substring match.
        return Boot.Server.Received.Any(r => r.Path.EndsWith("/" + path) && r.Body.Contains(part));
    }

    static Slot Account { get { return Boot.Server.State.Current; } }

    // The 5-minute mail refresh has run out (TimeUtils.Now is the real clock, which `wait` does not move).
    static void MailDue()
    {
        // Both properties are set by reflection to one second in the past, so the next OpenMail
        // fetches mail/info again. A renamed property makes GetProperty return null and the call
        // throws.
        foreach (string p in new[] { "MailRefreshTime", "MailReadRefreshTime" })
            typeof(DataHandler).GetProperty(p).SetValue(null, DateTime.UtcNow.AddSeconds(-1));
    }

    /// <summary>
    /// Returns the first component of type T that FindAll yields with its second argument true. It
    /// throws if there is none.
    /// </summary>
    static T Live<T>() where T : UnityEngine.Component
    {
        return (T)EngineLoop.FindAll(typeof(T), true)[0];
    }

    // A tap on a cell that the host's `Type.Method` cannot single out: the handler on that object, then a few frames.
    static void TapOn(object cell, string method)
    {
        // Only a parameterless instance method can be called this way, because Invoke gets no
        // arguments. A missing method name ends in a null dereference.
        cell.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).Invoke(cell, null);
        Settle();
    }

    // Runs one typed line, then frames until its server answer is handled (these screens hold the cover while they wait).
    static void Tap(string line)
    {
        // The command runs before any frame passes, so its request is sent within the frames
        // Settle then runs.
        Commands.Run(line);
        Settle();
    }

    static void Settle()
    {
        // One short frame runs first so a request started by the tap has raised the cover. Without
        // it, RunUntil could see the cover off at once and return before the answer arrives. With
        // the inherited Step of 0.5 s, the wait is at most 20 steps; its result is not checked, so
        // each test asserts on state afterwards.
        Boot.Run(0.1f);
        RunUntil(() => !CoverCamera.IsOn(), 10);
    }

    // ---- J21 mail ----

    [Fact]
    public void J21_MailListReadOneReadTabAndReadAll()
    {
        LogIn();
        var gold = DataHandler.Goods.gold;
        int dia = DataHandler.Goods.diaFree;
        Tap("MailMgr.OpenMail");
        // The constructor made the list due, so opening the screen fetches it exactly once.
        Assert.Equal(1, Count("mail/info"));
        Assert.Contains("Cell0000/txtTitle: A gift for starting", Screen());
        Assert.Contains("Cell0001/txtTitle: Gear boxes", Screen());

        Tap("EScrMail.BtnSelf");            // the first row: 500 dia and 50,000 gold
        Assert.True(Sent("mail/readone", "welcome"));
        Assert.Equal(dia + 500, DataHandler.Goods.diaFree);
        Assert.InRange(DataHandler.Goods.gold - gold, 50000, 99999);      // once (the idle battle may drop a little gold meanwhile)
        // Of the two starting mails, only the gear boxes remain after the first is read.
        Assert.Equal(1, DataHandler.MailCount);
        string screen = Screen();
        Assert.Contains("GameUIMgr/ppGoods/titlebg/txtTitle: Mail rewards", screen);
        Assert.Contains("GameUIMgr/ppGoods/wrapper/GoodsNameItem0/txtName: Diamond", screen);
        Assert.Contains("Cell0000/txtTitle: Gear boxes", screen);
        Assert.DoesNotContain("A gift for starting", screen);

        // Tab 1 lists mail already read, fetched with mail/past. The read gift shows there with
        // its read mark.
        Tap("MailMgr.TabPress 1");
        Assert.Equal(1, Count("mail/past"));
        Assert.Contains("Cell0000/txtTitle: A gift for starting", Screen());
        Assert.Contains("Cell0000/txtRead: ", Screen());

        Tap("MailMgr.TabPress 0");
        // Taking everything clears both the client's count and the server slot's mail list. The
        // empty-list text then shows.
        Tap("MailMgr.BtnGetAll");
        Assert.Equal(1, Count("mail/readall"));
        Assert.Equal(0, DataHandler.MailCount);
        Assert.Empty(Account.Mails);
        Assert.Contains("MailMgr/canvasUI/txtEmpty: No mail.", Screen());
        Assert.False(CoverCamera.IsOn());
    }

    [Fact]
    public void J21_MailRefreshesAtMostEveryFiveMinutesOrWhenTheCountDiffers()
    {
        LogIn();
        Tap("MailMgr.OpenMail");
        Tap("MailMgr.CloseMail");
        Tap("MailMgr.OpenMail");
        // The second open reuses the held list because the refresh time is not yet due and the
        // count still matches.
        Assert.Equal(1, Count("mail/info"));      // within 5 minutes: the held list
        Tap("MailMgr.CloseMail");
        MailDue();
        Tap("MailMgr.OpenMail");
        // Making the times due again forces a new fetch even though nothing else changed.
        Assert.Equal(2, Count("mail/info"));
        Tap("MailMgr.CloseMail");
        MailMgr.SAddMailCount();                 // a mail came (a purchase): the count no longer matches the list
        Tap("MailMgr.OpenMail");
        Assert.Equal(3, Count("mail/info"));
    }

    [Fact]
    public void J21_MailReadRefusedOrExpiredOrNoneLeavesGoodsAndReleasesTheCover()
    {
        LogIn();
        Tap("MailMgr.OpenMail");
        int dia = DataHandler.Goods.diaFree;
        // Only the server copy is removed, so the client still shows and taps the first row.
        Account.Mails.RemoveAt(0);              // read on another device meanwhile: the server refuses it
        Tap("EScrMail.BtnSelf");
        Assert.Equal(1, Count("mail/readone"));
        // A refused read grants nothing, and the cover still comes off.
        Assert.Equal(dia, DataHandler.Goods.diaFree);
        Assert.False(CoverCamera.IsOn());

        DataHandler.GetMails()[0].endAt = DateTime.UtcNow.AddSeconds(-1);     // expired: pruned, not sent
        Tap("EScrMail.BtnSelf");
        Assert.Equal(1, Count("mail/readone"));
        // The expired mail is dropped from the client list without a readone request, so the count
        // stays at one.
        Assert.Single(DataHandler.GetMails());
        Assert.DoesNotContain("A gift for starting", Screen());

        foreach (TorbeLor.dMail m in DataHandler.GetMails()) m.endAt = DateTime.UtcNow.AddSeconds(-1);
        // All remaining mail is expired, so GetAll finds nothing to take and sends no readall.
        Tap("MailMgr.BtnGetAll");               // nothing left to take: a message, no request
        Assert.Equal(0, Count("mail/readall"));
        Assert.Contains("No mail to receive", Screen());
        Assert.False(CoverCamera.IsOn());
    }

    // ---- J22 attendance ----

    [Fact]
    public void J22_AttendanceBoardAtStartClaimTodayAndASecondClaimRefused()
    {
        LogIn();
        // Type 2 is the repeat board, requested during login without any tap.
        Assert.True(Sent("attend/info", "\"attendType\":2"));      // fetched at game start
        AttendMgr attend = Live<AttendMgr>();
        Assert.True(Get<UnityEngine.GameObject>(attend, "attendBedge").activeSelf);
        Tap("AttendMgr.OpenAttendRepeat");
        // The repeat board has 14 day cells; the fourteenth is named with the index 13.
        Assert.Contains("attendanceBox/GoodsItemAttent/txtDay: Day 1", Screen());
        Assert.Contains("attendanceBox/GoodsItemAttent (13)/txtDay: Day 14", Screen());

        int dia = DataHandler.Goods.diaFree;
        GoodsAttendItem day1 = Get<GoodsAttendItem[]>(attend, "attendList")[0];
        // The day cells are picked by field rather than by a command line, because the host's
        // command cannot tell the cells apart.
        TapOn(day1, "CheckAttend");
        Assert.True(Sent("attend/get", "\"attendType\":2"));
        Assert.Equal(dia + 50, DataHandler.Goods.diaFree);
        Assert.Contains("GameUIMgr/ppGoods/wrapper/GoodsNameItem0/txtName: Diamond", Screen());
        Assert.False(day1.GetBadge());
        Assert.False(Get<UnityEngine.GameObject>(attend, "attendBedge").activeSelf);
        // The server records day 1 on the second attend entry, which the test reads as the repeat
        // board's.
        Assert.Equal(1, Account.Attends[1].day);

        TapOn(day1, "CheckAttend");             // the same day again: refused, nothing granted
        // The second claim still reaches the server, where it is refused, so the request count
        // rises to 2 with no change in goods or day.
        Assert.Equal(2, Count("attend/get"));
        Assert.Equal(dia + 50, DataHandler.Goods.diaFree);
        Assert.Equal(1, Account.Attends[1].day);
        Assert.False(CoverCamera.IsOn());
        Tap("AttendMgr.CloseAttendRepeat");
        Assert.DoesNotContain("canvasAttendRepeatUI/txtT", Screen());
    }

    [Fact]
    public void J22_EventSevenAndTenDayBoardsAndANewDaysGoldCountedOnce()
    {
        LogIn();
        AttendMgr attend = Live<AttendMgr>();
        Tap("AttendMgr.OpenAttendSeven");
        // Opening the seven-day board fetches type 3 on demand, unlike the repeat board.
        Assert.True(Sent("attend/info", "\"attendType\":3"));
        Assert.Contains("canvasAttendSevenUI/attendBox/GoodsItemEventAttent (6)/txtDay: Day 7", Screen());
        int dia = DataHandler.Goods.diaFree;
        TapOn(Get<GoodsAttendItem[]>(attend, "attendListSeven")[0], "CheckAttend");
        Assert.True(Sent("attend/get", "\"attendType\":3"));
        Assert.Equal(dia + 50, DataHandler.Goods.diaFree);
        Tap("AttendMgr.CloseAttendSeven");

        Tap("AttendMgr.OpenAttendTen");
        Assert.Contains("canvasAttendTenUI/attendBox/GoodsItemEventAttent (9)/txtDay: Day 10", Screen());
        UnityEngine.GameObject tenBadge = Get<UnityEngine.GameObject[]>(Live<EventMgr>(), "TabEventBadge")[0];
        // The badge is forced on so that turning it off can only come from the ten-day claim.
        tenBadge.SetActive(true);
        TapOn(Get<GoodsAttendItem[]>(attend, "attendListTen")[0], "CheckAttend");
        Assert.True(Sent("attend/get", "\"attendType\":1"));
        Assert.False(tenBadge.activeSelf);      // a ten-day claim clears the event tab's badge
        Tap("AttendMgr.CloseAttendTen");

        // The next day: the repeat board's day 2 pays 20,000 gold, added once (gold is the client's, AddGoods leaves it).
        Tap("AttendMgr.OpenAttendRepeat");
        TapOn(Get<GoodsAttendItem[]>(attend, "attendList")[0], "CheckAttend");
        Tap("AttendMgr.CloseAttendRepeat");
        // Setting every claim time to the minimum makes the server treat the last claim as from an
        // earlier day. AttendReckeck then refetches the boards.
        foreach (TorbeLor.cAttend a in Account.Attends) a.attendAt = DateTime.MinValue;
        AttendMgr.AttendReckeck();
        Tap("AttendMgr.OpenAttendRepeat");
        Assert.Contains("canvasAttendRepeatUI/txtT", Screen());      // the refetched board is shown
        var gold = DataHandler.Goods.gold;
        GoodsAttendItem day2 = Get<GoodsAttendItem[]>(attend, "attendList")[1];
        Assert.True(day2.GetBadge());
        TapOn(day2, "CheckAttend");
        // Day 2 pays 20,000, so the gain must be at least that. It must stay under double that,
        // which rules out the gold being added twice.
        Assert.InRange(DataHandler.Goods.gold - gold, 20000, 39999);      // once (the idle battle may drop a little gold meanwhile)
        Assert.Equal(2, Account.Attends[1].day);
    }

    // ---- J23 quests ----

    // The quest cell at `row` of the daily (or repeat) list.
    static EScrQuest QuestCell(string list, int row)
    {
        // Cells are matched by their full transform path, because the daily and repeat lists reuse
        // the same cell names. "Cell000" plus the row only builds correct names for rows 0 to 9,
        // and First throws if no cell matches.
        return (EScrQuest)EngineLoop.FindAll(typeof(EScrQuest), false).First(c => Commands.PathOf(c.transform).EndsWith(list + "/scroller/Container/Cell000" + row));
    }

    static bool Claimable(EScrQuest cell)
    {
        // A cell counts as claimable exactly when its get button accepts taps.
        return Get<UnityEngine.UI.Button>(cell, "btnGet").interactable;
    }

    [Fact]
    public void J23_QuestsDailyAndRepeatClaimsClaimAllAndTheLastDaily()
    {
        LogIn();
        // These three records meet dailies 2, 3 and 4. Each pays 100 dia, which sets the running
        // totals checked below.
        DataHandler.GetDailyRecord().attendCnt = 1;         // daily 2 (attend 1), 3 (100 kills) and 4 (10 minutes) done
        DataHandler.GetDailyRecord().monsterKill = 100;
        DataHandler.GetDailyRecord().playTime = 10;
        Tap("QuestMgr.OpenQuest");
        Assert.Contains("EScrDailyQuest/scroller/Container/Cell0000/txtCond: Play Atttend 1", Screen());
        int dia = DataHandler.Goods.diaFree;
        TapOn(QuestCell("EScrDailyQuest", 0), "OnBtnGet");
        Assert.True(Sent("quest/daily", "\"sid\":2"));
        Assert.Equal(2, Account.Play.playQuestDaily.First(q => q.sid == 2).cond);
        Assert.Equal(dia + 100, DataHandler.Goods.diaFree);
        Assert.Contains("GameUIMgr/ppGoods/wrapper/GoodsNameItem0/txtCount: 100", Screen());
        Assert.Contains("EScrDailyQuest/scroller/Container/Cell0000/btnGet/txt: Done", Screen());

        Tap("QuestMgr.btnClearAll");
        // After daily 2 is taken, claim-all sends only 3 and 4. That takes the gain from 100 to
        // 300 and the cleared count to 3 of 5.
        Assert.True(Sent("quest/dailyall", "\"sid\":[3,4]"));
        Assert.Equal(dia + 300, DataHandler.Goods.diaFree);
        Assert.Equal(3, DataHandler.GetDailyRecord().clearDailyQuest);
        Assert.Contains("DailyQuestLast/sldClearRate/txtValue: 3/5", Screen());

        DataHandler.GetDailyRecord().clearDailyQuest = 5;   // the last daily: clear 5 dailies
        QuestMgr.SRefreshQuest();
        Tap("QuestMgr.btnDailylast");
        // The last daily has sid 1 and is sent through the same quest/daily path. It brings the
        // gain to 400.
        Assert.True(Sent("quest/daily", "\"sid\":1"));
        Assert.Equal(dia + 400, DataHandler.Goods.diaFree);
        Assert.Contains("DailyQuestLast/btnGet/txt: Done", Screen());

        Tap("QuestMgr.btnTab 1");
        // 450 kills at 200 per round makes two finished rounds, so cnt 2 pays 200 and the total
        // reaches 600.
        DataHandler.GetTotalRecord().monsterKill = 450;      // repeat 1: 200 kills each, two done
        QuestMgr.SRefreshQuest();
        Assert.Contains("EScrRepeatQuest/scroller/Container/Cell0000/ImgIconBack/Child1: 200", Screen());
        TapOn(QuestCell("EScrRepeatQuest", 0), "OnBtnGet");
        Assert.True(Sent("quest/repeat", "\"cnt\":2"));
        Assert.Equal(2, Account.Play.playQuestRepeat.First(q => q.sid == 1).totalCnt);
        Assert.Equal(dia + 600, DataHandler.Goods.diaFree);
        Assert.False(Claimable(QuestCell("EScrRepeatQuest", 0)));

        // 650 kills makes three rounds, one more than taken, so claim-all sends cnt [1] and the
        // total reaches 700.
        DataHandler.GetTotalRecord().monsterKill = 650;
        QuestMgr.SRefreshQuest();
        Tap("QuestMgr.btnClearAll");
        Assert.True(Sent("quest/repeatall", "\"cnt\":[1]"));
        Assert.Equal(3, Account.Play.playQuestRepeat.First(q => q.sid == 1).totalCnt);
        Assert.Equal(dia + 700, DataHandler.Goods.diaFree);
    }

    [Fact]
    public void J23_QuestNotDoneIsNotClaimableClaimAllWithNothingFreesTheScreenAndASecondClaimIsRefused()
    {
        LogIn();
        Tap("QuestMgr.OpenQuest");
        // With fresh records no daily is done, so neither the first cell nor the last-daily button
        // accepts a tap.
        Assert.False(Claimable(QuestCell("EScrDailyQuest", 0)));
        Assert.False(Get<UnityEngine.UI.Button>(Live<QuestMgr>(), "btnGet").interactable);      // the last daily
        Tap("QuestMgr.btnClearAll");             // nothing done: no request, and the cover comes off (QuestMgr.cs:484)
        Assert.Equal(0, Count("quest/dailyall"));
        Assert.False(CoverCamera.IsOn());

        DataHandler.GetDailyRecord().attendCnt = 1;
        QuestMgr.SRefreshQuest();
        Assert.True(Claimable(QuestCell("EScrDailyQuest", 0)));
        // The attend record meets only daily 2, which is the first row; row 1 stays locked.
        Assert.False(Claimable(QuestCell("EScrDailyQuest", 1)));
        Tap("QuestMgr.btnClearAll");             // only the done one is sent
        Assert.True(Sent("quest/dailyall", "\"sid\":[2]"));
        Assert.False(Claimable(QuestCell("EScrDailyQuest", 0)));
        int dia = DataHandler.Goods.diaFree;
        // The claim is sent straight to the server for a quest already taken. The server's total
        // stays at 1 and the client's dia is unchanged.
        QuestMgr.SClearDailyQuest(2);            // taken already: the server refuses, nothing changes
        Settle();
        Assert.Equal(dia, DataHandler.Goods.diaFree);
        Assert.Equal(1, Account.Play.playQuestDaily.First(q => q.sid == 2).totalCnt);
        Assert.False(CoverCamera.IsOn());
    }

    // ---- J24 guide mission ----

    static UnityEngine.Transform MissionUI { get { return Get<UnityEngine.Canvas>(Live<MissionMgr>(), "canvasUi").transform; } }

    [Fact]
    public void J24_GuideMissionClaimWhenDoneElseGoToItsScreenAndFold()
    {
        LogIn();
        // Ten kills meet mission 1, so the bubble offers the claim.
        DataHandler.GetTotalRecord().monsterKill = 10;      // mission 1: kill 10 monsters
        MissionMgr.SRefreshMission();
        Assert.Contains("MissionMgr/canvasUi/MainPanel/imgBubbleCom/txtReward: Clear", Screen());
        int dia = DataHandler.Goods.diaFree;
        Tap("MissionMgr.btnMission");
        Assert.Equal(1, Count("mission"));
        Assert.Equal(dia + 100, DataHandler.Goods.diaFree);
        // The client and the server both advance to mission 2, whose condition is player level 5.
        Assert.Equal(2, DataHandler.GetTotalRecord().missionLv);
        Assert.Equal(2, Account.Mission);
        Assert.Contains("GameUIMgr/ppGoods/wrapper/GoodsNameItem0/txtName: Diamond", Screen());
        Assert.Contains("MissionMgr/canvasUi/MainPanel/txtCond: Player Lv 5", Screen());

        // The client level and the server slot are set together so both sides agree on mission 3.
        DataHandler.GetTotalRecord().missionLv = 3;         // mission 3, not done: enhance attack with gold 10 times
        Account.Mission = 3;
        MissionMgr.SRefreshMission();
        Assert.Contains("MissionMgr/canvasUi/MainPanel/imgBubble/txtGo: Go", Screen());
        Tap("MissionMgr.btnMission");
        // A mission that is not done sends nothing; the button opens the enhance panel instead.
        Assert.Equal(1, Count("mission"));
        Assert.True(Get<UnityEngine.GameObject>(Live<EnhanceMgr>(), "goPanel").activeSelf);

        Tap("MissionMgr.FoldOpenCloseUi false");
        // Folding slides the main panel 260 units left and shows the open button. Unfolding puts
        // the panel back at zero.
        Assert.Equal(-260f, MissionUI.Find("MainPanel").GetComponent<UnityEngine.RectTransform>().anchoredPosition.x);
        Assert.True(MissionUI.Find("btnOpen").gameObject.activeSelf);
        Assert.DoesNotContain("imgBubble/txtGo", Screen());
        Tap("MissionMgr.FoldOpenCloseUi true");
        Assert.Equal(0f, MissionUI.Find("MainPanel").GetComponent<UnityEngine.RectTransform>().anchoredPosition.x);
        Assert.False(MissionUI.Find("btnOpen").gameObject.activeSelf);
        Assert.Contains("imgBubble/txtGo: Go", Screen());
    }

    [Fact]
    public void J24_MissionClaimRecheckedBeforeSendingAndNothingAfterTheLast()
    {
        LogIn();
        // Level 5 is not reached at mission 2, so the recheck in SClearMission sends nothing and
        // the cover is released.
        DataHandler.GetTotalRecord().missionLv = 2;         // player level 5: not reached
        Account.Mission = 2;
        MissionMgr.SRefreshMission();
        MissionMgr.SClearMission();              // the claim after a save (SingleMgr.cs:612) checks again: nothing sent
        Settle();
        Assert.Equal(0, Count("mission"));
        Assert.False(CoverCamera.IsOn());

        // A level one past the mission table's length counts as all done. The panel shows
        // all-clear and the button neither sends nor opens a screen.
        DataHandler.GetTotalRecord().missionLv = DataHandler.GetAllQuestMission().Length + 1;   // all done
        MissionMgr.SRefreshMission();
        Assert.Contains("MainPanel/AllClear/txtTitle: ", Screen());
        Tap("MissionMgr.btnMission");
        Assert.Equal(0, Count("mission"));
        Assert.False(Get<UnityEngine.GameObject>(Live<EnhanceMgr>(), "goPanel").activeSelf);
    }

    // ---- J25 notices, J26 goods info ----

    [Fact]
    public void J25_NoticesListDetailAndClose()
    {
        LogIn();
        // Login fetches notices once, before the screen is opened.
        Assert.Equal(1, Count("game/notice"));
        Tap("NoticeMgr.OpenNotice");
        Assert.Contains("SvNotice/escrNotice/scroller/Container/Cell0000/txtTitle: Welcome", Screen());
        Tap("EScrNotice.BtnView");
        string screen = Screen();
        Assert.Contains("NoticeMgr/canvasNoticeUI/SvDetail/txtDesc: This is a local test server.", screen);
        Assert.Contains("NoticeMgr/canvasNoticeUI/SvDetailTitle: Welcome", screen);
        // Opening the detail hides the list cells, and closing it brings them back.
        Assert.DoesNotContain("Cell0000/txtTitle", screen);
        Tap("NoticeMgr.CloseDetail");
        Assert.Contains("Cell0000/txtTitle: Welcome", Screen());
        Assert.DoesNotContain("SvDetail", Screen());
        Tap("NoticeMgr.CloseNotice");
        Assert.DoesNotContain("canvasNoticeUI", Screen());
    }

    [Fact]
    public void J25_NoticeRefreshGrowsAndEmptiesTheList()
    {
        LogIn();
        Tap("NoticeMgr.OpenNotice");
        Tap("NoticeMgr.CloseNotice");
        // A notice added to the seed is only seen after SRefreshNotice fetches again. RunUntil
        // waits for the client list to reach two.
        Boot.Server.State.Seed.notices.Add(new SeedNotice { title = "Maintenance", msg = "Tonight." });
        NoticeMgr.SRefreshNotice();
        Assert.True(RunUntil(() => DataHandler.GetNotices().Length == 2, 10));
        Tap("NoticeMgr.OpenNotice");
        Assert.Contains("Cell0001/txtTitle: Maintenance", Screen());
        Assert.DoesNotContain("txtNoNotice", Screen());
        Tap("NoticeMgr.CloseNotice");

        // With the seed emptied, a refresh leaves the client with no notices, and the screen shows
        // its empty text instead of cells.
        Boot.Server.State.Seed.notices.Clear();
        NoticeMgr.SRefreshNotice();
        Assert.True(RunUntil(() => DataHandler.GetNotices().Length == 0, 10));
        Tap("NoticeMgr.OpenNotice");
        Assert.Contains("NoticeMgr/canvasNoticeUI/txtNoNotice: No notices.", Screen());
        Assert.DoesNotContain("escrNotice/scroller/Container/Cell", Screen());
    }

    [Fact]
    public void J26_GoodsInfoOpensEveryRowLocalizedAndCloses()
    {
        LogIn();
        Tap("GoodsInfo.OpenGoodsInfo");
        string screen = Screen();
        Assert.Contains("GoodsInfo/canvasUi/title: Goods info", screen);
        Assert.Contains("GoodsInfo/canvasUi/Scroll/Child0/Child0/Child1/Child3: Gold", screen);
        // The last of the 23 rows has index 22, and its text field must be present.
        Assert.Contains("Child0/Child0/Child22/Child5: ", screen);          // 23 rows, the last one filled
        Assert.DoesNotContain(": currency", screen);                          // no key shown in place of its text
        Tap("GoodsInfo.CloseGoodsInfo");
        Assert.DoesNotContain("GoodsInfo/canvasUi", Screen());
        // Reopening after a close must build the screen again, title included.
        Tap("GoodsInfo.OpenGoodsInfo");
        Assert.Contains("GoodsInfo/canvasUi/title: Goods info", Screen());
    }
}
