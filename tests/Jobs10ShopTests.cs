/*
 * Drives the shop, pass, ad and ad-buff screens through the host's command runner and game loop,
 * then asserts on the flattened screen text, the client's DataHandler values and what the
 * in-process server recorded or holds. Each test logs in, issues commands or calls cell handlers
 * directly, and uses RunUntil to wait for server answers before checking. Balances are captured
 * before an action so each check is a difference rather than a fixed total. OpenShop, Cell and
 * AdSlot are the shared helpers.
 */
using System;
using System.Linq;
using GameHost;
using UnityEngine;
using UnityStandIn;
using Xunit;

// Shop, pass and ads (J15-J20) played the way the host plays them: its scene builders and loop, the server stand-in in-process, a fresh save folder.
public class Jobs10ShopTests : GameTest
{
    /// <summary>
    /// xUnit builds a new instance for every test, so this Step value is set again before each one.
    /// </summary>
    public Jobs10ShopTests() { Step = 0.1f; }

    /// <summary>
    /// Opens the shop, lets the loop run half a second, then switches to the given tab and runs 0.2
    /// s more so its list is filled before the test reads it.
    /// </summary>
    static void OpenShop(int tab)
    {
        Commands.Run("ShopMgr.OpenShop");
        Boot.Run(0.5f);
        Commands.Run("ShopMgr.TabShop " + tab);
        Boot.Run(0.2f);
    }

    // The visible list cell of that class and name.
    static T Cell<T>(string name = "Cell0000") where T : Component
    {
        // First throws when no component of type T has that name, so a missing cell fails the test
        // at this point.
        return (T)EngineLoop.FindAll(typeof(T), false).First(c => c.name == name);
    }

    // The rewarded ad SampleAdsMgr holds: a shown ad is replaced by a newly loaded one.
    static object AdSlot()
    {
        // Reads the private static curMgr, then its _rewardedAd field. The returned reference is
        // compared with NotSame or Same to tell whether an ad was actually shown.
        return Get(Get(typeof(SampleAdsMgr), "curMgr"), "_rewardedAd");
    }

    [Fact]
    public void J15_ShopOpensItsTabsAndPackInfo()
    {
        LogIn();
        OpenShop(0);
        string s = Screen();
        Assert.Contains("ShopMgr/canvasUI/tabWrapLeft/ButtonIV7/txt: Costume Weapon", s);
        Assert.Contains("ShopMgr/canvasUI/SvPack/escrPack/scroller/Container/Cell0000/txtName: Product 2", s);
        Commands.Run("ShopMgr.TabShop 3");
        s = Screen();
        Assert.Contains("ShopMgr/canvasUI/SvItem/escrItem/scroller/Container/Cell0000/Child0/txtName: Product 4", s);
        // Switching to tab 3 must remove the pack list entirely, not just fill the item list
        // beside it.
        Assert.DoesNotContain("SvPack/", s);
        Commands.Run("ShopMgr.TabShop 7");
        Assert.Contains("ShopMgr/canvasUI/SvCos/escrCos/scroller/Container/Cell0000/Child0/txtName: Weapon skin 3", Screen());

        Commands.Run("ShopMgr.TabShop 1");
        Cell<EScrShopPack>().OnBtnInfo();
        s = Screen();
        Assert.Contains("ShopMgr/canvasPackInfo/PackItem/txtName: Product 1", s);
        Assert.Contains("ShopMgr/canvasPackInfo/SvReward/Child0/Child0/item/Child1: Ad-free", s);
        Assert.Contains("ShopMgr/canvasPackInfo/SvReward/Child0/Child1/item/Child2: 300", s);
        Commands.Run("ShopMgr.ClosePackInfo");
        Assert.DoesNotContain("ShopMgr/canvasPackInfo", Screen());
        Commands.Run("ShopMgr.CloseShop");
        Boot.Run(0.2f);
        Assert.DoesNotContain("ShopMgr/canvasUI", Screen());
        // Fails if any exception was logged by the loop during the whole run, even where every
        // screen check passed.
        Assert.Empty(EngineLoop.LoggedExceptions);
    }

