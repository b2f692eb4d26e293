// The two scenes, built in code (no scene files here): the start scene (MainMgr and the managers that live on) and GameScene (battle and every screen manager).
using System;
using System.Collections.Generic;
using System.Reflection;
using DG.Tweening;
using EnhancedUI.EnhancedScroller;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using Object = UnityEngine.Object;

namespace GameHost
{
    public static class Scenes
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        // The cell class each scroll list's code casts its cells to, by "Manager.field".
        static readonly Dictionary<string, Type> CellTypes = new Dictionary<string, Type>
        {
            { "StageMgr.escrStage", typeof(EScrStage) },
            { "ShopMgr.escrItem", typeof(EScrShop) },
            { "ShopMgr.escrCos", typeof(EScrShopCos) },
            { "ShopMgr.escrPack", typeof(EScrShopPack) },
            { "PassMgr.escrPass", typeof(EScrPass) },
            { "QuestMgr.EScrDailyQuest", typeof(EScrQuest) },
            { "QuestMgr.EScrRepeatQuest", typeof(EScrQuest) },
            { "MailMgr.escrMail", typeof(EScrMail) },
            { "EventMgr.escrEventQuest", typeof(EScrQuest) },
            { "EventMgr.escrEventTradeRow", typeof(ExchangeRow) },
            { "EventMgr.escrRaise", typeof(EScrEventRaise) },
            { "NoticeMgr.escrNotice", typeof(EScrNotice) },
            { "TreasureMgr.escrTreasure", typeof(EScrTreasure) },
            { "BagMgr.escrGear", typeof(EScrGear) },
            { "BagMgr.escrConsume", typeof(EScrConsume) },
            { "BagMgr.escrOption", typeof(EScrEfcOption) },
            { "PetMgr.escrPet", typeof(EScrPet) },
            { "PetMgr.escrOption", typeof(EScrEfcOption) },
            { "SkillMgr.escrSkill", typeof(EScrSkill) },
            { "ProfileMgr.escrIcon", typeof(EScrIcon) },
            { "ProfileMgr.escrTitle", typeof(EScrTitle) },
            { "ChatMgr.escrChat", typeof(EScrChat) },
            { "ChatMgr.escrBlock", typeof(EScrChatBlock) },
            { "CustomizeMgr.escrCostume", typeof(EScrCostume) },
            { "CustomizeMgr.escrColor", typeof(EScrColor) },
            { "EnhanceMgr.escrGold", typeof(EScrGoldEnchance) },
            { "EnhanceMgr.escrPoint", typeof(EScrLvPointEnchance) },
            { "EnhanceMgr.escrAwaken", typeof(EscrAwakenItem) },
            { "EnhanceMgr.escrAutoOption", typeof(EScrAbilityAutoReroll) },
            { "DungeonMgr.escrDungeon", typeof(EscrDungeonItem) },
            { "GuardianMgr.escrDungeon", typeof(EscrAwakenItem) },
            { "GuardianMgr.escrGear", typeof(EScrGuardienAwakenGear) },
            { "GuardianMgr.escrOption", typeof(EScrEfcOption) },
            { "PvpMgr.escrRank", typeof(EScrPvpRank) },
            { "PvpMgr.escrTier", typeof(EScrPvpTier) },
            { "PvpMgr.escrReward", typeof(EScrPvpTierRew) },
        };

        // The slots a cell's InitCell collects with GetComponentsInChildren and then indexes: cell class, path under the cell ("" the cell), component (null: a plain child), count.
        static readonly (Type Cell, string Path, Type Comp, int Count)[] CellRows =
        {
            (typeof(EScrGear), "", typeof(GoodsItem), 4), (typeof(EScrGear), "locks", typeof(Image), 4),      // EScrGear.cs:35-39
            (typeof(EScrGear), "lvs", typeof(Image), 4), (typeof(EScrGear), "lvs", typeof(TextMeshProUGUI), 4),
            (typeof(EScrConsume), "", typeof(GoodsItem), 4),                                                   // EScrConsume.cs:27
            (typeof(EScrPet), "", typeof(GoodsItem), 4), (typeof(EScrPet), "locks", typeof(Image), 4),        // EScrPet.cs:30-38
            (typeof(EScrPet), "lvs", typeof(TextMeshProUGUI), 4), (typeof(EScrPet), "sets", typeof(Image), 4),
            (typeof(EScrSkill), "", typeof(GoodsItem), 4), (typeof(EScrSkill), "locks", typeof(Image), 4),    // EScrSkill.cs:31-43
            (typeof(EScrSkill), "lvs", typeof(Image), 4), (typeof(EScrSkill), "lvs", typeof(TextMeshProUGUI), 4),
            (typeof(EScrSkill), "sets", typeof(Image), 4),
            (typeof(EScrCostume), "", typeof(Button), 5), (typeof(EScrColor), "", typeof(Button), 5),          // EScrCostume.cs:36, EScrColor.cs:19
            (typeof(EScrTitle), "", typeof(Button), 2),                                                        // EScrTitle.cs:46
            (typeof(EScrGuardienAwakenGear), "", typeof(GoodsItem), 4), (typeof(EScrGuardienAwakenGear), "locks", typeof(Image), 4),
            (typeof(EScrPvpTier), "groupEffect", null, 4),                                                     // four ability slots, plain children (EScrPvpTier.cs:31-45)
            (typeof(EScrShop), "", null, 2), (typeof(EScrShopCos), "", null, 2),                               // two item slots a row (EScrShop.cs:40, EScrShopCos.cs:28)
            (typeof(EScrShopPack), "groupList", typeof(GoodsItem), 4),                                         // EScrShopPack.cs:50
        };

