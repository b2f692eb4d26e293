/*
 * Drives the settings screen and the game clock end to end through the test host. Each test logs
 * in and opens the settings' account tab, fires handlers by name through Commands.Run and advances
 * the engine loop. It then checks saved ES3 keys, DataHandler state, the in-process server's state
 * and request counts, and the text dump of the screen. Private fields are read and written by
 * reflection through Get and Set. Popup both reads and dismisses the one-button popup, so a second
 * call no longer finds that message.
 */
using System;
using System.IO;
using System.Linq;
using System.Numerics;
using GameHost;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;

// J49-J57, settings and the game clock, played the way the host plays them: its scene builders and loop, the server stand-in in-process, a fresh save folder.
public class Jobs15SettingsTests : GameTest
{
    /// <summary>
    /// Each tap is followed by half a second of the engine loop, so a request to the in-process
    /// server and its answer are both handled before the caller asserts.
    /// </summary>
    static void Tap(string line)
    {
        Commands.Run(line);
        Boot.Run(0.5f);
    }

    // Holds of the loading cover (start-up leaves its own).
    static int Cover() { return (int)Get(typeof(CoverCamera), "CoverCnt"); }

    /// <summary>
    /// Takes the first SettingMgr the loop finds; Part, Enter and the tests' reflective reads all
    /// go through it.
    /// </summary>
    static SettingMgr Setting { get { return EngineLoop.FindAll<SettingMgr>()[0]; } }

    /// <summary>
    /// Reads a private GameObject field of the settings manager by its field name, such as a popup
    /// root, so a test can check whether it is active.
    /// </summary>
    static GameObject Part(string name) { return (GameObject)Get(Setting, name); }

    // Types into one of the settings screen's input fields.
    static void Enter(string field, string text) { ((TMP_InputField)Get(Setting, field)).text = text; }

    // The message of the open one-button popup, then closes it (its OK button).
    static string Popup()
    {
        // With no one-button popup on screen, line is null: nothing is tapped and null is
        // returned, which the failed-save test uses to prove no message appeared.
        string line = Commands.Screen().FirstOrDefault(s => s.StartsWith("GameUIMgr/pp1Button/txtMsg: "));
        if (line != null) Tap("IVPp1Button.BtnYesPressed");
        // Only the text after the popup's path prefix is returned, for direct comparison with the
        // expected message.
        return line?.Substring("GameUIMgr/pp1Button/txtMsg: ".Length);
    }

    // A first launch: terms, guest login, server 1, until play starts in GameScene; then the settings' account tab.
    static void LogInAndOpenAccount()
    {
        LogIn();
        Tap("SettingMgr.OpenSetting");
        Tap("SettingMgr.TabAccount");
    }

    /// <summary>
    /// Flips six switches to their non-default side and drags the music slider to zero, then checks
    /// both the stored ES3 keys and their live effects.
    /// </summary>
    [Fact]
    public void J49_SwitchesAndVolumesAreSavedAndApplied()
    {
        LogInAndOpenAccount();
        Tap("SettingMgr.TabGame");
        string screen = Screen();
        Assert.Contains("SettingMgr/canvasUI/svGame/Child0/Child0/row0/txtT: Music", screen);
        Assert.Contains("SettingMgr/canvasUI/svGame/Child0/Child1/row6/txtT: Low graphics", screen);
        // The game tab lists none of the account tab's rows, so the name field must be absent from
        // the dump.
        Assert.DoesNotContain("groupName/txtName", screen);

        foreach (string s in new[] { "SwitchShakeOff", "SwitchDamageOff", "SwitchSkillOff", "SwitchLowOptionOn", "SwitchAutoSleepOff", "SwitchNotifyOff" }) Tap("SettingMgr." + s);
        Slider bgm = ((Slider[])Get(Setting, "sldSounds"))[0];
        // Assigning the value raises the slider's change event as a drag would, and that event is
        // what stores and applies the volume.
        bgm.value = 0f;      // dragged to zero: its change event
        Boot.Run(0.5f);
        Tap("SettingMgr.CloseSetting");

        Assert.False(((Canvas)Get(Setting, "canvasUI")).enabled);
        // Every key is loaded with true as its default, so this passes only if each one was saved
        // as false.
        Assert.False(ES3.Load("shake", true) || ES3.Load("dmgtxt", true) || ES3.Load("skilleffect", true) || ES3.Load("autosleep", true) || ES3.Load("notify", true));
        Assert.True(ES3.Load("lowoption", false));
        // 0.75 is returned only when the key is absent; reading 0 proves the slider change was
        // stored.
        Assert.Equal(0f, ES3.Load("bgmvol", 0.75f));
        Assert.False(IVCameraController.SgetShake());
        Assert.False((bool)Get(EngineLoop.FindAll<BattleMgr>()[0], "bOnDamageText"));
        Assert.False(SleepModeMgr.SGetAutoSleep());
        Assert.Equal(30, Application.targetFrameRate);
        Assert.False(SoundMgr.BgmOn);
        Assert.Empty(EngineLoop.LoggedExceptions);
    }