    [Fact]
    public void J16_BuyWithDiaThroughTheCountPicker()
    {
        LogIn();
        OpenShop(0);    // the event pack: 5 boxes for 100 dia, 3 a day
        int dia = DataHandler.Dia, boxes = DataHandler.GetBoxCount(1);
        Cell<EScrShopPack>().OnBtnBuy();
        Commands.Run("IVPpItemBuyCount.BtnMaxPressed");     // the day's limit (3) caps before the dia (10)
        // Add after Max stays at 3, so the count cannot pass the daily limit.
        Commands.Run("IVPpItemBuyCount.BtnAddPressed");
        Assert.Contains("GameUIMgr/ppItemBuyCount/txtCount: 3", Screen());
        Assert.Contains("GameUIMgr/ppItemBuyCount/btnYes/txt: 300", Screen());
        // Going down to 2 packs shows 10 items (2 x 5 boxes).
        Commands.Run("IVPpItemBuyCount.BtnSubPressed");
        Assert.Contains("GameUIMgr/ppItemBuyCount/txtTotalCount: 10 items", Screen());
        Commands.Run("IVPpItemBuyCount.BtnMaxPressed");
        Commands.Run("IVPpItemBuyCount.BtnYesPressed");

        Assert.True(RunUntil(() => Screen().Contains("GameUIMgr/ppGoods/wrapper/GoodsNameItem0/txtCount: 15"), 5), "no goods popup");
        // The request body must carry the chosen count of 3, not one request per pack.
        Assert.Contains(Boot.Server.Received, r => r.Path.EndsWith("shop/buy") && r.Body.Contains("\"buyCnt\":3"));
        // 3 packs x 100 dia = 300 dia spent and 3 x 5 = 15 boxes gained, matching the 15 in the
        // goods popup.
        Assert.Equal(dia - 300, DataHandler.Dia);
        Assert.Equal(boxes + 15, DataHandler.GetBoxCount(1));
        string s = Screen();
        Assert.Contains("GameUIMgr/txtDia: " + DataHandler.Dia.ToString("#,0"), s);
        // 0 of 3 left for the day after buying the maximum.
        Assert.Contains("Cell0000/txtLimit: Daily <color=#FF7272>0</color>/3", s);
        Assert.Contains("Cell0000/goClose/txt: Purchased", s);
        GameUIMgr.ClosePopupSet();
        Cell<EScrShopPack>().OnBtnBuy();     // sold out for the day: the tap opens nothing
        Assert.DoesNotContain("ppItemBuyCount", Screen());
    }

    [Fact]
    public void J16_TooLittleDiaCapsThePickerAndTheRefusalReleasesTheShop()
    {
        // Seeding happens before LogIn, so the client loads 250 dia from the server.
        Boot.Server.State.Seed.currency.diaFree = 250;
        LogIn();
        OpenShop(0);
        Cell<EScrShopPack>().OnBtnBuy();
        Commands.Run("IVPpItemBuyCount.BtnMaxPressed");     // 250 dia pay for 2 of the 3 allowed
        Assert.Contains("GameUIMgr/ppItemBuyCount/txtCount: 2", Screen());
        // No closes the picker without buying, leaving dia untouched for the next steps.
        Commands.Run("IVPpItemBuyCount.BtnNoPressed");

        Commands.Run("ShopMgr.TabShop 2");                  // the costume pack: one only, 500 dia, a plain buy popup
        Cell<EScrShopPack>().OnBtnBuy();
        Assert.Contains("GameUIMgr/ppItemBuy/btnYes/txt: 500", Screen());
        Commands.Run("IVPpItemBuy.BtnYesPressed");
        Assert.True(RunUntil(() => Screen().Contains("GameUIMgr/ppToastTop/txtMsg: Purchase failed."), 5), "no refusal toast");
        // After the refusal neither the client's dia nor the pack's buy count has moved.
        Assert.Equal(250, DataHandler.Dia);
        Assert.Equal(0, DataHandler.GetShop(3).buyCnt);

        Commands.Run("ShopMgr.TabShop 0");                  // the refusal left the shop free for the next purchase
        Cell<EScrShopPack>().OnBtnBuy();
        Commands.Run("IVPpItemBuyCount.BtnYesPressed");
        // The picker's default of one pack costs 100, so 250 drops to 150 only if the shop
        // accepted a new purchase.
        Assert.True(RunUntil(() => DataHandler.Dia == 150, 5), "the next purchase did not go through");
    }

