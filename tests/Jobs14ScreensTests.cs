using System;
using System.IO;
using System.Linq;
using System.Reflection;
using GameHost;
using UnityEngine;
using UnityStandIn;
using Xunit;

// J39-J48, the screens whose manager was missing, played the way the host plays them: its scene builders and loop, the server stand-in in-process, a fresh save folder.
[Collection("Game")]
public class Jobs14ScreensTests : IDisposable
{
    const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

    public Jobs14ScreensTests()
    {
        string saves = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Boot.Start(new Settings { SaveDir = saves, Quiet = true });
    }

    public void Dispose()
    {
        Boot.Stop();
    }

    static bool RunUntil(Func<bool> done, float limit)
    {
        for (float t = 0; t < limit && !done(); t += 0.5f) Boot.Run(0.5f);
        return done();
    }

    static bool Received(string path)
    {
        return Boot.Server.Received.Any(r => r.Path.EndsWith(path));
    }

    static string Screen()
    {
        return string.Join("\n", Commands.Screen());
    }

    static void Tap(string line)
    {
        Commands.Run(line);
        Boot.Run(0.2f);
    }

    // The active list cell of class T showing row `row` (the scroller names its cells by row).
    static T Cell<T>(int row) where T : Component
    {
        return EngineLoop.FindAll<T>().First(c => c.gameObject.activeInHierarchy && c.name == "Cell" + row.ToString("D4"));
    }

    static object Field(object owner, string name)
    {
        for (Type t = owner as Type ?? owner.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(name, Any | BindingFlags.DeclaredOnly);
            if (f != null) return f.GetValue(owner is Type ? null : owner);
        }
        throw new MissingFieldException(name);
    }

    // A first launch: terms, guest login, server 1, until play starts in GameScene.
    static void LogIn()
    {
        Boot.Run(3);
        Commands.Run("MainMgr.CheckAllTermsInteractive");
        Commands.Run("MainMgr.TermsCheck");
        Boot.Run(2);
        Commands.Run("MainMgr.BtnLoginPress");
        Assert.True(RunUntil(() => Screen().Contains("MainMgr/groupServer_2/txtSvNames_20: "), 10), "no server list");
        Commands.Run("MainMgr.SelectServerToggle 1");
        Commands.Run("MainMgr.ConfirmServer");
        Assert.True(RunUntil(() => EngineLoop.ActiveScene == "GameScene" && (bool)Field(typeof(SingleMgr), "B_PLAY"), 60), "play did not start");
    }

    static readonly int[] GearTypes = { 201, 211, 212, 213, 221, 222, 223 };

    [Fact]
    public void J39_BagOpensAGearBoxAndEquipsTheGear()
    {
        LogIn();
        Tap("MailMgr.OpenMail");
        Tap("MailMgr.BtnGetAll");                       // the welcome mails hold 5 gear boxes (account.json)
        Tap("MailMgr.CloseMail");
        Assert.Equal(5, DataHandler.GetBoxCount(1));

        Tap("SingleMgr.MoveContent BagConsume");
        Cell<EScrConsume>(0).OnBtnSelect(0);             // select, then a second tap opens the use popup
        Cell<EScrConsume>(0).OnBtnSelect(0);
        Tap("IVPpItemUse.BtnMaxPressed");
        Assert.Contains("BagMgr/ppItemUse/txtUse: -5", Screen());
        Tap("IVPpItemUse.BtnYesPressed");
        Assert.True(RunUntil(() => Received("box/open"), 5), "box/open not sent");
        Boot.Run(1);
        Assert.Equal(0, DataHandler.GetBoxCount(1));
        Assert.Contains("GameUIMgr/ppGoods/", Screen());

        // The boxes gave gear: its tab lists it, two taps equip it.
        int tab = Array.FindIndex(GearTypes, t => DataHandler.GetGearEquips(t).Values.Any(g => g.have));
        int type = GearTypes[tab];
        int id = DataHandler.GetGearEquips(type).Values.First(g => g.have).id;
        Tap("BagMgr.TabPress " + tab);
        Cell<EScrGear>((id - 1) / 4).OnBtnSelect((id - 1) % 4);
        Cell<EScrGear>((id - 1) / 4).OnBtnSelect((id - 1) % 4);
        Boot.Run(0.5f);
        Assert.Equal(id, DataHandler.GetEquipedGear(type));
        Assert.Contains("/set/Child0/txt: Equipped", Screen());
        Assert.DoesNotContain(EngineLoop.LoggedExceptions, e => !(e is DivideByZeroException));
    }
    [Fact]
    public void J40_PetsGoIntoThePresetInUseAndFight()
    {
        LogIn();
        Tap("SettingMgr.GetPetT");                       // the test panel's grant: pets 1-3
        Assert.True(RunUntil(() => Received("test/property"), 5), "test/property not sent");
        Tap("SingleMgr.MoveContent pet");
        Cell<EScrPet>(0).OnBtnSelect(1);                 // pet 2: select, then equip
        Cell<EScrPet>(0).OnBtnSelect(1);
        Boot.Run(1);
        Assert.Equal(0, DataHandler.GetEquipedPetIndex(2));
        Assert.Contains("PetMgr/escrPet/scroller/Container/Cell0000/sets/Image1/Child0: Equipped", Screen());
        IVPet pet = ((IVPet[])Field(Field(typeof(BattleMgr), "curMgr"), "ivPets"))[0];
        Assert.True(pet.IsPetOn());

        Tap("PetMgr.OnBtnPreset 1");                     // an empty preset: the pet leaves the field
        Assert.Contains("PetMgr/txtPreset: Preset 2", Screen());
        Assert.False(pet.IsPetOn());
        Tap("PetMgr.OnBtnPreset 0");
        Assert.True(pet.IsPetOn());
    }