    // Settings saved before (the player's ES3 file) are applied when GameScene starts, and the screen shows them.
    [Fact]
    public void SavedSettingsApplyAtTheNextStartAndShowOnTheScreen()
    {
        // The keys are written before login, so GameScene has to read them at start; no button is
        // pressed in this test.
        ES3.Save("lowoption", true);
        ES3.Save("autosleep", false);
        ES3.Save("efcvol", 0f);
        LogInAndOpenAccount();
        Assert.Equal(30, Application.targetFrameRate);
        Assert.False(SleepModeMgr.SGetAutoSleep());
        Assert.False(SoundMgr.EfcOn);
        // Slider 1 is the effect volume, matching the "efcvol" key saved as 0 above.
        Assert.Equal(0f, ((Slider[])Get(Setting, "sldSounds"))[1].value);
        ButtonIV[] ons = (ButtonIV[])Get(Setting, "btnSwitchOns"), offs = (ButtonIV[])Get(Setting, "btnSwitchOffs");
        // A switch shows its state by disabling the button of the side that is active: for low
        // option (index 3) the on button is disabled, for auto sleep (index 4) the off button.
        Assert.True(!ons[3].interactable && offs[3].interactable, "low option shows on");
        Assert.True(ons[4].interactable && !offs[4].interactable, "auto sleep shows off");
    }

    [Fact]
    public void J50_RenamePaysDiaAndShowsTheNewName()
    {
        // 6,000 free dia less the 5,000 price of a paid rename leaves the 1,000 asserted below.
        Boot.Server.State.Seed.currency.diaFree = 6000;
        LogInAndOpenAccount();
        Boot.Server.State.Current.Renames = 1;     // the free rename is used
        Tap("SettingMgr.OpenName");
        // Leading, trailing and inner spaces are all dropped, so the name stored on both client
        // and server is "Hero7".
        Enter("inputName", " Hero 7 ");
        Tap("SettingMgr.BtnNameChange");

        Assert.Equal(1, Count("user/rename"));
        Assert.Equal("Hero7", DataHandler.PlayData.playerName);
        Assert.Equal("Hero7", Boot.Server.State.Current.Play.playUser.playerName);
        Assert.Equal(1000, DataHandler.Dia);
        string screen = Screen();
        Assert.Contains("GameUIMgr/txtName: Hero7", screen);
        Assert.Contains("SettingMgr/canvasUI/svAccount/Contents/groupName/txtName: Hero7", screen);
        Assert.Contains("GameUIMgr/ppToastTop/txtMsg: Your name was changed.", screen);
        Assert.False(Part("goPopupName").activeSelf);
        // The 1,000 dia left is under the 5,000 price, so the name button turns non-interactable.
        Assert.False(((ButtonIV)Get(Setting, "btnName")).interactable, "a second rename is not affordable");
        Assert.Empty(EngineLoop.LoggedExceptions);
    }

    // Each refused name gets its message and sends nothing: empty, bad character, banned word, too short, too long, unchanged, then too little dia (1,000 of 5,000).
    [Fact]
    public void RenameRefusesBadNamesAndTooLittleDia()
    {
        LogInAndOpenAccount();
        string name = DataHandler.PlayData.playerName;
        Tap("SettingMgr.OpenName");
        // Each case types a name, taps change and reads the popup, which also closes it so the
        // next case starts clean; the last name is valid but the account's dia cannot pay.
        foreach (var (typed, msg) in new[] { ("  ", "Please enter a name."), ("bad!name", "This name cannot be used."), ("xAdmin", "This name cannot be used."),
            ("a", "The name is too short."), ("abcdefghijk", "The name is too long."), (name, "Already applied."), ("Hero7", "Not enough diamonds.") })
        {
            Enter("inputName", typed);
            Tap("SettingMgr.BtnNameChange");
            Assert.Equal(msg, Popup());
        }
        // No request sent, the name unchanged, the name popup still open and iLoading back at 0
        // show that no refusal leaves the screen waiting.
        Assert.Equal(0, Count("user/rename"));
        Assert.Equal(name, DataHandler.PlayData.playerName);
        Assert.True(Part("goPopupName").activeSelf);
        Assert.Equal(0, (int)Get(Setting, "iLoading"));
    }

