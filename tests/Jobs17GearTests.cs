/*
 * Drives the gear screens through console commands against the in-process server. Each test seeds
 * account slot 1's play data before LogIn, taps weapons and buttons, and checks the screen text,
 * the client's DataHandler and the server's saved rows. Requests are counted by path with Count,
 * so a refused tap shows up as an unchanged count. Each test ends with Relaunch and a fresh LogIn,
 * after which the values must still match.
 */
using System;
using System.Linq;
using GameHost;
using GameServer;
using TorbeLor;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;

// Gear jobs (J60-J62) played the way the host plays them: enhance and awaken, compose and compose all, the extra options kept on the server.
public class Jobs17GearTests : GameTest
{
    /// <summary>
    /// Slot 1 of the server's state; rows edited here before LogIn are what the client loads.
    /// </summary>
    static Slot Account { get { return Boot.Server.State.GetSlot(1); } }

    static BagMgr Bag { get { return UnityEngine.Object.FindObjectOfType<BagMgr>(); } }

    /// <summary>
    /// Runs one console command and advances half a second so the request and the screen refresh
    /// finish before the next assertion.
    /// </summary>
    static void Tap(string line)
    {
        Commands.Run(line);
        Boot.Run(0.5f);
    }

    // Owns weapon `id` on the server before the launch: level, awaken and spare copies.
    static nIdLvInfo Weapon(int id, int lv, int awaken, int cnt)
    {
        // First throws if the slot has no row for `id`; the row is edited in place and returned.
        nIdLvInfo row = Account.Play.playGearWeapon.First(x => x.sid == id);
        row.have = true; row.lv = lv; row.awaken = awaken; row.cnt = cnt;
        return row;
    }

    // The weapon tab, and a first tap on weapon `id` (ids run 1-28, four a row).
    static void SelectWeapon(int id)
    {
        Tap("SingleMgr.MoveContent BagWeapon");
        // Cells hold four weapons a row and are named by row index in four digits, so weapon 6 is
        // Cell0001, column 1; only a cell active in the hierarchy is picked.
        EngineLoop.FindAll<EScrGear>().First(c => c.gameObject.activeInHierarchy && c.name == "Cell" + ((id - 1) / 4).ToString("D4")).OnBtnSelect((id - 1) % 4);
        Boot.Run(0.5f);
    }

    [Fact]
    public void J60_EnhanceTwiceAndAwakenKeptAfterARelaunch()
    {
        Weapon(6, 1, 1, 1);             // rarity 2 grade 2: awakens with a spare of itself, of weapon 5 and of weapon 4
        Weapon(5, 1, 1, 1);
        Weapon(4, 1, 1, 1);
        Weapon(1, 20, 1, 0);            // at the cap of awaken 1
        Account.Play.playCurrency.gearReinStone = 3;    // Lv.1 to 2 takes 1, Lv.2 to 3 takes 2
        Account.Play.playCurrency.gearAwakenStone = 1;
        LogIn();

        // Weapon 1 is at its level cap, so enhance answers with the toast.
        SelectWeapon(1);
        Tap("BagMgr.OnBtnEnhance");
        Assert.Contains("GameUIMgr/ppToast/txtMsg: At the level cap: awaken to raise it.", Screen());

        SelectWeapon(6);
        Tap("BagMgr.OnBtnEnhance");
        Tap("BagMgr.OnBtnEnhance");
        // Two enhances cost 1 + 2 = 3 stones, exactly the 3 given, taking Lv.1 to Lv.3 and leaving
        // none.
        Assert.Contains("BagMgr/goPanel/txtSelInfo: Lv.3 / 20 Awaken 1 x1", Screen());
        Assert.Equal(0, DataHandler.Goods.gearReinStone);
        Tap("BagMgr.OnBtnEnhance");     // no stones left
        Assert.Contains("GameUIMgr/ppToast/txtMsg: Not enough goods.", Screen());
        // The refused third tap sent nothing: two enhance requests in all, and the server row
        // holds Lv.3.
        Assert.Equal(2, Count("gear/enhance/weapon"));
        Assert.Equal(3, Account.Play.playGearWeapon.First(x => x.sid == 6).lv);

        // Awakening spends the spare copies of weapons 6, 5 and 4, raising the cap from 20 to 40
        // and leaving x0.
        Tap("BagMgr.OnBtnAwaken");
        Assert.Contains("BagMgr/goPanel/txtSelInfo: Lv.3 / 40 Awaken 2 x0", Screen());
        Assert.Equal(new[] { 0, 0, 0 }, new[] { 4, 5, 6 }.Select(id => DataHandler.GetGearEquip(201, id).count));
        // With no reinforce stones left this enhance is refused as well; the toast is checked
        // after the awaken.
        Tap("BagMgr.OnBtnEnhance");
        Tap("BagMgr.OnBtnAwaken");      // no spare copies, no awaken stones
        Assert.Contains("GameUIMgr/ppToast/txtMsg: Not enough goods.", Screen());
        Assert.Equal(1, Count("gear/awaken/weapon"));

        Relaunch();
        LogIn();
        SelectWeapon(6);
        Assert.Contains("BagMgr/goPanel/txtSelInfo: Lv.3 / 40 Awaken 2 x0", Screen());
        Assert.Contains("BagMgr/goPanel/efcItems1/close/Child0: Awaken 3", Screen());
        Assert.Empty(EngineLoop.LoggedExceptions);
    }

