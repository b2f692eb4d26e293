/*
 * Runs the battle scene: it holds the scene, UI, sound and effect references and, each frame,
 * advances a one-second stage countdown and a 0.1-second skill cooldown step. Awake stores the
 * live instance in curMgr, and the static S-methods forward to it, doing nothing while it is null.
 * In Update, an expired countdown ends a Pvp match through EndPvp and fails any other battle
 * through FailTimeOut. Player skill slots refill the character's available skills only while auto
 * skill is on, but enemy slots in Pvp refill every time. InitCostume loads the player's weapon and
 * outfit through AddressableMgr, waits on the shared I_InitCos counter, and then releases the
 * enemy's spines.
 */
using System.Collections;
using System.Collections.Generic;
using System.Numerics;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using Sirenix.OdinInspector;
using UnityEngine.Rendering.Universal;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.Serialization;
using UnityEngine.EventSystems;
using Vector3 = UnityEngine.Vector3;

public partial class BattleMgr : SerializedMonoBehaviour
{
    #region Battle UI
    const int I_MonTypeNormal = 2;
    const int I_MonTypeElite = 2;
    const int I_MonTypeBoss = 1;
    const int I_MonTypeBigBoss = 1;
    const int I_SummonMin = 5;
    const int I_SummonMax = 50;
    const int I_SummonEliteMin = 1;
    const int I_SummonEliteMax = 3;
    [HeaderAttribute("Battle UI")]
    Camera camMain;
    Camera camUI;
    [SerializeField]
    Transform trfStageInfo;
    TextMeshProUGUI txtBattleStage;
    TextMeshProUGUI txtBattleTime;
    Button btnBattleRetry;
    Image imgBattleRetry;
    [SerializeField]
    Sprite sprBattleRetry;
    [SerializeField]
    Sprite sprBattleGo;
    [SerializeField]
    Sprite sprBossElite;
    [SerializeField]
    Sprite sprBoss;
    [SerializeField]
    Sprite sprAuto;
    [SerializeField]
    Sprite sprAutoOff;
    [SerializeField]
    TextMeshProUGUI txtRetry;
    
    Image imgBattleWave;
    Image imgWaveBoss;
    GameObject goWaveBossArrow;
    Image[] imgWaveCapsule;
    GameObject[] goWaveCapsuleArrow;
    [HeaderAttribute("Pvp")]
    [SerializeField]
    Transform trfPvp;
    TextMeshProUGUI txtPvpTime;
    Slider sldPvpMyHp;
    Slider sldPvpEnemyHp;
    [HeaderAttribute("Skill")]
    [SerializeField]
    Transform trfRB;
    ButtonIV[] btnSkillPresets;
    Button[] btnSkills;
    GameObject[] goSkillEmptys;
    Image[] imgSkills;
    Image[] imgSkillBg;
    Image[] imgSkillCovers;
    TextMeshProUGUI[] txtSkills;
    Image imgBtnAuto;
    GameObject goAuto;
    [SerializeField]
    TextMeshProUGUI[] txtTestDps;
    [SerializeField]
    TextMeshProUGUI[] txtTestDpsDam;
    [SerializeField]
    TextMeshProUGUI txtNormalAttackDpsDam;

    [HeaderAttribute("Battle Obj")]
    [SerializeField]
    Canvas canvasUI;
    Image imgBattleCover;
    HpBar hpBarChar;
    HpBar hpBarCharEnemy;
    RectTransform trfHpBars;
    [SerializeField]
    GameObject prfHpEnemy;
    HpBar[] hpBarEnemies;
    RectTransform trfDamages;
    RectTransform trfCharDamages;
    [SerializeField]
    GameObject prfDmgTxt;
    GameObject[] goDmgTxts;
    RectTransform[] trfDmgTxts;
    TextMeshProUGUI[] txtDmgTxts;
    DOTweenAnimation[] dtaDmgTxts;
    [SerializeField]
    GameObject prfCharDmgTxt;
    GameObject[] goCharDmgTxts;
    RectTransform[] trfCharDmgTxts;
    TextMeshProUGUI[] txtCharDmgTxts;
    DOTweenAnimation[] dtaCharDmgTxts;
    RectTransform trfTxts;
    TalkBox talkBox;
    int iLayerBg;
    int iLayerChar;
    int iLayerEffect;
    #endregion