    [Fact]
    public void J41_ALearnedSkillGoesIntoThePresetAnUnlearnedOneIsRefused()
    {
        LogIn();
        Tap("SingleMgr.MoveContent skillActive");
        Assert.Contains("SkillMgr/txtTitle: Active skills", Screen());
        int preset = DataHandler.PlayData.usePreset;
        Cell<EScrSkill>(0).OnBtnSelect(0);               // skill 1 (Lv.1): select, then equip
        Cell<EScrSkill>(0).OnBtnSelect(0);
        Boot.Run(0.5f);
        Assert.Contains(1, DataHandler.PlayData.skillPresets[preset]);
        Assert.Contains("SkillMgr/escrSkill/scroller/Container/Cell0000/sets/Image0/Child0: Equipped", Screen());

        Cell<EScrSkill>(0).OnBtnSelect(1);               // skill 2 is not learned
        Cell<EScrSkill>(0).OnBtnSelect(1);
        Boot.Run(0.5f);
        Assert.DoesNotContain(2, DataHandler.PlayData.skillPresets[preset]);
        Assert.Contains("You do not have it.", Screen());
    }

    [Fact]
    public void J42_AnOwnedOutfitAndAColourAreWorn()
    {
        LogIn();
        Tap("CustomizeMgr.OpenCustomize 0");
        Cell<EScrCostume>(0).OnBtnSelect(1);             // outfit 2, not owned yet: refused
        Cell<EScrCostume>(0).OnBtnSelect(1);
        Assert.Equal(1, DataHandler.PlayCostume.outfitId);
        Tap("SettingMgr.TestCosCloth");                  // the test panel's grant: outfit 2
        Assert.True(RunUntil(() => DataHandler.IsCosClothHave(2), 5), "outfit 2 not granted");
        Cell<EScrCostume>(0).OnBtnSelect(1);
        Boot.Run(0.5f);
        Assert.Equal(2, DataHandler.PlayCostume.outfitId);
        Assert.Contains("CustomizeMgr/txtSelName: Outfit 2", Screen());

        Tap("CustomizeMgr.TabPress 2");                  // hair colours: the one in the slot is listed
        int colour = CustomizeMgr.SGetColorId(0, 0, 0);
        Cell<EScrColor>(0).OnBtnSelect(0);
        Cell<EScrColor>(0).OnBtnSelect(0);
        Assert.Equal(colour, DataHandler.PlayCostume.hairColor);
        Assert.Contains("CustomizeMgr/txtSelName: Color " + colour, Screen());
    }
    [Fact]
    public void J43_ATitleEarnedInBattleIsUnlockedAndWorn()
    {
        LogIn();
        Tap("SingleMgr.MoveContent ProfileIcon");
        Cell<EScrIcon>(0).btnSelectIcon(1);             // icon 2 needs Lv.5: selected, not unlocked
        Cell<EScrIcon>(0).btnSelectIcon(1);
        Assert.Contains("ProfileMgr/txtSelInfo: Not owned", Screen());
        Assert.False(DataHandler.GetPlayerIcon(2).have);

        // Title 1 (battle) asks for 10 monsters: the idle battle earns it.
        Assert.True(RunUntil(() => DataHandler.GetTotalRecord().monsterKill >= 10, 300), "10 monsters not killed");
        Tap("SingleMgr.MoveContent ProfileTitleBattle");
        Cell<EScrTitle>(0).btnSelectTitle(0);
        Cell<EScrTitle>(0).btnSelectTitle(0);           // unlocks it
        Assert.True(DataHandler.GetPlayerTitle(1).have);
        Cell<EScrTitle>(0).btnSelectTitle(0);           // wears it
        Boot.Run(0.5f);
        Assert.Equal(1, DataHandler.PlayData.playerTitle);
        Assert.Contains("GameUIMgr/txtTitle: Title 1\n", Screen() + "\n");
    }
    [Fact]
    public void J44_GuardianGrowsOnSpareGearUpToTheLevelCap()
    {
        LogIn();
        DataHandler.AddGearEquip(201, 28, 4);           // the account holds 3 spare weapons 28 (a growth material)
        Tap("GuardianMgr.OpenGuardian 1");
        Assert.Contains("GuardianMgr/txtExp: 0/10", Screen());
        for (int i = 0; i < 4; i++) Cell<EScrGuardienAwakenGear>(0).OnBtnSelect(3);   // the 4th tap finds none left
        Boot.Run(0.2f);
        Assert.Equal(0, DataHandler.GetGearEquip(201, 28).count);
        Assert.Contains("GuardianMgr/txtAddExp: +" + 3 * DataHandler.Const.fourthGradeEquipExp, Screen());

        Tap("GoodsGuardianSlotItem.BtnPress");          // a material taken back returns to the bag
        Assert.Equal(1, DataHandler.GetGearEquip(201, 28).count);
        Tap("GuardianMgr.OnBtnGrowth");
        Assert.Equal(10, DataHandler.GetPlayGuardian(1).exp);   // capped at the level's max exp
        Assert.Contains("GuardianMgr/txtExp: 10/10", Screen());
        Assert.Contains("GuardianMgr/txtAddExp: +0", Screen());
    }
}
