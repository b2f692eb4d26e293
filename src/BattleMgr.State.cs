/*
 * Holds the battle manager's state and drives PvP rounds, test-mode damage-per-second labels,
 * dungeon type and timer setup, and the clear and fail reward screens. Static entry points forward
 * to the instance held in curMgr. A PvP round runs PreparePvp, then SStartPvp, while AddPvpDamage
 * moves the HP sliders, then EndPvp, which chains EndPvp2 and EndPvp3 with timed Invoke calls, and
 * SExitPvp returns to stage play by restarting seqStartStage. The DOTween sequences are shared:
 * PvP preparation and DungeonStart pause them, and the exit paths restart them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using TorbeLor;
using Sirenix.OdinInspector;
using UnityEngine.UI;
using Spine.Unity;
using System.Numerics;
using TMPro;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;

public partial class BattleMgr : SerializedMonoBehaviour
{
    /// <summary>
    /// Damage total per active skill in test mode, indexed by skill id minus one, so
    /// SSetTotalDamage accepts ids 1 to 18. Its length also sets the loops over txtTestDps, which
    /// must have at least 18 entries.
    /// </summary>
    BigInteger[] TestDps = new BigInteger[18];
    BigInteger TestNormalAttackDps = 0;
    /// <summary>
    /// Seconds counted by UpdateDpsOneSec and used as the DPS divisor. While it is zero the labels
    /// are not rewritten, so no division by zero occurs.
    /// </summary>
    int timeSec = 0;

    public static int I_InitCos { get; private set; } = 1;
    static readonly Vector3 V3_CharOrigin = new(-0f, -2f, -12f);
    /// <summary>
    /// PvP spawn points sit 10 units either side of the origin, where PreparePvp moves the camera,
    /// so the two fighters face each other across the centre.
    /// </summary>
    static readonly Vector3 V3_CharPvp = new(-10f, 0, 0);
    static readonly Vector3 V3_CharEnemyPvp = new(10f, 0, 0);
    static readonly Vector3 V3_SummonMin = new Vector3(-20f, 6 ,-40f);
    static readonly Vector3 V3_SummonMax = new Vector3(20f, 8, 40f);
    static readonly Vector3 V3_DgSummonMin = new Vector3(-20f, 5, -16f);
    static readonly Vector3 V3_DgSummonMax = new Vector3(20f, 13, -16f);
    /// <summary>
    /// Ten offsets: a row of four 3 units apart at y 0, then rows of three at y 3 and y -3.
    /// </summary>
    static readonly Vector3[] V3_AddSummons = new Vector3[]
    {
        new(-4.5f, 0,0), new(-1.5f, 0, 0), new(1.5f, 0,0), new(4.5f, 0,0), 
        new(-3, 3,0), new(0, 3,0), new(3, 3,0),
        new(-3, -3,0), new(0, -3,0), new(3, -3,0),
    };

    [SerializeField] Dictionary<int, IVSkill> dicIvSkill = new();
    [SerializeField] Dictionary<int, IVSkill> dicIvSkillEnemy = new();

    int iLoading = 1;

    float fTick = 0;
    float fTickSec = 0;

    // Costumes
    static readonly Color CLR_DamNormal = new Color(1, 1, 1);
    static readonly Color CLR_DamCritical = new Color(1, 0.21960784f, 0);
    static readonly Color CLR_CharDam = new Color(0.8f, 0.8f, 0.8f);

    /// <summary>
    /// Only BattleMgr can set this, and while it is true MoveToDir ignores input.
    /// </summary>
    public static bool doNotInterupt { get; private set; } = false;

    int iCosCloth = -1;
    int iCosWp = -1;

    int iCosClothEnemy = -1;
    int iCosWpEnemy = -1;
    int iCosHairEnemy = -1;
    int iCosTopEnemy = -1;
    int iCosEyeEnemy = -1;

    Texture2D tx2dCloth = null;
    Texture2D tx2dClothEnemy = null;

    // Auto
    bool bAutoSkill = true;
    bool bAutoSkillPrev = true;

    // Stage
    int iBgId = -1;
    eBgEffect bgEffect = eBgEffect.None;
    AsyncOperationHandle<SkeletonDataAsset>[] handleSpines = new AsyncOperationHandle<SkeletonDataAsset>[8];
    /// <summary>
    /// Seconds left in the fight. The default of 90 is replaced by the PvP timeout in PreparePvp or
    /// by the dungeon timeout in SetDungeonSetting.
    /// </summary>
    int iStageTimeLeft = 90;
    int iWave = 1;
    /// <summary>
    /// Set only when SetDungeonSetting runs with start true.
    /// </summary>
    int iTotalWave = 3;
    bool bRetry = false;
    bool bClear = false;
    bool bChangeArea = false;
    int iMonsterCount = 0;

    /// <summary>
    /// PreparePvp, DungeonStart and ExitPvp call these without null checks, so they must be built
    /// before any of those run.
    /// </summary>
    Sequence seqStartStage = null;
    Sequence seqDieStage = null;
    Sequence seqChangeStage = null;
    Sequence seqChangeArea = null;
    Sequence seqDungeonArea = null;
    Sequence seqDungeonStageArea = null;

    // Tutorial
    int iTalkChar = -1;
    int iTalkMax = 8;

    // Fafe In & Out
    int iFadeCnt = 0;

    // Item
    public enum DropItemKind
    {
        Gold,
        Exp,
        Box,
        ColorFlower,
        MemoryPiece,
        TradeEventCoin,
        RaiseEventCoin,
        RouletteEventCoin,
    }

    bool BgAndCameraChange = false;
    int iUseSkillid = -1;
    /// <summary>
    /// Pvp is pinned to 9, so value 8 is unused. The dungeon members take 1 to 7, one more than the
    /// num that SetBattleTypeDungeon maps to them.
    /// </summary>
    public enum BattleType
    {
        Stage,
        GoldDungeon,
        EnhanceStoneDungeon,
        PetDungeon,
        AwakenStoneDungeon,
        AwakenDungeon,
        GuardianDungeon,
        RelicDungeon,
        Pvp = 9,
    }
    BattleType battleType = BattleType.Stage;
    static BattleMgr curMgr = null;
    dPvpSpec specEnemy = null;

    int dropItemPoolCount = 100;
    int dropItemPoolCountNow = 0;
    /// <summary>
    /// Eight counters, the same number as DropItemKind has members.
    /// </summary>
    int[] dropItemCount = new int[8];
    Stack<int> dropChestKey = new Stack<int>();

    int bgShitf = 0;
    int waveMonCount = 0;
    private int shim = 0;
    bool doNotUnlockCheck = false;
    int goToContent = 0;

    int tradeEventMaxRate = 0;
    int tradeEventRandomRate = 0;
    int tradeEventItemCount = 0;

    int raiseEventMaxRate = 0;
    int raiseEventRandomRate = 0;
    int raiseEventItemCount = 0;

    int rouletteEventMaxRate = 0;
    int rouletteEventRandomRate = 0;
    int rouletteEventItemCount = 0;

    nStageRequest stageData = null;
    bool isUnlockCheck = false;

    #region JE
    /// <summary>
    /// Stops every stage sequence, skill, summon and reward before switching to PvP, so nothing
    /// from the stage keeps running into the duel.
    /// </summary>
    private void PreparePvp(
        dPvpSpec specmy,
        dPvpSpec specenemy)
    {
        seqStartStage.Pause();
        seqDieStage.Pause();
        seqChangeStage.Pause();
        seqChangeArea.Pause();

        CreatureBase.SetBattlePause(true);
        IVCameraController.SSetTrace(false);

        StopAllSkill();
        UnsummonMon();
        NoReward();

        battleType = BattleType.Pvp;
        OnOffAutoTemp(true);

        specEnemy = specenemy;

        SetSkillPresetEnemy();
        SetSkillPreset();

        // The loop bound comes from fSkillTicks, so fSkillEnemyTicks must be at least as long.
        for (int i = 0; i < fSkillTicks.Length; i++)
        {
            fSkillTicks[i] = 0;
            fSkillEnemyTicks[i] = 0;
        }

        // Sliders hold remaining HP as a fraction, where 1 is full. EndPvp2 reads them to decide
        // the result.
        sldPvpMyHp.value = 1;
        sldPvpEnemyHp.value = 1;

        iStageTimeLeft = DataHandler.pvpSys.timeout;
        txtPvpTime.text = iStageTimeLeft.ToString();

        SetBg(DataHandler.pvpSys.bgId);

        IVCameraController.SMoveCamera(Vector3.zero);
        ivChar.Summon(V3_CharPvp, true);
        ivCharEnemy.Summon(V3_CharEnemyPvp, false);

        ivChar.SetStatus(specmy.charAtk, specmy.charHp, specmy.criticalPower, specmy.criticalRate,
                specmy.move, specmy.speed,
                F_CharRangePvp);

        ivCharEnemy.SetStatus(specenemy.charAtk, specenemy.charHp, specenemy.criticalPower, specenemy.criticalRate,
            specenemy.move, specenemy.speed,
            F_CharRangePvp);

        // The cover starts opaque black and fades to clear over one second. StartPvp then disables
        // it.
        imgBattleCover.color = Color.black;
        imgBattleCover.gameObject.SetActive(true);
        imgBattleCover.DOFade(0, 1f);

        SkillFade(false, true);
    }

    public static void SStartPvp()
    {
        curMgr.StartPvp();
    }

    void StartPvp()
    {
        // Clears the damage totals that AddPvpDamage adds to and that EndPvp2 reports.
        biBattleDmg = 0;
        biBattleDmgEnemy = 0;

        ivChar.gameObject.SetActive(true);
        ivCharEnemy.gameObject.SetActive(true);
        imgBattleCover.gameObject.SetActive(false);

        CreatureBase.SetBattlePause(false);
    }

    /// <summary>
    /// First of three timed steps. It freezes creatures and holds the cover camera, which EndPvp3
    /// releases.
    /// </summary>
    void EndPvp()
    {
        CreatureBase.SetBattlePause(true);
        IVCameraController.SSetTrace(false);

        imgBattleCover.gameObject.SetActive(true);
        CoverCamera.Hold();
        GameUIMgr.SClosePopup2Button(350);

        // Invoke finds EndPvp2 by its string name, so renaming that method silently stops the
        // chain.
        Invoke("EndPvp2", 1);
        SkillFade(false, true);
    }

    void EndPvp2()
    {
        imgBattleCover.DOFade(1, 0.3f);
        Invoke("EndPvp3", 0.3f);

        // Remaining HP as a rounded percentage. For example, a slider at 0.456 gives 45.6, which
        // rounds to 46.
        int iLeftMy = Mathf.RoundToInt(sldPvpMyHp.value * 100);
        int iLeftEnemy = Mathf.RoundToInt(sldPvpEnemyHp.value * 100);

        // A tie counts as result 1. For example, 46 against 46 gives 1, and 45 against 46 gives 2.
        int iRes = iLeftMy >= iLeftEnemy ? 1 : 2;

        PvpMgr.SResultPvp(iRes, iLeftMy, iLeftEnemy, biBattleDmg, biBattleDmgEnemy);
    }

    /// <summary>
    /// Runs 0.3 s after EndPvp2, once the cover has faded to opaque, so the cleanup happens out of
    /// view before the camera hold is released.
    /// </summary>
    void EndPvp3()
    {
        StopAllSkill();
        UnsummonMon();

        for (int i = 0; i < ivPets.Length; i++)
        {
            ivPets[i].OffPet();
        }

        CoverCamera.Release();
    }

    public static void SExitPvp()
    {
        curMgr.ExitPvp();
    }

    /// <summary>
    /// Undoes the PvP setup: hides both fighters, restores the player's costume state for the
    /// enemy, drops the enemy spec, returns to the Stage type and replays the stage intro.
    /// </summary>
    void ExitPvp()
    {
        CreatureBase.SetBattlePause(true);
        IVCameraController.SSetTrace(false);
        StopAllSkill();
        UnsummonMon();

        imgBattleCover.gameObject.SetActive(true);
        imgBattleCover.color = Color.black;

        ResetEnemyCostume();

        ivChar.gameObject.SetActive(false);
        ivCharEnemy.gameObject.SetActive(false);

        specEnemy = null;

        battleType = BattleType.Stage;

        GameUIMgr.SSetActiveHotTime(true);

        ResetAuto();

        curMgr.seqStartStage.Restart(true);
    }

    /// <summary>
    /// When bfirendly is true, the damage was taken by the friendly side: it adds to the enemy's
    /// dealt total and sets the player's slider to flefthp, a 0 to 1 fraction. Otherwise the
    /// reverse happens.
    /// </summary>
    public void AddPvpDamage(bool bfirendly, BigInteger bidmg, float flefthp)
    {
        // Damage reports outside a PvP fight are ignored.
        if (battleType != BattleType.Pvp) return;

        if (bfirendly)
        {
            biBattleDmgEnemy += bidmg;
            sldPvpMyHp.value = flefthp;
        }
        else
        {
            biBattleDmg += bidmg;
            sldPvpEnemyHp.value = flefthp;
        }
    }
    #endregion

    #region TEST Mode
    /// <summary>
    /// Adds skill damage and shows average DPS as total over elapsed seconds with BigInteger
    /// division, which truncates. For example, id 3 with 12000 total after 4 seconds shows 3000 in
    /// txtTestDpsDam[2].
    /// </summary>
    public static void SSetTotalDamage(BigInteger dam, int id)
    {
        if(SettingMgr.SGetTest())
        {
            curMgr.TestDps[id - 1] += dam;
            // Updates label visibility on every hit, so a skill's label appears only once it has
            // dealt damage.
            activeDps();
            if(curMgr.timeSec != 0)
                curMgr.txtTestDpsDam[id - 1].text = FormatString.BigIntString1(curMgr.TestDps[id-1]/(BigInteger)curMgr.timeSec);
        }
    }

    /// <summary>
    /// Outside test mode the normal-attack label's parent is hidden instead of updated.
    /// </summary>
    public static void SSetNormalDamage(BigInteger dam)
    {
        if(SettingMgr.SGetTest())
        {
            curMgr.txtNormalAttackDpsDam.transform.parent.gameObject.SetActive(true);
            curMgr.TestNormalAttackDps += dam;
            if(curMgr.timeSec != 0)
                curMgr.txtNormalAttackDpsDam.text = FormatString.BigIntString1(curMgr.TestNormalAttackDps/(BigInteger)curMgr.timeSec);
        }
        else
        {
            curMgr.txtNormalAttackDpsDam.transform.parent.gameObject.SetActive(false);
        }
    }
    
    #endregion
    public static void MoveToDir(Vector2 moveVec)
    {
        if (!doNotInterupt)
        {
            curMgr.ivChar.MoveToDir(moveVec);
        }
    }

    /// <summary>
    /// Each call adds one second to the divisor used by both DPS labels.
    /// </summary>
    public static void UpdateDpsOneSec()
    {
        curMgr.timeSec++;
    }

    /// <summary>
    /// Zeroes the timer and every total, so averages restart from the next hit.
    /// </summary>
    public static void ResetDps()
    {
        curMgr.timeSec = 0;
        for(int i = 0; i < curMgr.TestDps.Length; i++)
        {
            curMgr.TestDps[i] = 0;
        }
        curMgr.TestNormalAttackDps = 0;
    }

    /// <summary>
    /// Titles each label from localization keys "active1" to "active18" and hides them all until
    /// activeDps finds damage.
    /// </summary>
    public static void SetDpsSkill()
    {
        ResetDps();
        for(int i =0 ; i < curMgr.TestDps.Length; i++)
        {
            curMgr.txtTestDps[i].text = LocalizationText.GetText("active"+(i+1));
            curMgr.txtTestDps[i].gameObject.SetActive(false);
        }
    }

    public static void activeDps()
    {
        for(int i = 0 ; i < curMgr.TestDps.Length; i++)
        {
            if (curMgr.TestDps[i] == 0)
                curMgr.txtTestDps[i].gameObject.SetActive(false);
            else
                curMgr.txtTestDps[i].gameObject.SetActive(true);
        }

    }
    #region Stage & Dungeon
    public static BattleType GetBattleType()
    {
        return curMgr.battleType;
    }

    public static void SetBattleTypeStage()
    {
        curMgr.battleType = BattleType.Stage;
    }

    /// <summary>
    /// Maps num 0 to 6 onto the dungeon types. Any other value leaves battleType unchanged but
    /// still hides the hot-time display.
    /// </summary>
    public static void SetBattleTypeDungeon(int num)
    {
        GameUIMgr.SSetActiveHotTime(false);
        
        switch(num)
        {
            case 0:
                curMgr.battleType = BattleType.GoldDungeon;
                break;
            case 1:
                curMgr.battleType = BattleType.EnhanceStoneDungeon;
                break;
            case 2:
                curMgr.battleType = BattleType.PetDungeon;
                break;
            case 3:
                curMgr.battleType = BattleType.AwakenStoneDungeon;
                break;
            case 4:
                curMgr.battleType = BattleType.AwakenDungeon;
                break;
            case 5:
                curMgr.battleType = BattleType.GuardianDungeon;
                break;
            case 6:
                curMgr.battleType = BattleType.RelicDungeon;
                break;
        }
    }

    /// <summary>
    /// Creatures are frozen before InitDungeonStage builds the dungeon, and the exit button is
    /// hidden.
    /// </summary>
    public static void DungeonStart(int dungeonLevel)
    {
        CreatureBase.SetBattlePause(true);
        curMgr.InitDungeonStage(dungeonLevel);
        DungeonMgr.OnOffBtnDungeonOut(false);

        // The stage intro, area and stage changes are paused so that only the dungeon entry sequence runs.
        curMgr.seqStartStage.Pause();
        curMgr.seqChangeArea.Pause();
        curMgr.seqChangeStage.Pause();
        curMgr.seqDungeonArea.Restart(true);
    }

    /// <summary>
    /// Refreshes missions and restores the hot-time display that SetBattleTypeDungeon hid.
    /// </summary>
    public static void ChangeBattleTypeNormal()
    {
        MissionMgr.SRefreshMission();

        GameUIMgr.SSetActiveHotTime(true);
        curMgr.battleType = BattleType.Stage;
    }
    #endregion

    #region Success & Fail
    /// <summary>
    /// Shows the fail canvas at once and loads its skeleton asynchronously. ALoadExitComp finishes
    /// the setup when loading completes.
    /// </summary>
    public static void OpenFailScroll()
    {
        curMgr.canvasStageFail.enabled = true;
        Addressables.LoadAssetAsync<SkeletonDataAsset>("effect/game_off/game_off_SkeletonData.asset").Completed += curMgr.ALoadExitComp;
    }

    /// <summary>
    /// Tears down the skeleton only if one was loaded, so closing before the load finishes just
    /// hides the canvas.
    /// </summary>
    public static void CloseFailScroll()
    {
        SkeletonAnimation skAnim = curMgr.canvasStageFail.transform.Find("skanim").GetComponent<SkeletonAnimation>();

        if (skAnim.skeletonDataAsset != null)
        {
            CoverCamera.Hold();
            skAnim.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);

            skAnim.skeletonDataAsset.Clear();
            skAnim.ClearState();
            skAnim.skeletonDataAsset = null;

            // Guards against releasing a default or already released handle.
            if (curMgr.handleSkAnim.IsValid())
                Addressables.Release(curMgr.handleSkAnim);

            AddressableMgr.SAddUnload();
            CoverCamera.Release();
        }

        curMgr.canvasStageFail.enabled = false;
    }

    /// <summary>
    /// Copies the canvas sorting layer to the spine mesh, at order 16, so the animation draws with
    /// the fail canvas. It then loops the "idle" animation at 0.8 scale.
    /// </summary>
    void ALoadExitComp(AsyncOperationHandle<SkeletonDataAsset> obj)
    {
        SkeletonAnimation skAnim = canvasStageFail.transform.Find("skanim").GetComponent<SkeletonAnimation>();
        MeshRenderer mr = skAnim.GetComponent<MeshRenderer>();
        mr.sortingLayerID = canvasStageFail.sortingLayerID;
        mr.sortingOrder = 16;

        skAnim.skeletonDataAsset = obj.Result;
        skAnim.Initialize(true);
        skAnim.AnimationState.SetAnimation(0, "idle", true);
        skAnim.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
        // Kept so CloseFailScroll can release the loaded asset.
        handleSkAnim = obj;

        CoverCamera.Release();
    }

    public static void CloseSuccessWindow()
    {
        curMgr.stageSuccessWindow.SetActive(false);
        curMgr.awakenSuccessWindow.SetActive(false);
    }

    /// <summary>
    /// With start true, it loads both the timer and the wave count for the current dungeon. With
    /// false, it only resets the timer. Stage and Pvp types change nothing.
    /// </summary>
    void SetDungeonSetting(bool start)
    {
        if(start)
        {
            switch(battleType)
            {
                case BattleType.GoldDungeon:
                    iStageTimeLeft = DataHandler.GetDungeonTypeInfo(DungeonMgr.DungeonKind.GoldDG).timeOut;
                    iTotalWave = DataHandler.GetDungeonTypeInfo(DungeonMgr.DungeonKind.GoldDG).wave;
                break;
                case BattleType.EnhanceStoneDungeon:
                    iStageTimeLeft = DataHandler.GetDungeonTypeInfo(DungeonMgr.DungeonKind.EnhanceStoneDG).timeOut;
                    iTotalWave = DataHandler.GetDungeonTypeInfo(DungeonMgr.DungeonKind.EnhanceStoneDG).wave;
                break;
                case BattleType.PetDungeon:
                    iStageTimeLeft = DataHandler.GetDungeonTypeInfo(DungeonMgr.DungeonKind.PetDG).timeOut;
                    iTotalWave = DataHandler.GetDungeonTypeInfo(DungeonMgr.DungeonKind.PetDG).wave;
                break;
                case BattleType.AwakenStoneDungeon:
                    iStageTimeLeft = DataHandler.GetDungeonTypeInfo(DungeonMgr.DungeonKind.AwakenStoneDG).timeOut;
                    iTotalWave = DataHandler.GetDungeonTypeInfo(DungeonMgr.DungeonKind.AwakenStoneDG).wave;
                break;
                case BattleType.AwakenDungeon:
                    iStageTimeLeft = DataHandler.GetDungeonTypeInfo(DungeonMgr.DungeonKind.AwakenDG).timeOut;
                    iTotalWave = DataHandler.GetDungeonTypeInfo(DungeonMgr.DungeonKind.AwakenDG).wave;
                break;
                case BattleType.GuardianDungeon:
                    iStageTimeLeft = DataHandler.GetDungeonTypeInfo(DungeonMgr.DungeonKind.GuardianDG).timeOut;
                    iTotalWave = DataHandler.GetDungeonTypeInfo(DungeonMgr.DungeonKind.GuardianDG).wave;
                break;
                case BattleType.RelicDungeon:
                    iStageTimeLeft = DataHandler.GetDungeonTypeInfo(DungeonMgr.DungeonKind.relicDG).timeOut;
                    iTotalWave = DataHandler.GetDungeonTypeInfo(DungeonMgr.DungeonKind.relicDG).wave;
                break;
            }
        }
        else
        {
            switch(battleType)
            {
                case BattleType.GoldDungeon:
                    iStageTimeLeft = DataHandler.GetDungeonTypeInfo(DungeonMgr.DungeonKind.GoldDG).timeOut;
                    break;
                case BattleType.EnhanceStoneDungeon:
                    iStageTimeLeft = DataHandler.GetDungeonTypeInfo(DungeonMgr.DungeonKind.EnhanceStoneDG).timeOut;
                    break;
                case BattleType.PetDungeon:
                    iStageTimeLeft = DataHandler.GetDungeonTypeInfo(DungeonMgr.DungeonKind.PetDG).timeOut;
                    break;
                case BattleType.AwakenStoneDungeon:
                    iStageTimeLeft = DataHandler.GetDungeonTypeInfo(DungeonMgr.DungeonKind.AwakenStoneDG).timeOut;
                    break;
                case BattleType.AwakenDungeon:
                    iStageTimeLeft = DataHandler.GetDungeonTypeInfo(DungeonMgr.DungeonKind.AwakenDG).timeOut;
                    break;
                case BattleType.GuardianDungeon:
                    iStageTimeLeft = DataHandler.GetDungeonTypeInfo(DungeonMgr.DungeonKind.GuardianDG).timeOut;
                    break;
                case BattleType.RelicDungeon:
                    iStageTimeLeft = DataHandler.GetDungeonTypeInfo(DungeonMgr.DungeonKind.relicDG).timeOut;
                    break;
            }
        }
   
    }

    /// <summary>
    /// Hides every slot, then shows one per reward in order, and hides again any with a count of
    /// zero or less. More rewards than slots throws.
    /// </summary>
    public static void SettingDungeonClearReward(nReward[] data)
    {
        for(int i=0;i<curMgr.stageSuccessGoodsItem.Length;i++)
        {
            curMgr.stageSuccessGoodsItem[i].gameObject.SetActive(false);
        }

        for(int i=0;i<data.Length;i++)
        {
            curMgr.stageSuccessGoodsItem[i].gameObject.SetActive(true);
            curMgr.stageSuccessGoodsItem[i].SetGoods(data[i].rewardType,data[i].rewardId,data[i].rewardCount,false);
            if(data[i].rewardCount <= 0)
            {
                curMgr.stageSuccessGoodsItem[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Converts rewards into goods, credits them, then shows the success window and plays the
    /// pickup sound.
    /// </summary>
    public static void GetClearDungeonReward(nReward[] data)
    {
        nGoods[] goodses = new nGoods[data.Length];
        for(int i = 0; i<goodses.Length; i++)
        {
            goodses[i] = new TorbeLor.nGoods();
            goodses[i].propertyId = data[i].rewardId;
            goodses[i].propertyType = data[i].rewardType;
            goodses[i].propertyCount = data[i].rewardCount;
        }

        DataHandler.AddGoods(goodses, DataHandler.Goods, true);

        curMgr.stageSuccessWindow.SetActive(true);

        SoundMgr.PlaySfx(SoundName.GetGoods);
    }

    /// <summary>
    /// Unlike GetClearDungeonReward, it credits rewards without showing a window or playing a
    /// sound.
    /// </summary>
    public static void GetClearDungeonSkipReward(nReward[] data,int skipCount, float bonus = 1)
    {
        nGoods[] goodses = new nGoods[data.Length];
        for(int i = 0; i<goodses.Length; i++)
        {
            goodses[i] = new TorbeLor.nGoods();
            goodses[i].propertyId = data[i].rewardId;
            goodses[i].propertyType = data[i].rewardType;
            // Evaluated left to right. With the default bonus of 1 the factor is 2,000,000, so a
            // count of 5 becomes 10,000,000, is then divided by dConst.RateMaxBi and finally
            // multiplied by skipCount.
            goodses[i].propertyCount = data[i].rewardCount * (int)((bonus + 1) * 1000000) / dConst.RateMaxBi * skipCount;
        }

        DataHandler.AddGoods(goodses, DataHandler.Goods, true);
    }

    public static void AwakenSuccessWindowEnable()
    {
        curMgr.awakenSuccessWindow.SetActive(true);
    }

    public static void SetAwakenRewardNumber(int i)
    {
        curMgr.awakenNumber.text = i.ToString();
    }
    #endregion
    public void MoveBgScroll(int i)
    {
    }

    /// <summary>
    /// Puts the background back at the world origin.
    /// </summary>
    public void ResetBgScroll()
    {
        srBg.transform.position = new Vector3(0,0,0);
    }

}