    [Fact]
    public void J61_ComposeOneAndAllCountedAndKept()
    {
        Weapon(1, 1, 1, 12);
        Weapon(2, 1, 1, 4);
        LogIn();

        SelectWeapon(1);
        // Max uses the largest multiple of five of the 12 copies: 10 used make 2 of weapon 2,
        // leaving x2.
        Tap("BagMgr.OnBtnCompose");
        Tap("IVPpItemUseTo.BtnMaxPressed");
        Assert.Contains("BagMgr/goPanel/ppItemUseTo/txtUse: -10", Screen());
        Assert.Contains("BagMgr/goPanel/ppItemUseTo/txtTo: +2", Screen());
        Tap("IVPpItemUseTo.BtnYesPressed");
        Assert.Contains("BagMgr/goPanel/txtSelInfo: Lv.1 / 20 Awaken 1 x2", Screen());
        Assert.Contains("GameUIMgr/ppGoods/wrapper/GoodsNameItem0/txtName: Weapon 2", Screen());
        // Weapon 2 had 4 copies, so 4 + 2 = 6, and the total record counts the 2 weapons made.
        Assert.Equal(6, DataHandler.GetGearEquip(201, 2).count);
        Assert.Equal(2, DataHandler.GetTotalRecord().composeWeaponCnt);

        Tap("BagMgr.OnBtnComposeAll");  // weapon 2: 6 copies make the first weapon 3
        Assert.True(DataHandler.GetGearEquip(201, 3).have);
        Assert.Equal(1, DataHandler.GetGearEquip(201, 2).count);
        Assert.Equal(3, DataHandler.GetTotalRecord().composeWeaponCnt);
        // Weapon 1 has 2 copies and weapon 2 has 1, both below five, so nothing composes and no
        // second weaponall request goes out.
        Tap("BagMgr.OnBtnComposeAll");  // nothing left to compose
        Assert.Contains("GameUIMgr/ppToast/txtMsg: Not enough goods.", Screen());
        Assert.Equal(1, Count("gear/compose/weaponall"));
        // The total record is polled on the server, within RunUntil's limit of 10, before the
        // relaunch.
        Assert.True(RunUntil(() => Account.Play.playRecordTotal.composeWeaponCnt == 3, 10), "records not saved");

        Relaunch();
        LogIn();
        SelectWeapon(3);
        Assert.Contains("BagMgr/goPanel/txtSelInfo: Lv.1 / 20 Awaken 1 x0", Screen());
        Assert.Equal(new[] { 2, 1 }, new[] { 1, 2 }.Select(id => DataHandler.GetGearEquip(201, id).count));
        Assert.Equal(3, DataHandler.GetTotalRecord().composeWeaponCnt);
    }