        // Rows of buttons and parts a screen collects with GetComponentsInChildren and then indexes: manager, path (its field, then children), component, count.
        static readonly (Type Mgr, string Path, Type Comp, int Count)[] Rows =
        {
            (typeof(ShopMgr), "canvasUI/tabWrapLeft", typeof(ButtonIV), 8),           // one tab per listed eShopType 0..7 (ShopMgr.cs:384-396, DataHandler.Fields.cs:229)
            (typeof(PassMgr), "canvasUI/tabWrapLeft", typeof(ButtonIV), 4),           // TabEvent/Monster/Level/Stage (PassMgr.cs:399-402)
            (typeof(PassMgr), "canvasUI/pages", typeof(ButtonIV), 10),
            (typeof(SettingMgr), "canvasUI/tabWrapTop/Child0", typeof(ButtonIV), 2),  // game, account (SettingMgr.cs:71-73)
            (typeof(SettingMgr), "canvasUI/goPopupLang/wrapper", typeof(Toggle), 3),  // en, ko, ja (SettingMgr.cs:120-122)
            (typeof(SettingMgr), "canvasUI/goPopupCS", typeof(ButtonIV), 4),          // SettingMgr.cs:126-130
            (typeof(MaskMgr), "canvasUI/tabWrapTop", typeof(ButtonIV), 3),
            (typeof(MaskMgr), "leftWindow/groupSubTab3", typeof(ButtonIV), 3),
            (typeof(MaskMgr), "canvasUI/EffectLv", typeof(Image), 6),                 // 5 parts and the mask (MaskMgr.cs:126-145,265)
            (typeof(MaskMgr), "canvasUI/Arrows", typeof(Image), 5),                   // one between parts (MaskMgr.cs:347-354)
            (typeof(TreasureMgr), "canvasUI/tabWrapTop", typeof(ButtonIV), 2),        // TreasureMgr.cs:243-247
            (typeof(PetMgr), "ppRarityCheck/tgls", typeof(Toggle), 7),               // Normal..Myth (IVPpRarityCheck.cs:42,64-70)
            (typeof(CustomizeMgr), "ppItemsUseTo/uses", typeof(GoodsItem), 1),        // the colour compose popup's one use slot (IVPpItemsUseTo.cs:38)
        };

        // The screens whose manager was missing show and hide by a panel (goPanel and its sub-panels): their parts sit under it.
        static readonly (Type Mgr, string Group, string[] Fields)[] Panels =
        {
            (typeof(BagMgr), "goPanel", new[] { "goTabs", "txtTitle", "txtSelName", "txtSelInfo", "txtEfcAddCost", "efcItems", "escrGear", "escrConsume", "escrOption", "ppItemUse",
                "txtEnhanceCost", "txtAwakenCost", "ppItemUseTo" }),
            (typeof(PetMgr), "goPanel", new[] { "txtTitle", "txtSelName", "txtSelInfo", "txtPreset", "txtEfcAddCost", "txtEnhanceCost", "txtAwakenCost", "efcItems", "escrPet", "escrOption", "ppRarityCheck" }),
            (typeof(SkillMgr), "goPanel", new[] { "txtTitle", "txtSelName", "txtSelInfo", "txtPreset", "txtEnhanceCost", "txtAwakenCost", "escrSkill" }),
            (typeof(CustomizeMgr), "goPanel", new[] { "txtTitle", "txtSelName", "escrCostume", "escrColor", "txtPalette", "ppItemsUseTo" }),
            (typeof(ProfileMgr), "goPanel", new[] { "txtTitle", "txtSelName", "txtSelInfo", "txtOwnEffect", "escrIcon", "escrTitle" }),
            (typeof(GuardianMgr), "goAwakenPanel", new[] { "txtEfcAddCost", "efcItems", "escrOption" }),
            (typeof(GuardianMgr), "goPanel", new[] { "goAwakenPanel", "txtTitle", "txtLevel", "txtExp", "txtAddExp", "slotItems", "escrGear", "escrDungeon" }),
            (typeof(DungeonMgr), "goPanel", new[] { "txtTitle", "txtTicket", "txtReward", "goodsRewards", "escrDungeon" }),
            (typeof(ChatMgr), "goUserMenu", new[] { "txtUserName" }),
            (typeof(ChatMgr), "goBlockPanel", new[] { "escrBlock" }),
            (typeof(ChatMgr), "goPanel", new[] { "goUserMenu", "goBlockPanel", "txtTitle", "txtMyName", "inputChat", "escrChat" }),
            (typeof(GachaMgr), "goPanel", new[] { "goTabs", "txtTitle", "txtLevel", "txtExp", "txtLvReward" }),
            (typeof(PvpMgr), "goPanel", new[] { "txtTitle", "txtTier", "txtPoint", "txtTicket", "escrRank", "escrTier", "escrReward", "myRank", "rewItems" }),
            (typeof(PvpMgr), "goResult", new[] { "txtResult", "txtResultInfo" }),
            (typeof(PassMgr), "canvasUI", new[] { "escrPass" }),
        };