    [Fact]
    public void J17_BuyWithMoneySendsTheGoodsByMail()
    {
        LogIn();
        OpenShop(3);    // 1000 dia for money, 10 mileage
        // A money purchase pays no dia; instead the mail count must rise by exactly one.
        int dia = DataHandler.Dia, mails = DataHandler.MailCount;
        Cell<EScrShop>().OnBtnBuy(0);
        Assert.True(RunUntil(() => Screen().Contains("ShopMgr/canvasUI/popup1Button/txtMsg: Purchase complete. Your items were sent by mail."), 5), "no mail popup");
        // Exactly one shop/buy request, so the tap did not send a duplicate.
        Assert.Equal(1, Count("shop/buy"));
        Assert.Equal(mails + 1, DataHandler.MailCount);
        Assert.Equal(dia, DataHandler.Dia);
        Assert.Equal(10, DataHandler.Goods.mileage);
        // The mail created by the server carries the 1000 dia as its first reward.
        Assert.Contains(Boot.Server.State.Current.Mails, m => m.rewards[0].rewardCount == 1000);
    }

    [Fact]
    public void J18_AnAdPaysForAShopItem()
    {
        LogIn();
        OpenShop(4);    // 50 dia for an ad, 5 a day
        object ad = AdSlot();
        int dia = DataHandler.Dia;
        Cell<EScrShop>().OnBtnBuy(0);
        Assert.True(RunUntil(() => DataHandler.Dia == dia + 50, 5), "no dia for the ad");
        // A different reference shows the held ad was used and replaced by a newly loaded one.
        Assert.NotSame(ad, AdSlot());
        Assert.Contains("GameUIMgr/ppGoods/wrapper/GoodsNameItem0/txtName: Diamond", Screen());
        // One of the five daily ad purchases is used.
        Assert.Contains("ShopMgr/canvasUI/SvItem/escrItem/scroller/Container/Cell0000/Child0/txtLimit: Daily 4/5", Screen());
    }

    [Fact]
    public void J19_PassRewardsFreeThenPaidOnceThePageIsBought()
    {
        // Seeded before LogIn so the pass window opens with progress already reached.
        Boot.Server.State.Seed.passProgress = new[] { 0, 0, 0, 450 };    // the event pass: 2 levels reached
        LogIn();
        Commands.Run("PassMgr.OpenPass");
        Boot.Run(0.5f);
        EScrPass lv1 = Cell<EScrPass>();
        int dia = DataHandler.Dia, boxes = DataHandler.GetBoxCount(1);
        lv1.BtnGetRewardPaid();     // the paid line is locked until the page is bought
        lv1.BtnGetRewardFree();
        Assert.True(RunUntil(() => DataHandler.Dia == dia + 20, 5), "no free rewards");
        // Only one pass/reward request: the earlier paid tap sent nothing.
        Assert.Equal(1, Count("pass/reward"));
        Assert.Contains("GameUIMgr/ppGoods/wrapper/GoodsNameItem1/txtName: Diamond", Screen());
        Assert.True(lv1.transform.Find("clearFree").gameObject.activeSelf);
        // A second free tap on the same level must send no further request; the 0.5 s run gives it
        // time to.
        lv1.BtnGetRewardFree();     // taken: nothing is sent
        Boot.Run(0.5f);
        Assert.Equal(1, Count("pass/reward"));

        Commands.Run("PassMgr.BuyPass");
        Assert.True(RunUntil(() => Screen().Contains("PassMgr/canvasUI/btnBuy/Child0: Purchased"), 5), "the page was not bought");
        lv1.BtnGetRewardPaid();
        // The paid line of level 1 gives 2 boxes once the page is bought.
        Assert.True(RunUntil(() => DataHandler.GetBoxCount(1) == boxes + 2, 5), "no paid rewards");
        Assert.True(lv1.transform.Find("clearPaid").gameObject.activeSelf);
    }

