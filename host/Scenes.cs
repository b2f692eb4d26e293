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

        // Rows of buttons and parts a screen collects with GetComponentsInChildren and then indexes: manager, path (its field, then children), component, count.
        static readonly (Type Mgr, string Path, Type Comp, int Count)[] Rows =
        {
            (typeof(ShopMgr), "canvasUI/tabWrapLeft", typeof(ButtonIV), 9),           // one tab per eShopType 0..8 (ShopMgr.cs:384-396)
            (typeof(PassMgr), "canvasUI/tabWrapLeft", typeof(ButtonIV), 4),           // TabEvent/Monster/Level/Stage (PassMgr.cs:399-402)
            (typeof(PassMgr), "canvasUI/pages", typeof(ButtonIV), 10),
            (typeof(SettingMgr), "canvasUI/tabWrapTop/Child0", typeof(ButtonIV), 2),  // game, account (SettingMgr.cs:71-73)
            (typeof(SettingMgr), "canvasUI/svGame/Child0/Child0", typeof(Slider), 3), // bgm, effect, voice (SettingMgr.cs:194)
            (typeof(SettingMgr), "canvasUI/svGame/Child0/Child1", typeof(ButtonIV), 14), // 7 on/off pairs (SettingMgr.cs:195-202)
            (typeof(SettingMgr), "canvasUI/goPopupLang/wrapper", typeof(Toggle), 3),  // en, ko, ja (SettingMgr.cs:120-122)
            (typeof(SettingMgr), "canvasUI/goPopupCS", typeof(ButtonIV), 4),          // SettingMgr.cs:126-130
            (typeof(MaskMgr), "canvasUI/tabWrapTop", typeof(ButtonIV), 3),
            (typeof(MaskMgr), "leftWindow/groupSubTab3", typeof(ButtonIV), 3),
            (typeof(MaskMgr), "canvasUI/EffectLv", typeof(Image), 6),                 // 5 parts and the mask (MaskMgr.cs:126-145,265)
            (typeof(MaskMgr), "canvasUI/Arrows", typeof(Image), 5),                   // one between parts (MaskMgr.cs:347-354)
            (typeof(TreasureMgr), "canvasUI/tabWrapTop", typeof(ButtonIV), 2),        // TreasureMgr.cs:243-247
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
            Add<SampleAdsMgr>("SampleAdsMgr", roots);

            foreach (GameObject go in roots) go.SetActive(true);
        }

        // ---- GameScene ----

        public static void BuildGame()
        {
            List<GameObject> roots = new List<GameObject>();

            Add<GameUIMgr>("GameUIMgr", roots);
            Add<IVCameraController>("IVCameraController", roots);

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
            SetArray(battle, "txtTestDps", 18);             // one per TestDps slot (BattleMgr.8.cs:18)
            SetArray(battle, "txtTestDpsDam", 18);
            // The DPS texts sit on their own panel, which BattleMgr.8.cs:361-368 shows and hides by their parent.
            Transform dps = Child(battle.transform, "DpsPanel").transform;
            ((Component)Get(battle, "txtNormalAttackDpsDam")).transform.SetParent(dps, false);
            SetArray(battle, "canvasStageUnlock", 7);       // goToContent 0..6 (BattleMgr.5.cs:253-277)
            SetArray(battle, "sprUnlockContent", 7);

            // The hero's hit box (colObj's first child, placed on the target at each swing, IVCharacter.cs:323-331): a few units across, to reach the pack around the target.
            foreach (string f in new[] { "ivChar", "ivCharEnemy" })
                ((Transform)Get(Get(battle, f), "colObj")).GetChild(0).GetComponent<BoxCollider>().size = new Vector3(4f, 4f, 10f);
            // The fail panel's texts in (kind, go) pairs (BattleMgr.2.cs:375-379).
            Transform fail = ((Canvas)Get(battle, "canvasStageFail")).transform;
            for (int i = 0; i < 10; i++) Child(fail.Find("GroupButtonFailed"), "txt" + i).AddComponent<TextMeshProUGUI>();
            // The wave bar's capsules, one per wave (BattleMgr.2.cs:349-357).
            Transform capsules = ((Transform)Get(battle, "trfStageInfo")).Find("WaveBar").Find("Content");
            for (int i = 0; i < 10; i++) Child(capsules, "WaveCapsule" + i).AddComponent<Image>();
            // The stage reward window's 9 goods slots (BattleMgr.2.cs:359, BattleMgr.6.cs:557-).
            Transform goods = ((GameObject)Get(battle, "stageSuccessWindow")).transform.Find("bg").Find("GetGoodsScroll").GetChild(0);
            for (int i = 0; i < 9; i++) Child(goods, "GoodsItem" + i).AddComponent<GoodsItem>();
            // Windows and effects that show only when called.
            ((Canvas)Get(battle, "canvasStageFail")).enabled = false;
            foreach (string f in new[] { "stageSuccessWindow", "awakenSuccessWindow" }) ((GameObject)Get(battle, f)).SetActive(false);
            foreach (GameObject go in (GameObject[])Get(battle, "canvasStageUnlock")) go.SetActive(false);
            ((Component)Get(battle, "levelUpEffect")).gameObject.SetActive(false);
            // trfRB's children by index: the skill preset buttons, then the skill buttons (BattleMgr.2.cs:274-305).
            Transform rb = (Transform)Get(battle, "trfRB");
            if (DataHandler.PlayData != null)
            {
                for (int i = 0; i < DataHandler.PlayData.skillPresets.Length; i++) Child(rb, "btnPreset" + i);
                for (int i = 0; i < DataHandler.PlayData.skillPresets[0].Length; i++) Child(rb, "btnSkill" + i);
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
                for (int i = 1; i < path.Length; i++) t = t.Find(path[i]);
                for (int i = 0; i < r.Count; i++) Child(t, r.Comp.Name + i).AddComponent(r.Comp);
            }
            SetArray(mgrs[typeof(StageMgr)], "rewardListItem", 9);    // indices 0..8 (StageMgr.cs:336-)
            Component ev = mgrs[typeof(EventMgr)];
            SetArray(ev, "tabEvent", 12);
            SetArray(ev, "hotTimeBox", 4);
            SetArray(ev, "TabEventBadge", 6);     // indices 0..5 (EventMgr.cs:364-411)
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
                    pf.SetValue(list, EngineLoop.CreatePrefab(cell.Name).AddComponent(cell));
                }
            }
        }
    }
}