    #region Battle Scene
    [HeaderAttribute("Battle Scene")]
    [SerializeField]
    SpriteRenderer srBg;
    [SerializeField]
    BoxCollider colBg;
    [SerializeField]
    SpriteRenderer srSkillFade;
    GameObject goBgEffect;

    #region Friendly
    [HeaderAttribute("Battle Scene Friendly")]
    [SerializeField]
    Transform trfFriendlies;
    [SerializeField]
    IVCharacter ivChar;
    Transform trfChar;
    [SerializeField]
    IVPet[] ivPets;
    [SerializeField]
    IVGuardian ivGuardian;
    [SerializeField]
    Light2D lightGlobal;
    [SerializeField]
    Light2D lightChar;
    [SerializeField]
    IVSummon[] ivsummons;
    #endregion
    #region Enemy
    [HeaderAttribute("Battle Scene Enemy Char")]
    [SerializeField]
    IVCharacter ivCharEnemy;
    Transform trfCharEnemy;
    [SerializeField]
    IVPet[] ivPetsEnemy;
    [SerializeField]
    IVGuardian ivGuardianEnemy;
    [SerializeField]
    IVSummon[] ivsummonsEnemy;
    [HeaderAttribute("Battle Scene Enemy")]
    [SerializeField]
    Transform trfEnemies;
    [SerializeField]
    GameObject prfEnemy;
    const int I_ObjMonCnt = 108;
    GameObject[] goMonsters;
    Transform[] trfMonsters;
    IVMonster[] ivMonsters;

    #region BossIncoming
    [SerializeField]
    SkeletonAnimation bossIncoming;
    #endregion
    #endregion
    #endregion

    #region Battle Sound
    [HeaderAttribute("Battle Sound")]
    [SerializeField]
    AudioSource asSummon;
    [SerializeField]
    AudioSource asUnsummon;
    [SerializeField]
    AudioSource asNormalAttack;
    #endregion

    #region Battle Effect
    [HeaderAttribute("Battle Scene Effect")]
    [SerializeField]
    Transform trfEffects;
    [SerializeField]
    ParticleSystem ptcLvUpChar;
    Transform trfLvUpChar;
    [SerializeField]
    ParticleSystem[] ptcGoldDrops;
    Transform[] trfGoldDrops;
    TweenerCore<UnityEngine.Vector3, UnityEngine.Vector3, VectorOptions>[] twcGoldDropMoves;
    TweenerCore<UnityEngine.Vector3, UnityEngine.Vector3, VectorOptions>[] twcGoldDropScales;
    #endregion

    /// <summary>
    /// Skill ids per slot; Update treats a negative id as an empty slot and skips it.
    /// </summary>
    int[] iSkillIds;
    float[] fSkillTimes;
    /// <summary>
    /// Per-slot cooldown counters. Update lowers each one by 0.1 per step while it is zero or
    /// above; once it is negative it stays untouched until something else resets it.
    /// </summary>
    float[] fSkillTicks;
    Dictionary<int, int> dicSkillIndex;
    IVSkill curSkill;
    const int I_ObjDamCnt = 200;
    const float F_DamNormal = 24;
    const float F_DamCritical = 32;
    const float F_AddYCharHp = 2.5f;
    const float F_AddYNormalHp = 2.2f;
    const float F_AddYEliteHp = 3.5f;
    const float F_AddYBossHp = 5.5f;
    const float F_AddYAwakenStoneBossHp = 7f;
    const float F_AddXAwakenStoneBossHp = 5.5f;
    const float F_AddYCharDam = 3.4f;
    const float F_AddYNormalDam = 2.6f;
    const float F_AddYEliteDam = 3.9f;
    const float F_AddYBossDam = 5.9f;
    const float F_AddYCharTalk = 2;
    const float F_CharRange = 6000000f;
    const float F_CharRangePvp = 3600000f;
    const float F_MonRangeNormal = 2500000f;
    const float F_MonRangeElite = 3000000f;
    const float F_MonRangeBoss = 3500000f;
    /// <summary>
    /// Enemy cooldown counters for Pvp, indexed in step with specEnemy.skillPreset rather than
    /// iSkillIds.
    /// </summary>
    float[] fSkillEnemyTicks;
    Dictionary<int, int> dicSkillEnemyIndex;
    UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationHandle<Sprite> handleBg;
    float[] fMonSpeedN;
    float[] fMonSpeedE;
    float[] fMonSpeedB;
    int[] iMonGroupN;
    int[] iMonGroupE;
    int[] iMonGroupB;
    BigInteger biMonAtk;
    BigInteger biMonHp;