    [Fact]
    public void J62_GearPetAndGuardianExtraOptionsKeptAfterARelaunch()
    {
        Weapon(6, 1, 2, 0);             // awaken 2: one open line
        nIdLvInfo pet = Account.Play.playPet.First(x => x.sid == 1);
        pet.have = true; pet.lv = 1; pet.awaken = 2;
        Account.Play.playCurrency.changeStone = 1000 + 2 + 1;     // one gear, one pet and one guardian reroll
        LogIn();

        SelectWeapon(6);
        // With no line locked, a reroll is priced at 500 stones.
        Assert.Contains("BagMgr/goPanel/txtEfcAddCost: 500", Screen());
        Tap("BagMgr.OnBtnEfcAdd");
        int line = DataHandler.GetGearEquip(201, 6).extraEffects[0];
        Assert.True(line > 0);
        Assert.Equal(line, Account.Play.playGearWeapon.First(x => x.sid == 6).extras[0]);
        // 1003 − 500 = 503 stones remain on the server.
        Assert.Equal(503, Account.Play.playCurrency.changeStone);

        // The only open line locked: nothing to change, and the price doubles past the stones held.
        ((EfcAddItem[])Get(Bag, "efcItems"))[0].GetComponent<Toggle>().isOn = true;
        // The lock doubles the price to 1000, more than the 503 held, so the reroll is refused and
        // the extra-option request count stays at 1.
        Assert.Contains("BagMgr/goPanel/txtEfcAddCost: 1000", Screen());
        Tap("BagMgr.OnBtnEfcAdd");
        Assert.Contains("GameUIMgr/ppToast/txtMsg: Not enough goods.", Screen());
        Assert.Equal(1, Count("gear/extra/weapon"));

        Tap("PetMgr.OpenPet 0");
        EngineLoop.FindAll<EScrPet>().First(c => c.gameObject.activeInHierarchy && c.name == "Cell0000").OnBtnSelect(0);
        Tap("PetMgr.OnBtnEfcAdd");
        Tap("PetMgr.ClosePet");
        Tap("GuardianMgr.OpenGuardian 1");
        Tap("GuardianMgr.OpenAwaken");
        Tap("GuardianMgr.OnBtnEfcAdd");
        int petLine = DataHandler.GetPet(1).extraEffects[0], guardianLine = DataHandler.GetPlayGuardian(1).extras[0];
        // The client's pet and guardian lines must match the server's rows for pet 1 and the first
        // guardian.
        Assert.Equal(new[] { petLine, guardianLine }, new[] { pet.extras[0], Account.Play.playGuardian[0].extras[0] });
        Assert.True(petLine > 0 && guardianLine > 0);
        // The pet and guardian rerolls together cost 3: 503 − 3 = 500.
        Assert.Equal(500, Account.Play.playCurrency.changeStone);

        Relaunch();
        LogIn();
        Assert.Equal(new[] { line, petLine, guardianLine }, new[] { DataHandler.GetGearEquip(201, 6).extraEffects[0], DataHandler.GetPet(1).extraEffects[0], DataHandler.GetPlayGuardian(1).extras[0] });
        SelectWeapon(6);
        // The open line's text is built with the same FormatString call from the ability entry for
        // the rolled line.
        Assert.Contains("BagMgr/goPanel/efcItems0/open/txtAbility: " + FormatString.TextEffectTitleValue(DataHandler.GetExtraAbility(line).abilityType, DataHandler.GetExtraAbility(line).abilityValue), Screen());
        Assert.Empty(EngineLoop.LoggedExceptions);
    }
}