        // The screen managers of GameScene, each on its own root object.
        static readonly Type[] Screens =
        {
            typeof(StageMgr), typeof(ShopMgr), typeof(PassMgr), typeof(QuestMgr), typeof(MissionMgr), typeof(MailMgr),
            typeof(AttendMgr), typeof(EventMgr), typeof(SettingMgr), typeof(NoticeMgr), typeof(SleepModeMgr), typeof(AdBuffMgr),
            typeof(TreasureMgr), typeof(MaskMgr), typeof(GoodsInfo), typeof(VirtualPad), typeof(DungeonMgr), typeof(EnhanceMgr),
            typeof(BagMgr), typeof(PetMgr), typeof(SkillMgr), typeof(ProfileMgr), typeof(GuardianMgr), typeof(ChatMgr),
            typeof(PvpMgr), typeof(CustomizeMgr), typeof(GachaMgr),
        };

        // ---- the start scene ----

        public static void BuildStart()
        {
            List<GameObject> roots = new List<GameObject>();

            MainMgr main = Add<MainMgr>("MainMgr", roots);
            foreach (string f in new[] { "txtSvNames", "txtSvInfos", "btnSvSelect", "txtSvNames_2", "txtSvInfos_2" }) SetArray(main, f, 3);
            SetArray(main, "toggleTermsCheck", 4);
            SetArray(main, "txtTermsCheck", 4);
            SetArray(main, "txtTermsViewBtn", 2);
            // Each group holds its texts, and starts hidden until the flow shows it.
            Under(main, "objTerms", "txtTermsTitle", "txtTermsConfirm", "txtAllTermsConfirm", "txtTermsCheck", "txtTermsViewBtn", "toggleTermsCheck", "termsConfirm");
            Under(main, "groupServer", "txtLoginInfo", "txtLoginSv", "txtLoginChar", "txtSvNames", "txtSvInfos");
            Under(main, "groupServer_2", "txtSvNames_2", "txtSvInfos_2", "btnSvSelect", "txtMainServerConfirm");
            Under(main, "groupLogin", "txtMainServer", "btnSvHamburger");
            Under(main, "loadingBar", "loadingPercent");
            foreach (string f in new[] { "objTerms", "groupServer_2", "objGuestLogin", "objGoogleLogin", "loadingBar" })
                ((Get(main, f) as Component)?.gameObject ?? (GameObject)Get(main, f)).SetActive(false);
            Transform popups = (Transform)Get(main, "trfPopup");
            Transform p1 = popups.Find("popup1Buttons");
            for (int i = 0; i < 2; i++) Child(p1, "popup1Button" + i).AddComponent<IVPp1Button>();
            // The popups start hidden: an active one counts as open (IVPp1Button.IsOpen), and MainMgr.OpenPopup1Button skips it.
            foreach (Transform t in new[] { p1.GetChild(0), p1.GetChild(1), popups.Find("popup2Button"), popups.Find("toastTop"), popups.Find("CheckNetwork").GetChild(0) }) t.gameObject.SetActive(false);

            SoundMgr sound = Add<SoundMgr>("SoundMgr", roots);
            Array names = Enum.GetValues(typeof(SoundName));
            Sound[] sfx = new Sound[names.Length];
            for (int i = 0; i < sfx.Length; i++)
                sfx[i] = new Sound { name = (SoundName)names.GetValue(i), clip = new AudioClip { name = names.GetValue(i).ToString() } };
            Set(sound, "sfx", sfx);

            Add<SvConnectManager>("SvConnectManager", roots);
            Add<AdsMgr>("AdsMgr", roots);
            Add<IapMgr>("IapMgr", roots);
            Add<FirebaseLoginMgr>("FirebaseLoginMgr", roots);

            foreach (GameObject go in roots) go.SetActive(true);
        }