    #region DamageType
    BigInteger biBattleDmg;
    BigInteger biBattleDmgEnemy;
    #endregion

    #region Level Up Effect
    [SerializeField]
    LevelUpEffect levelUpEffect;
    /// <summary>
    /// Static entry point that passes 2f to ShowLevelUp on the current instance's level-up effect;
    /// it reads curMgr directly, so it needs Awake to have run.
    /// </summary>
    public static void LevelUpEffectOn()
    {
        curMgr.levelUpEffect.ShowLevelUp(2f);
    }
    #endregion

    #region Drop Item
    [SerializeField]
    Transform trfDropItem;
    [SerializeField]
    DropItemObject prfDropItem;
    DropItemObject[] dropItemPool;
    #endregion

    #region Success & Fail
    [HeaderAttribute("Success & Fail")]
    [SerializeField]
    GameObject stageSuccessWindow;
    GoodsItem[] stageSuccessGoodsItem;
    [SerializeField]
    GameObject awakenSuccessWindow;
    TextMeshProUGUI awakenNumber;
    [SerializeField]
    Canvas canvasStageFail;
    GameObject groupButtonFailed;
    TextMeshProUGUI[] txtLevelUpKind;
    TextMeshProUGUI[] txtLevelUpGo;
    TextMeshProUGUI txtJellySad;
    TextMeshProUGUI txtFailed;
    TextMeshProUGUI txtClose;
    [SerializeField]
    GameObject[] canvasStageUnlock;
    TextMeshProUGUI[] txtUnlockTitle;
    TextMeshProUGUI[] txtUnlockExplain;
    TextMeshProUGUI[] txtBtnOk;
    TextMeshProUGUI[] txtBtnGo;
    DOTweenAnimation[] dotUnlock;
    [SerializeField]
    Sprite[] sprUnlockContent;
    #endregion

    [HideInInspector]
    public bool bOnSkillEffect;
    [HideInInspector]
    public bool bOnDamageText;
    UnityEngine.Vector3 summonPos;
    AsyncOperationHandle<SkeletonDataAsset> handleSkAnim;