    [Fact]
    public void J20_AnAdBuffCountsDownAndLevelsUp()
    {
        LogIn();
        OpenShop(4);    // a shop ad first: its pause must not stop the clock (AdsMgr.cs:159)
        int dia = DataHandler.Dia;
        Cell<EScrShop>().OnBtnBuy(0);
        Assert.True(RunUntil(() => DataHandler.Dia > dia, 5));
        Commands.Run("ShopMgr.CloseShop");

        Commands.Run("AdBuffMgr.btnOnAdBuffAttack");   // before the window is opened: the table's level 1 all the same
        // Waits up to 2 s for the buff's attack value to be set, then checks it equals level 1's
        // table value.
        Assert.True(RunUntil(() => Get<long>(BuffMgr.Instance, "adBuffAttack") > 0, 2), "the buff did not start");
        Assert.Equal(DataHandler.GetSysAdBuffLevel(1).atkValue, Get<long>(BuffMgr.Instance, "adBuffAttack"));
        Commands.Run("AdBuffMgr.BuffWindowOn");
        Assert.Contains("BuffTabSetAtk/txtBuffDesc: ATK + 100%", Screen());     // what the window shows is what was given
        Commands.Run("AdBuffMgr.BuffGoldLevelUp");     // no exp yet: nothing is sent
        // The timer starts at 30 : 0 and must reach 29 : 5 within 120 s of loop time, proving it
        // runs after the shop ad.
        Assert.True(RunUntil(() => Screen().Contains("AdBuffMgr/canvasUI/bg/BuffTabSetAtk/txtTimer: 30 : 0"), 2), "the buff did not start");
        Assert.True(RunUntil(() => Screen().Contains("AdBuffMgr/canvasUI/bg/BuffTabSetAtk/txtTimer: 29 : 5"), 120), "the buff timer does not count down");
        Assert.Contains("AdBuffMgr/buttonWrap/buffatk/timer: 29m", Screen());

        // Waits until the attack exp reaches what level 2 needs, so the level-up below has
        // something to spend.
        Assert.True(RunUntil(() => DataHandler.PlayBuff.atkExp >= DataHandler.GetSysAdBuffLevel(2).exp, 120), "no buff exp");
        Commands.Run("AdBuffMgr.BuffAtkLevelUp");
        Assert.True(RunUntil(() => Count("buff/up") > 0, 5));
        // Exactly one buff/up request, and the server's stored level is 2.
        Assert.Equal(1, Count("buff/up"));
        Assert.Equal(2, Boot.Server.State.Current.Play.playBuff.atkLv);
        Assert.Contains("AdBuffMgr/canvasUI/bg/BuffTabSetAtk/txtBuffLv: Lv. 2", Screen());

        // The exp is written straight into client data, so the gold level-up is allowed without
        // the gold buff running.
        DataHandler.PlayBuff.goldExp = DataHandler.GetSysAdBuffLevel(2).exp;     // a level-up for a buff that is not running
        Commands.Run("AdBuffMgr.BuffGoldLevelUp");
        Assert.True(RunUntil(() => Count("buff/up") == 2, 5));
        // The level-up alone must not switch the gold buff on.
        Assert.Equal(0L, Get<long>(BuffMgr.Instance, "adBuffStageGold"));

        Relaunch();     // the running buff resumes at its saved level's strength
        LogIn();
        Assert.Equal(DataHandler.GetSysAdBuffLevel(2).atkValue, Get<long>(BuffMgr.Instance, "adBuffAttack"));
    }

    [Fact]
    public void AdFreePack_FromTheBuffWindow_KeepsEveryBuffOnAndShopAdsSkipTheAd()
    {
        LogIn();
        Commands.Run("AdBuffMgr.BuffWindowOn");
        Commands.Run("AdBuffMgr.GoAdFreeShop");
        // The ad-free pack is shop 1; a buy count of 1 shows it was bought from the buff window.
        Assert.True(RunUntil(() => DataHandler.GetShop(1).buyCnt == 1, 5), "the ad-free pack was not bought");
        Assert.Contains("GameUIMgr/ppGoods/wrapper/GoodsNameItem0/txtName: Ad-free", Screen());
        Commands.Run("AdBuffMgr.BuffWindowOn");
        // Five seconds of loop time give any countdown a chance to appear before the screen is
        // checked.
        Boot.Run(5);
        string s = Screen();
        Assert.DoesNotContain("txtAdTitle", s);
        Assert.DoesNotContain("txtTimer", s);
        Assert.DoesNotContain("buffatk/timer", s);
        // Every ad timer stays at 1800 s (30 minutes), so none started counting down.
        Assert.All(AdBuffMgr.GetAdTImer(), t => Assert.Equal(1800, t));

        OpenShop(4);
        object ad = AdSlot();
        int dia = DataHandler.Dia;
        Cell<EScrShop>().OnBtnBuy(0);
        Assert.True(RunUntil(() => DataHandler.Dia == dia + 50, 5), "no dia for the shop item");
        // The same reference shows no ad was shown: the shop item was paid without one.
        Assert.Same(ad, AdSlot());
    }
}