    [Fact]
    public void J51_CouponGivesItsGoods()
    {
        LogInAndOpenAccount();
        int dia = DataHandler.Dia;
        // The spaces around the code are trimmed before it is sent; the server only knows
        // "welcome".
        Enter("inputCoupon", " welcome ");
        Tap("SettingMgr.BtnCouponUse");

        Assert.Equal(1, Count("coupon/use"));
        Assert.Equal(dia + 300, DataHandler.Dia);
        // The server's free dia equals the client's, so the grant is stored on both sides.
        Assert.Equal(dia + 300, Boot.Server.State.Current.Play.playCurrency.diaFree);
        string screen = Screen();
        Assert.Contains("GameUIMgr/ppGoods/wrapper/GoodsNameItem0/txtName: Diamond", screen);
        Assert.Contains("GameUIMgr/txtDia: " + DataHandler.Dia.ToString("#,0"), screen);
        Assert.Empty(EngineLoop.LoggedExceptions);
    }

    // An empty code is refused before sending; an unknown or used code is refused by the server, nothing is granted and the button works again.
    [Fact]
    public void CouponRefusesEmptyUnknownAndUsedCodes()
    {
        LogInAndOpenAccount();
        // The cover's hold count before the taps; it must match afterwards, so no refused code
        // leaves a hold behind.
        int cover = Cover();
        Enter("inputCoupon", "  ");
        Tap("SettingMgr.BtnCouponUse");
        Assert.Equal("Please enter a coupon code.", Popup());
        Assert.Equal(0, Count("coupon/use"));

        BigInteger gold = DataHandler.Goods.gold;
        // All three codes reach the server: "NOPE" is unknown, the first "GOLD" grants 100,000
        // gold and the second is refused as already used.
        foreach (string code in new[] { "NOPE", "GOLD", "GOLD" })
        {
            Enter("inputCoupon", code);
            Tap("SettingMgr.BtnCouponUse");
        }
        Assert.Equal(3, Count("coupon/use"));
        Assert.Equal(gold + 100000, DataHandler.Goods.gold);     // granted once
        Assert.Equal(0, (int)Get(Setting, "iLoading"));
        Assert.Equal(cover, Cover());
    }

    [Fact]
    public void J52_SaveNowSendsThePlayAndSaysSaved()
    {
        LogInAndOpenAccount();
        // Gold the server does not yet hold; the equality after the save proves the save carried
        // it.
        DataHandler.AddGold(TorbeLor.eGoodsGetUse.Test, 777);
        int saves = Count("user/save");
        Tap("SettingMgr.BtnSave");
        Boot.Run(0.5f);

        Assert.Equal(saves + 1, Count("user/save"));
        Assert.Equal(DataHandler.Goods.gold, Boot.Server.State.Current.Play.playCurrency.gold);
        Assert.Equal("Saved.", Popup());
        Assert.Equal(0, (int)Get(Setting, "iLoading"));
        Assert.Empty(EngineLoop.LoggedExceptions);
    }

    // With the server gone the save fails: no "Saved.", the button, the cover and the save in flight are released.
    [Fact]
    public void SaveNowFailureReleasesTheButton()
    {
        LogInAndOpenAccount();
        int cover = Cover();
        // With the server stopped the save request gets no answer and has to fail.
        Boot.Stop();
        Tap("SettingMgr.BtnSave");
        // Up to 40 s of loop for the request to time out and iLoading to drop back to 0.
        Assert.True(RunUntil(() => (int)Get(Setting, "iLoading") == 0, 40), "the save never failed");
        Assert.Null(Popup());
        Assert.Equal(cover, Cover());
        Assert.False((bool)Get(typeof(SingleMgr), "B_DataSaving"));     // a later save can go
    }