        // ---- GameScene ----

        public static void BuildGame()
        {
            List<GameObject> roots = new List<GameObject>();

            GameUIMgr ui = Add<GameUIMgr>("GameUIMgr", roots);
            Under(ui, "goHotTime", "txtHotTime");       // the hot-time timer shows only while its box does
            // The goods popup's tiles, up to 3 lines of 11 (IVPpGoods.cs:26,40-60).
            Transform ppGoods = ((Component)Get(ui, "ppGoods")).transform.Find("wrapper");
            for (int i = 0; i < 33; i++) Child(ppGoods, "GoodsNameItem" + i).AddComponent<GoodsNameItem>();
            Add<IVCameraController>("IVCameraController", roots);
            Add<SampleAdsMgr>("SampleAdsMgr", roots);       // not kept across scenes: it serves GameScene's shop and buff ads

            BattleMgr battle = Add<BattleMgr>("BattleMgr", roots);
            Set(battle, "prfEnemy", Prefab<IVMonster>("Enemy").gameObject);
            Set(battle, "prfHpEnemy", Prefab<HpBar>("HpEnemy").gameObject);
            Set(battle, "prfDmgTxt", DamageText("DmgTxt"));
            Set(battle, "prfCharDmgTxt", DamageText("CharDmgTxt"));
            DropItemObject drop = Prefab<DropItemObject>("DropItem");
            SetArray(drop, "itemSprite", Enum.GetValues(typeof(BattleMgr.DropItemKind)).Length);
            Set(battle, "prfDropItem", drop);
            SetArray(battle, "ivPets", 4);
            SetArray(battle, "ivPetsEnemy", 4);
            SetArray(battle, "ivsummons", 4);
            SetArray(battle, "ivsummonsEnemy", 4);
            SetArray(battle, "ptcGoldDrops", 5);
            SetArray(battle, "txtTestDps", 18);             // one per TestDps slot (BattleMgr.State.cs:18)
            SetArray(battle, "txtTestDpsDam", 18);
            // The DPS texts sit on their own panel, which BattleMgr.State.cs:361-368 shows and hides by their parent.
            Transform dps = Child(battle.transform, "DpsPanel").transform;
            ((Component)Get(battle, "txtNormalAttackDpsDam")).transform.SetParent(dps, false);
            SetArray(battle, "canvasStageUnlock", 7);       // goToContent 0..6 (BattleMgr.Damage.cs:253-277)
            SetArray(battle, "sprUnlockContent", 7);

            // The hero's hit box (colObj's first child, placed on the target at each swing, IVCharacter.cs:323-331): a few units across, to reach the pack around the target.
            foreach (string f in new[] { "ivChar", "ivCharEnemy" })
                ((Transform)Get(Get(battle, f), "colObj")).GetChild(0).GetComponent<BoxCollider>().size = new Vector3(4f, 4f, 10f);
            // Each guardian follows its hero (IVGuardian.trfTarget, set in the inspector).
            Set(Get(battle, "ivGuardian"), "trfTarget", ((Component)Get(battle, "ivChar")).transform);
            Set(Get(battle, "ivGuardianEnemy"), "trfTarget", ((Component)Get(battle, "ivCharEnemy")).transform);
            // The fail panel's texts in (kind, go) pairs (BattleMgr.InitObject.cs:375-379).
            Transform fail = ((Canvas)Get(battle, "canvasStageFail")).transform;
            for (int i = 0; i < 10; i++) Child(fail.Find("GroupButtonFailed"), "txt" + i).AddComponent<TextMeshProUGUI>();
            // The wave bar's capsules, one per wave (BattleMgr.InitObject.cs:349-357).
            Transform capsules = ((Transform)Get(battle, "trfStageInfo")).Find("WaveBar").Find("Content");
            for (int i = 0; i < 10; i++) Child(capsules, "WaveCapsule" + i).AddComponent<Image>();
            // The stage reward window's 9 goods slots (BattleMgr.InitObject.cs:359, BattleMgr.Targets.cs:557-).
            Transform goods = ((GameObject)Get(battle, "stageSuccessWindow")).transform.Find("bg").Find("GetGoodsScroll").GetChild(0);
            for (int i = 0; i < 9; i++) Child(goods, "GoodsItem" + i).AddComponent<GoodsItem>();
            // Windows and effects that show only when called.
            ((Canvas)Get(battle, "canvasStageFail")).enabled = false;
            foreach (string f in new[] { "stageSuccessWindow", "awakenSuccessWindow" }) ((GameObject)Get(battle, f)).SetActive(false);
            foreach (GameObject go in (GameObject[])Get(battle, "canvasStageUnlock")) go.SetActive(false);
            ((Component)Get(battle, "levelUpEffect")).gameObject.SetActive(false);
            // trfRB's children by index: the skill preset buttons, then the skill buttons (BattleMgr.InitObject.cs:274-305).
            Transform rb = (Transform)Get(battle, "trfRB");
            if (DataHandler.PlayData != null)
            {
                for (int i = 0; i < DataHandler.PlayData.skillPresets.Length; i++) Child(rb, "btnPreset" + i);
                for (int i = 0; i < DataHandler.PlayData.skillPresets[0].Length; i++) Child(rb, "btnSkill" + i);
                // The skills' objects (inspector dictionaries, BattleMgr.State.cs:37-38: the hero's, then the PvP opponent's), one per active skill, each with the plainest steps: hit the target once (IVSkill.cs:790).
                foreach (string side in new[] { "", "Enemy" })
                {
                    Dictionary<int, IVSkill> skills = (Dictionary<int, IVSkill>)Get(battle, "dicIvSkill" + side);
                    foreach (int id in DataHandler.GetSkillActives().Keys)
                    {
                        IVSkill skill = Child(battle.transform, "skill" + side + id).AddComponent<IVSkill>();
                        UnityEngine.Events.UnityEvent hit = new UnityEngine.Events.UnityEvent();
                        hit.AddListener(skill.SendDamageSingle);
                        Set(skill, "skillType", TorbeLor.eSkillType.OneValueAtTarget);
                        Set(skill, "skillSequences", new[] { new IVSkill.stSkillSequence { time = 0.2f, method = hit } });
                        skill.idNumber = id;
                        Object.Destroy(((Component)Get(skill, "summon")).gameObject);     // no summon in these steps
                        Set(skill, "summon", null);
                        skill.gameObject.SetActive(false);
                        skills[id] = skill;
                    }
                }
            }
            // Summons show only when summoned (their OnEnable plays the warp-in).
            foreach (IVSummon s in (IVSummon[])Get(battle, "ivsummons")) s.gameObject.SetActive(false);
            foreach (IVSummon s in (IVSummon[])Get(battle, "ivsummonsEnemy")) s.gameObject.SetActive(false);

            Dictionary<Type, Component> mgrs = new Dictionary<Type, Component>();
            foreach (Type t in Screens)
            {
                // VirtualPad sits on a canvas (its Awake reads the parent's Canvas).
                Component mgr = t == typeof(VirtualPad) ? Child(Add<Canvas>("VirtualPadCanvas", roots).transform, t.Name).AddComponent(t) : Add(t, t.Name, roots);
                SetCells(mgr);
                CloseCanvases(mgr);
                mgrs[t] = mgr;
            }
            foreach (var r in Rows)
            {
                string[] path = r.Path.Split('/');
                object first = Get(mgrs[r.Mgr], path[0]);
                Transform t = first as Transform ?? (first as Component)?.transform ?? ((GameObject)first).transform;
                AddRow(t, string.Join("/", path, 1, path.Length - 1), r.Comp, r.Count);
            }
            SetArray(mgrs[typeof(StageMgr)], "rewardListItem", 9);    // indices 0..8 (StageMgr.cs:336-)
            Under(mgrs[typeof(StageMgr)], "canvasUI", "escrStage", "txtRewardList", "rewardListItem");     // the list and the reward preview are on the stage screen
            SetArray(mgrs[typeof(GuardianMgr)], "slotItems", 8);      // the chosen growth materials, one slot each
            SetArray(mgrs[typeof(PvpMgr)], "rewItems", 4);             // one per weekly try reward (dPvp.LocalData missions)
            // The three extra-option lines of the bag, pet and guardian screens, each lock toggle wired to ToggleLock; iType names the screen it reprices (EfcAddItem.cs:149-159).
            foreach (var (t, itype) in new[] { (typeof(BagMgr), 200), (typeof(PetMgr), 241), (typeof(GuardianMgr), 900) })
            {
                SetArray(mgrs[t], "efcItems", 3);
                foreach (EfcAddItem e in (EfcAddItem[])Get(mgrs[t], "efcItems"))
                {
                    Set(e, "iType", itype);
                    e.GetComponent<Toggle>().onValueChanged.AddListener(on => e.ToggleLock(on));
                }
            }
            foreach (var p in Panels) Under(mgrs[p.Mgr], p.Group, p.Fields);
            // The spirit-compose popup's rarity toggles, each wired to its ToggleCheck.
            IVPpRarityCheck rarity = (IVPpRarityCheck)Get(mgrs[typeof(PetMgr)], "ppRarityCheck");
            foreach (Toggle t in rarity.transform.Find("tgls").GetComponentsInChildren<Toggle>(true)) t.onValueChanged.AddListener(on => rarity.ToggleCheck());
            // The enhance screen's 6 awaken slots, each lock toggle wired to its AwakenLockButton, and the 2 stop-rarity toggles (Legend, Mystic: RareityAutoReroll.cs:23-31).
            Component enh = mgrs[typeof(EnhanceMgr)];
            SetArray(enh, "awakenItems", 6);
            foreach (AwakenItem a in (AwakenItem[])Get(enh, "awakenItems"))
                a.transform.Find("AwakenUnlock").Find("btnLock").GetComponent<Toggle>().onValueChanged.AddListener(on => a.AwakenLockButton());
            SetArray(enh, "rareityRerolls", 2);
            foreach (RareityAutoReroll r in (RareityAutoReroll[])Get(enh, "rareityRerolls"))
            {
                Set(r, "rareity", r.name == "rareityRerolls0" ? TorbeLor.eRarity.Legend : TorbeLor.eRarity.Mystic);
                r.transform.Find("CheckBox").GetComponent<Toggle>().onValueChanged.AddListener(on => r.CheckBoxClick());
            }
            Under(enh, "goPanel", "awakenItems", "rareityRerolls", "escrGold", "escrPoint", "escrAwaken", "escrAutoOption",
                "txtTitle", "txtPlayerLv", "txtPlayerExp", "txtAtk", "txtHp", "txtCrtDam", "txtCrtRate", "txtRerollCost");   // all of the screen closes with its panel
            // The treasure list sits in its scroll view on the canvas; the normal tab is open, the rare one locked ("coming soon", TreasureMgr.cs:226-229).
            Component trs = mgrs[typeof(TreasureMgr)];
            Transform trsUI = ((Canvas)Get(trs, "canvasUI")).transform;
            ((Component)Get(trs, "escrTreasure")).transform.SetParent(trsUI.Find("SvTreasure"), false);
            trsUI.Find("tabWrapTop").GetChild(0).Find("lock").gameObject.SetActive(false);
            // The shop's lists sit in the groups ReloadList shows (ShopMgr.cs:513-560); item cells hold 4 price sprites (EScrShop.cs:150), pack info 4 reward rows (ShopMgr.cs:204).
            Component shop = mgrs[typeof(ShopMgr)];
            Transform shopUI = ((Canvas)Get(shop, "canvasUI")).transform;
            foreach (var (list, group) in new[] { ("escrItem", "SvItem"), ("escrCos", "SvCos"), ("escrPack", "SvPack") })
                ((Component)Get(shop, list)).transform.SetParent(shopUI.Find(group), false);
            SetArray((Component)Get(Get(shop, "escrItem"), "cellViewPrefab"), "sprBtn", 4);
            AddRow(((Canvas)Get(shop, "canvasPackInfo")).transform, "SvReward/Child0", null, 4);
            shopUI.Find("popup1Button").gameObject.SetActive(false);
            Component ev = mgrs[typeof(EventMgr)];
            SetArray(ev, "tabEvent", 12);
            SetArray(ev, "hotTimeBox", 4);
            SetArray(ev, "TabEventBadge", 6);     // indices 0..5 (EventMgr.cs:364-411)
            // The tabs sit on the events canvas, each event's panel in the event popup (the HUD's hot time opens it alone); the popup and panels open by SetActive.
            Under(ev, "canvasUI", "tabEvent");
            Under(ev, "eventPopUp", "canvasHotTimeUI", "canvasGrowMissionUI", "canvasMarimoExchangeUI", "goCanvasRouletteUI", "goCanvasRaiseUI");
            Under(ev, "canvasHotTimeUI", "hotTimeBox");
            Under(ev, "canvasGrowMissionUI", "escrEventQuest");
            Under(ev, "canvasMarimoExchangeUI", "escrEventTradeRow");
            Under(ev, "goCanvasRouletteUI", "rouletteTitle");
            Under(ev, "goCanvasRaiseUI", "escrRaise");
            foreach (string f in new[] { "eventPopUp", "canvasHotTimeUI", "canvasGrowMissionUI", "canvasMarimoExchangeUI", "goCanvasRouletteUI", "goCanvasRaiseUI" })
                ((Get(ev, f) as Component)?.gameObject ?? (GameObject)Get(ev, f)).SetActive(false);
            // The roulette's 8 milestone slots and 8 wheel slots (an image with its text, EventMgr.cs:1404-1463), the raise cell's 2 slots (EScrEventRaise.cs:20), the reward event's 4 rows (EventMgr.cs:315-316).
            Transform roulette = ((GameObject)Get(ev, "goCanvasRouletteUI")).transform;
            Transform wheel = roulette.Find("groupRight").Find("roulette");
            for (int i = 0; i < 8; i++)
            {
                Child(roulette.Find("groupLeft"), "slot" + i);
                GameObject prop = Child(wheel, "prop" + i);
                prop.AddComponent<Image>();
                Child(prop.transform, "txt").AddComponent<TextMeshProUGUI>();
            }
            Transform raiseCell = ((Component)Get(Get(ev, "escrRaise"), "cellViewPrefab")).transform;
            for (int i = 0; i < 2; i++) Child(raiseCell, "item" + i);
            Transform reward = ((Canvas)Get(ev, "rewardCanvas")).transform;
            for (int i = 0; i < 4; i++)
            {
                Child(reward.Find("RewardText"), "txt" + i).AddComponent<TextMeshProUGUI>();
                Child(reward.Find("Goods"), "goods" + i).AddComponent<GoodsItem>();
            }
            // The mail list on its canvas; the quest lists in the groups their tabs show (QuestMgr.cs:91-94,164-192); the notice list in the group the detail hides (NoticeMgr.cs:56,165).
            Under(mgrs[typeof(MailMgr)], "canvasUI", "escrMail");
            Transform questUI = ((Canvas)Get(mgrs[typeof(QuestMgr)], "canvasUi")).transform;
            ((Component)Get(mgrs[typeof(QuestMgr)], "EScrDailyQuest")).transform.SetParent(questUI.Find("DailyQuest"), false);
            ((Component)Get(mgrs[typeof(QuestMgr)], "EScrRepeatQuest")).transform.SetParent(questUI.Find("RepeatQuest"), false);
            ((Component)Get(mgrs[typeof(NoticeMgr)], "escrNotice")).transform.SetParent(((Canvas)Get(mgrs[typeof(NoticeMgr)], "canvasNoticeUI")).transform.Find("SvNotice"), false);
            // The guide mission panel starts unfolded: its open button and reverse arrow hidden (what FoldOpenCloseUi(true) leaves, MissionMgr.cs:264-266).
            Transform mission = ((Canvas)Get(mgrs[typeof(MissionMgr)], "canvasUi")).transform;
            mission.Find("btnOpen").gameObject.SetActive(false);
            mission.Find("MainPanel").Find("imgArrowRev").gameObject.SetActive(false);
            // Settings: a row per volume slider (bgm, effect, voice; its change event wired) and per on/off pair (7), its label first (SettingMgr.cs:75-86,194-202); the popups and the test panel open by SetActive.
            SettingMgr setting = (SettingMgr)mgrs[typeof(SettingMgr)];
            Transform settingUI = ((Canvas)Get(setting, "canvasUI")).transform;
            for (int i = 0; i < 10; i++)
            {
                Transform row = Child(settingUI.Find("svGame").GetChild(0).GetChild(i < 3 ? 0 : 1), "row" + i).transform;
                Child(row, "txtT").AddComponent<TextMeshProUGUI>();
                if (i < 3)
                {
                    Action changed = new Action[] { setting.OnVolBgmChange, setting.OnVolEfcChange, setting.OnVolVoiceChange }[i];
                    Child(row, "sld").AddComponent<Slider>().onValueChanged.AddListener(v => changed());   // the slider's change event
                }
                else { Child(row, "btnOn").AddComponent<ButtonIV>(); Child(row, "btnOff").AddComponent<ButtonIV>(); }
            }
            foreach (string f in new[] { "goPopupName", "goPopupLang", "goPopupCS", "groupTest" }) settingUI.Find(f).gameObject.SetActive(false);
            // The sleep screen's wake slider, wired to its handler (SleepModeMgr.cs:188; found at :40).
            SleepModeMgr sleep = (SleepModeMgr)mgrs[typeof(SleepModeMgr)];
            sleep.canvasUI.transform.Find("SortingCanvas").Find("sldWaken").GetChild(0).GetComponent<Slider>().onValueChanged.AddListener(v => sleep.setSlideValue());
            // Windows that live on a closed canvas, or open by SetActive.
            Under(mgrs[typeof(AdBuffMgr)], "canvasUI", "bg", "imgAd");
            foreach (string f in new[] { "canvasAttendSevenUI", "canvasAttendTenUI" }) ((GameObject)Get(mgrs[typeof(AttendMgr)], f)).SetActive(false);

            foreach (GameObject go in roots) go.SetActive(true);
        }