    /// <summary>
    /// Drives the timers from Time.deltaTime, so it depends on time scale. The early return while
    /// the battle is paused freezes both accumulators as well as the countdown.
    /// </summary>
    private void Update()
    {
        if (CreatureBase.GetBattlePause()) return;
        fTick += Time.deltaTime;
        fTickSec += Time.deltaTime;
        // The K key triggers SetBgCol on any frame that is not paused.
        if (Input.GetKeyDown(KeyCode.K)) SetBgCol();
        if (fTickSec >= 1)
        {
            // Subtracting 1 instead of zeroing keeps the leftover fraction. For example, an
            // accumulator at 1.03 becomes 0.03, so the next second is counted from there and the
            // countdown does not drift.
            fTickSec--;
            iStageTimeLeft--;
            // Pvp shows raw seconds in its own text and ends the match at zero. Other battle types
            // show formatted time and count reaching zero as a timeout failure.
            if (battleType == BattleType.Pvp)
            {
                txtPvpTime.text = iStageTimeLeft.ToString();
                // The test is <= 0 rather than == 0, so this branch is entered again on each later
                // second while the counter stays at or below zero.
                if (iStageTimeLeft <= 0)
                {
                    EndPvp();
                }
            }
            else
            {
                txtBattleTime.text = FormatString.TextTimeSec(iStageTimeLeft);
                if (iStageTimeLeft <= 0)
                {
                    FailTimeOut();
                }
            }
        }
        // Runs at most one 0.1-second step per frame; any extra time stays in fTick and is used on
        // later frames.
        if (fTick >= .1f)
        {
            fTick -= .1f;
            for (int a = 0; a < fSkillTicks.Length; a++)
            {
                if (iSkillIds[a] < 0) continue;
                if (fSkillTicks[a] >= 0)
                {
                    fSkillTicks[a] -= .1f;
                    // Refreshes the slot's cooldown UI on every step while the counter is running.
                    SetSkillUi(a);
                    if (fSkillTicks[a] <= 0)
                    {
                        // Fires on the step that brings the counter to zero or below. With auto
                        // skill off, the skill is not queued here even though its cooldown has
                        // ended.
                        if (bAutoSkill) ivChar.AddSkillAvail(iSkillIds[a]);
                    }
                }
            }

            if (battleType == BattleType.Pvp)
            {
                for (int a = 0; a < fSkillEnemyTicks.Length; a++)
                {
                    // A negative preset entry marks an empty enemy slot.
                    if (specEnemy.skillPreset[a] < 0) continue;
                    if (fSkillEnemyTicks[a] >= 0)
                    {
                        fSkillEnemyTicks[a] -= .1f;
                        if (fSkillEnemyTicks[a] <= 0)
                        {
                            // Enemy skills are queued as soon as their cooldown ends, with no
                            // auto-skill check.
                            ivCharEnemy.AddSkillAvail(specEnemy.skillPreset[a]);
                        }
                    }
                }
            }
        }
    }

    private void Awake()
    {
        // Single-instance hook: the static methods reach the manager through curMgr, and a later
        // Awake replaces it.
        curMgr = this;
    }

    public static void SLocalize()
    {
        if (curMgr != null) curMgr.Localize();
    }