    [Fact]
    public void J53_LanguageIsAppliedToEveryScreenAndSaved()
    {
        LogInAndOpenAccount();
        int cover = Cover();
        // Fetches of Localization.xml so far; applying a new language fetches it exactly once
        // more.
        int xml = Count("Localization.xml");
        Tap("SettingMgr.OpenLang");
        Tap("SettingMgr.BtnLangJa");
        Tap("SettingMgr.BtnLangApply");
        Boot.Run(0.5f);

        Assert.Equal(xml + 1, Count("Localization.xml"));
        // The stored key holds the SystemLanguage enum value as an int.
        Assert.Equal((int)SystemLanguage.Japanese, ES3.Load("language", -1));
        string screen = Screen();
        Assert.Contains("SettingMgr/txtMainT: 設定", screen);
        Assert.Contains("SettingMgr/canvasUI/tabWrapTop/Child0/ButtonIV1/txt: アカウント", screen);
        Assert.Contains("SettingMgr/canvasUI/svAccount/Contents/groupMenu/btnLang/Child0: Language", screen);   // no Japanese text: English
        Assert.False(Part("goPopupLang").activeSelf);
        Assert.Equal(cover, Cover());

        // Applying the language already saved does nothing.
        Tap("SettingMgr.OpenLang");
        // No language is picked, so the saved one is applied again and nothing is fetched.
        Tap("SettingMgr.BtnLangApply");
        Assert.Equal(xml + 1, Count("Localization.xml"));
        Assert.Empty(EngineLoop.LoggedExceptions);
    }

    [Fact]
    public void J54_LinksOpenTheirPagesAndSupportOpens()
    {
        LogInAndOpenAccount();
        int cover = Cover();
        StringWriter log = new StringWriter();
        TextWriter err = Console.Error;
        // The OpenURL lines asserted below are read from standard error, so it is redirected into
        // log and the loop made not quiet; finally restores both even if a tap throws.
        Console.SetError(log);
        EngineLoop.Quiet = false;
        try
        {
            foreach (string b in new[] { "BtnReview", "BtnCommunity", "OpenTerm" }) Tap("SettingMgr." + b);
        }
        finally
        {
            EngineLoop.Quiet = true;
            Console.SetError(err);
        }
        foreach (string page in new[] { "review", "community", "shopterms" })
            Assert.Contains("OpenURL https://example.com/" + page, log.ToString());
        // The link taps may hold the cover for a moment; up to 3 s for its count to return to the
        // earlier value.
        Assert.True(RunUntil(() => Cover() == cover, 3), "the cover stays");

        Tap("SettingMgr.OpenCs");
        Assert.Contains("SettingMgr/canvasUI/goPopupCS/ButtonIV0/Child0: Gameplay", Screen());
        Tap("SettingMgr.BtnCsPlay");
        Tap("SettingMgr.CloseCs");
        Assert.DoesNotContain("goPopupCS", Screen());
        Assert.Empty(EngineLoop.LoggedExceptions);
    }

    // Log out keeps playing; a delete answered No sends nothing; Yes deletes, and its OK ends the game.
    [Fact]
    public void J55_DeleteAskThenDeletesAndQuits()
    {
        LogInAndOpenAccount();
        Tap("SettingMgr.BtnLogout");
        // The server delete is asked first and answered No: no request goes out and the slots
        // remain.
        Tap("SettingMgr.BtnDeleteServer");
        Assert.Contains("GameUIMgr/pp2Button/txtMsg: Delete your data on this server?", Screen());
        Tap("IVPp2Button.BtnNoPressed");
        Assert.Equal(0, Count("game/removedata"));
        Assert.NotEmpty(Boot.Server.State.Slots);

        Tap("SettingMgr.BtnDeleteAccount");
        // Yes on the account delete removes every server slot, but the game quits only after OK on
        // the result popup, as the QuitRequested checks on either side of Popup show.
        Tap("IVPp2Button.BtnYesPressed");
        Boot.Run(0.5f);
        Assert.Equal(1, Count("game/removeaccount"));
        Assert.Empty(Boot.Server.State.Slots);
        Assert.False(EngineLoop.QuitRequested);
        Assert.Equal("Your account was deleted. The game will close.", Popup());
        Assert.True(EngineLoop.QuitRequested);
        Assert.Empty(EngineLoop.LoggedExceptions);
    }