        // ---- helpers ----

        // A root object, inactive until the scene is complete (so every Awake sees its fields set, as on a scene load).
        static T Add<T>(string name, List<GameObject> roots) where T : Component
        {
            return (T)Add(typeof(T), name, roots);
        }

        static Component Add(Type type, string name, List<GameObject> roots)
        {
            GameObject go = new GameObject(name);
            go.SetActive(false);
            roots.Add(go);
            return go.AddComponent(type);
        }

        // Moves the objects of the owner's fields (single or array) under the object of field `group`.
        static void Under(Component owner, string group, params string[] fields)
        {
            object g = Get(owner, group);
            Transform parent = g as Transform ?? (g as Component)?.transform ?? ((GameObject)g).transform;
            foreach (string f in fields)
            {
                object v = Get(owner, f);
                foreach (object o in v is Array a ? a : new[] { v })
                    (o as Component ?? ((GameObject)o).transform).transform.SetParent(parent, false);
            }
        }

        // `count` children (with `comp`, if given) under the object at `path` below `t`.
        static void AddRow(Transform t, string path, Type comp, int count)
        {
            foreach (string p in path.Split('/', StringSplitOptions.RemoveEmptyEntries)) t = t.Find(p);
            for (int i = 0; i < count; i++)
            {
                GameObject go = Child(t, (comp?.Name ?? "Child") + i);
                if (comp != null) go.AddComponent(comp);
            }
        }