    /// <summary>
    /// Writes localized strings into fixed indexes: txtLevelUpKind needs at least 4 entries,
    /// txtLevelUpGo at least 5, and canvasStageUnlock at least 7. Each call rebuilds the unlock
    /// text arrays by looking up children named txtTitle, txtExplain, btnOk/txt and btnGo/txt, so a
    /// renamed child makes Find return null and the GetComponent call fail.
    /// </summary>
    void Localize()
    {
        txtLevelUpKind[0].text = FormatString.StringFormat("{0}", LocalizationText.GetText("recommand_grow"));
        txtLevelUpKind[1].text = FormatString.StringFormat("{0} {1}", LocalizationText.GetText("bag_weapon"), LocalizationText.GetText("all_enhance"));
        txtLevelUpKind[2].text = FormatString.StringFormat("{0} {1}", LocalizationText.GetText("skill_title"), LocalizationText.GetText("all_enhance"));
        txtLevelUpKind[3].text = FormatString.StringFormat("{0} {1}", LocalizationText.GetText("pet_title"), LocalizationText.GetText("all_enhance"));
        for (int a = 0; a < 5; a++)
        {
            txtLevelUpGo[a].text = LocalizationText.GetText("shortcut");
        }
        txtJellySad.text = LocalizationText.GetText("stage_fail_jelly_dialogue");
        txtFailed.text = LocalizationText.GetText("fail_recommand");
        txtClose.text = LocalizationText.GetText("click_to_close");

        SetDpsSkill();
        SetRetry();
        // bRetry is assigned only after SetRetry has already run in this call.
        bRetry = DataHandler.PlayData.stageRepeat;

        txtUnlockTitle = new TextMeshProUGUI[canvasStageUnlock.Length];
        txtUnlockExplain = new TextMeshProUGUI[canvasStageUnlock.Length];
        txtBtnOk = new TextMeshProUGUI[canvasStageUnlock.Length];
        txtBtnGo = new TextMeshProUGUI[canvasStageUnlock.Length];
        dotUnlock = new DOTweenAnimation[canvasStageUnlock.Length];

        for (int a = 0; a < canvasStageUnlock.Length; a++)
        {
            txtUnlockTitle[a] = canvasStageUnlock[a].transform.Find("txtTitle").GetComponent<TextMeshProUGUI>();
            txtUnlockExplain[a] = canvasStageUnlock[a].transform.Find("txtExplain").GetComponent<TextMeshProUGUI>();
            txtBtnOk[a] = canvasStageUnlock[a].transform.Find("btnOk").transform.Find("txt").GetComponent<TextMeshProUGUI>();
            txtBtnGo[a] = canvasStageUnlock[a].transform.Find("btnGo").transform.Find("txt").GetComponent<TextMeshProUGUI>();
            // The unlock window's DOTweenAnimation is taken from the canvas object itself, not
            // from a child.
            dotUnlock[a] = canvasStageUnlock[a].GetComponent<DOTweenAnimation>();

            txtBtnOk[a].text = LocalizationText.GetText("all_confirm");
            txtBtnGo[a].text = LocalizationText.GetText("mission_go");
        }
        txtUnlockTitle[0].text = LocalizationText.GetText("unlock_gold_dg");
        txtUnlockExplain[0].text = LocalizationText.GetText("unlock_gold_explain");
        txtUnlockTitle[1].text = LocalizationText.GetText("unlock_enhancestone_dg");
        txtUnlockExplain[1].text = LocalizationText.GetText("unlock_enhancestone_explain");
        txtUnlockTitle[2].text = LocalizationText.GetText("unlock_pet_dg");
        txtUnlockExplain[2].text = LocalizationText.GetText("unlock_pet_explain");
        txtUnlockTitle[3].text = LocalizationText.GetText("unlock_awakenstone_dg");
        txtUnlockExplain[3].text = LocalizationText.GetText("unlock_awakenstone_explain");
        txtUnlockTitle[4].text = LocalizationText.GetText("unlock_awaken_dg");
        txtUnlockExplain[4].text = LocalizationText.GetText("unlock_awaken_explain");
        txtUnlockTitle[5].text = LocalizationText.GetText("unlock_acc");
        txtUnlockExplain[5].text = LocalizationText.GetText("unlock_acc_explain");
        txtUnlockTitle[6].text = LocalizationText.GetText("unlock_treasure");
        txtUnlockExplain[6].text = LocalizationText.GetText("unlock_treasure_explain");
    }

    /// <summary>
    /// Turns off camera tracing, stores both cameras, and calls InitObject before
    /// CustomizeMgr.SInitSkin, which receives the skeleton of the character object.
    /// </summary>
    public static void SInit(Camera cammain, Camera camui)
    {
        if (curMgr != null)
        {
            IVCameraController.SSetTrace(false);
            curMgr.camMain = cammain;
            curMgr.camUI = camui;
            curMgr.InitObject();
            CustomizeMgr.SInitSkin(curMgr.ivChar.GetSkeleton());
        }
    }

    public static void SInitCostume()
    {
        // Starts the coroutine by its string name, so renaming InitCostume would stop this call
        // from finding it.
        if (curMgr != null) curMgr.StartCoroutine("InitCostume");
    }