    [Fact]
    public void J56_TestModeGrantsAndResets()
    {
        LogInAndOpenAccount();
        Button btnTest = (Button)Get(Setting, "btnTest");
        // The test button stays hidden until test mode is switched on and saved as "testmod".
        Assert.False(btnTest.gameObject.activeSelf);
        Tap("SettingMgr.SetTestMod");
        Assert.True(btnTest.gameObject.activeSelf);
        Assert.True(ES3.Load("testmod", false));
        Assert.Contains("GameUIMgr/ppToastTop/txtMsg: Test Mode On", Screen());
        Tap("SettingMgr.OpenTest");
        Assert.True(((GameObject)Get(Setting, "groupTest")).activeSelf);

        int dia = DataHandler.Dia;
        Tap("SettingMgr.TestDia");
        Assert.Equal(dia + 100000000, DataHandler.Dia);
        Assert.Contains("GameUIMgr/ppGoods/wrapper/GoodsNameItem0/txtName: Diamond", Screen());
        int sent = Count("test/property");
        BigInteger gold = DataHandler.Goods.gold;
        // Unlike TestDia, this grant of 10^20 gold changes only local goods; the test/property
        // count stays the same.
        Tap("SettingMgr.TestGold");
        Assert.Equal(gold + BigInteger.Pow(10, 20), DataHandler.Goods.gold);
        Assert.Equal(sent, Count("test/property"));      // local only

        // Resetting goods kind 3 zeroes dia on client and server but leaves the reinforce stone,
        // which only the reset-all clears.
        Tap("SettingMgr.btnResetGoods 3");
        Assert.Equal(0, DataHandler.Dia);
        Assert.Equal(0, Boot.Server.State.Current.Play.playCurrency.diaFree);
        Assert.NotEqual(0, DataHandler.Goods.gearReinStone);
        Tap("SettingMgr.btnResetGoodsAll");
        Assert.Equal(0, DataHandler.Goods.gearReinStone);

        // A new day on the server, then a save and the end of the game.
        int saves = Count("user/save");
        // One tap sends test/refresh, then one save, then asks the game to quit.
        Tap("SettingMgr.TestRefreshDate");
        Assert.True(RunUntil(() => EngineLoop.QuitRequested, 10), "the game did not end");
        Assert.Equal(1, Count("test/refresh"));
        Assert.Equal(saves + 1, Count("user/save"));
        Assert.Empty(EngineLoop.LoggedExceptions);
    }

    [Fact]
    public void J57_TheClockSavesEveryFiveMinutesAndCountsDownBuffs()
    {
        LogInAndOpenAccount();
        Tap("SettingMgr.CloseSetting");
        // The timer array is changed in place: the game counts down the same array the assertion
        // reads.
        int[] buffs = AdBuffMgr.GetAdTImer();
        buffs[0] = 1000;
        int saves = Count("user/save");
        // 290 s is short of the five-minute interval, so no save yet; the next 15 s reach 305 s
        // and cross it once.
        Boot.Run(290);
        Assert.Equal(saves, Count("user/save"));
        Boot.Run(15);
        Assert.Equal(saves + 1, Count("user/save"));
        // One second per played second would leave 1000 - 305 = 695; the range allows one second
        // of slack below and up to 21 paused seconds above.
        Assert.InRange(buffs[0], 1000 - 306, 1000 - 285);      // less the seconds the battle paused (stage changes)
        Assert.Empty(EngineLoop.LoggedExceptions);
    }

    // The day rolls over while the shop and quest screens are open: the daily shop count, attendance and the new-day flags reset, nothing throws.
    [Fact]
    public void DayRolloverResetsTheDailyStateWithScreensOpen()
    {
        LogInAndOpenAccount();
        Tap("SettingMgr.CloseSetting");
        Tap("ShopMgr.OpenShop");
        Tap("QuestMgr.OpenQuest");
        // dicShop is private and read by reflection; its first row is marked as bought once and
        // refreshed now.
        TorbeLor.dShop row = ((System.Collections.IDictionary)Get(typeof(DataHandler), "dicShop")).Values.Cast<TorbeLor.dShop>().First();
        row.buyCnt = 1;
        row.refreshAt = TimeUtils.Now();
        AttendMgr attend = EngineLoop.FindAll<AttendMgr>()[0];
        Set(attend, "iAttendRepeatOpen", true);
        // With 2 s left to the next day, the 3 s run crosses the rollover while the shop and quest
        // screens are open.
        TimeUtils.NextDaySec = 2;
        Boot.Run(3);

        Assert.True(SingleMgr.B_NewDay && SingleMgr.IsNeedAttend);
        Assert.Equal(0, row.buyCnt);
        Assert.False((bool)Get(attend, "iAttendRepeatOpen"));
        // After the rollover the countdown is set again toward the following day, so it is
        // positive.
        Assert.True(TimeUtils.NextDaySec > 0);
        Assert.Empty(EngineLoop.LoggedExceptions);
    }
}