        static GameObject Child(Transform parent, string name)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent, false);
            return go;
        }

        // A prefab (outside the scene) carrying T.
        static T Prefab<T>(string name) where T : Component
        {
            return EngineLoop.CreatePrefab(name).AddComponent<T>();
        }

        static GameObject DamageText(string name)
        {
            GameObject go = EngineLoop.CreatePrefab(name);
            go.AddComponent<TextMeshProUGUI>();
            go.AddComponent<DOTweenAnimation>();
            return go;
        }

        static FieldInfo Field(object target, string name)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, Flags | BindingFlags.DeclaredOnly);
                if (f != null) return f;
            }
            throw new MissingFieldException(target.GetType().Name, name);
        }

        static object Get(object target, string name) { return Field(target, name).GetValue(target); }

        static void Set(object target, string name, object value) { Field(target, name).SetValue(target, value); }

        // An array field of n elements, each a new child of the owner named after the field (or a blank asset).
        static void SetArray(Component owner, string name, int n)
        {
            FieldInfo f = Field(owner, name);
            Type et = f.FieldType.GetElementType();
            Array a = Array.CreateInstance(et, n);
            for (int i = 0; i < n; i++)
            {
                GameObject go = null;
                if (et == typeof(GameObject) || typeof(Component).IsAssignableFrom(et)) go = Child(owner.transform, name + i);
                object v;
                if (et == typeof(GameObject)) v = go;
                else if (et == typeof(Transform)) v = go.transform;
                else if (typeof(Component).IsAssignableFrom(et)) v = go.GetComponent(et) ?? go.AddComponent(et);
                else v = Activator.CreateInstance(et, true);
                if (v is Object o && go == null) o.name = name + i;
                a.SetValue(v, i);
            }
            f.SetValue(owner, a);
        }

        // A screen starts closed: its canvases disabled.
        static void CloseCanvases(Component mgr)
        {
            for (Type t = mgr.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Flags | BindingFlags.DeclaredOnly))
                    if (f.FieldType == typeof(Canvas) && f.GetValue(mgr) is Canvas c && c) c.enabled = false;
        }

        // Gives each scroll list of the manager a cell prefab of the class its code expects.
        static void SetCells(Component mgr)
        {
            for (Type t = mgr.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Flags | BindingFlags.DeclaredOnly))
                {
                    if (!typeof(EScrController).IsAssignableFrom(f.FieldType)) continue;
                    if (!CellTypes.TryGetValue(mgr.GetType().Name + "." + f.Name, out Type cell))
                        throw new InvalidOperationException("no cell class for " + mgr.GetType().Name + "." + f.Name);
                    EScrController list = (EScrController)f.GetValue(mgr);
                    if (list == null) f.SetValue(mgr, list = Child(mgr.transform, f.Name).AddComponent<EScrController>());
                    FieldInfo pf = Field(list, "cellViewPrefab");
                    if (pf.GetValue(list) is Component old && old) Object.Destroy(old.gameObject);
                    Component prefab = EngineLoop.CreatePrefab(cell.Name).AddComponent(cell);
                    foreach (var r in CellRows)
                        if (r.Cell == cell) AddRow(prefab.transform, r.Path, r.Comp, r.Count);
                    pf.SetValue(list, prefab);
                    list.scroller.Delegate = list;      // as its Start does: a list under a panel that starts hidden loads before its Start runs
                }
            }
        }
    }
}