    IEnumerator InitCostume()
    {
        // Applies the player's own weapon and outfit ids to the enemy-side costume first, then
        // sets the player's colors before any spines load.
        SetEnemyCostume(DataHandler.PlayCostume.weaponId, DataHandler.PlayCostume.outfitId, 1, 1, 1);
        ivChar.InitColor();
        ivChar.SetHairColor(DataHandler.GetColor(DataHandler.PlayCostume.hairColor));
        ivChar.SetTopColor(DataHandler.GetColor(DataHandler.PlayCostume.topColor));
        ivChar.SetEyeColor(DataHandler.GetColor(DataHandler.PlayCostume.eyeColor));
        // I_InitCos is raised once before each of the two load requests; the wait below continues
        // while it stays above 1.
        I_InitCos++;
        //무기 장착
        iCosWp = DataHandler.PlayCostume.weaponId;
        // The completion callback passed here is handled elsewhere; this coroutine only watches
        // the counter.
        AddressableMgr.LoadWeaponSpine(iCosWp, ALoadWeaponComp);
        AddressableMgr.LoadWeaponAdd(iCosWp);
        I_InitCos++;
        //복장 장착
        iCosCloth = DataHandler.PlayCostume.outfitId;
        AddressableMgr.LoadClothSpine(iCosCloth, ALoadClothComp);
        AddressableMgr.LoadClothAdd(iCosCloth);
        while (I_InitCos > 1) yield return null;
        yield return null;
        // The cloth texture is applied after the loads, and the colors are then applied again,
        // because SetCostume is followed here by InitColor.
        ivChar.SetCostume(tx2dCloth);
        ivChar.InitColor();
        ivChar.SetHairColor(DataHandler.GetColor(DataHandler.PlayCostume.hairColor));
        ivChar.SetTopColor(DataHandler.GetColor(DataHandler.PlayCostume.topColor));
        ivChar.SetEyeColor(DataHandler.GetColor(DataHandler.PlayCostume.eyeColor));
        yield return null;
        // Releases the enemy cloth and weapon spines by their current ids and then sets both ids
        // to -1, so a repeated release does not target the old assets.
        AddressableMgr.ReleaseClothSpine(iCosClothEnemy);
        AddressableMgr.ReleaseWeaponSpine(iCosWpEnemy);
        iCosClothEnemy = -1;
        iCosWpEnemy = -1;
        yield return null;
        // Both characters are left inactive when the coroutine ends; they have to be activated
        // again later.
        ivChar.gameObject.SetActive(false);
        ivCharEnemy.gameObject.SetActive(false);
        yield return null;
        // The final decrement gives back one of the two increments made above, marking this
        // coroutine as finished to any code that watches the counter.
        I_InitCos--;
    }

    public static void SInitStage()
    {
        if (curMgr != null) curMgr.InitStage();
    }

    void InitStage()
    {
        // Resets the countdown to the configured timeout and shows it at once, so the first Update
        // second counts down from the full value.
        iStageTimeLeft = DataHandler.Const.stageTimeout;
        txtBattleTime.text = FormatString.TextTimeSec(iStageTimeLeft);
        iWave = 1;
        // The total wave count has to be set before SetWaveCapsule builds the wave indicators from
        // it.
        iTotalWave = GetWaveTotal();
        SetWaveCapsule(iTotalWave);
        GetStageItemGetPercent();
        SetStageAreaWave(DataHandler.PlayData.curStage, iWave);
        SetRetry();
        // The integer overload of Random.Range excludes the upper bound, so the result runs from 3
        // to iTalkMax - 1. For example, an iTalkMax of 6 gives 3, 4 or 5.
        iTalkChar = Random.Range(3, iTalkMax);
        // Plays the stage-start sequence last, after the time, wave and retry state are all in
        // place.
        seqStartStage.Play();
    }
    
    /// <summary>
    /// Uses iStageTimeLeft and iTotalWave as they stand after SetDungeonSetting(true); this method
    /// assigns neither of them.
    /// </summary>
    void InitDungeonStage(int dungeonLevel)
    {
        SetDungeonSetting(true);
        txtBattleTime.text = FormatString.TextTimeSec(iStageTimeLeft);
        SetSkillPreset(); //스킬 프리셋 다시 되돌림 (튜토파일 들어가는 애들이면 초기화)
        ResetSkillCooltime(); //스킬 쿨타임 초기화
        iWave = 1;
        // Resets bgShitf and shim to 0 along with the wave counter before the first dungeon wave
        // is set up.
        bgShitf = 0;
        shim = 0;
        SetWaveCapsule(iTotalWave);
        SetDungeonWave(dungeonLevel, iWave); //웨이브 초기화
        SetRetry();
    }
}
