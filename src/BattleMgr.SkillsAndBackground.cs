/*
 * Sets up per-dungeon monster stats, moves between stages, places pets and the guardian, loads
 * player and enemy costumes, runs skill presets, cooldowns and skill use, toggles auto-skill, and
 * swaps backgrounds and character lighting for the battle manager. Each static S-prefixed method
 * forwards to the single curMgr instance, so it needs curMgr to be set first. Costume loads are
 * asynchronous: each load request raises I_InitCos, and the matching completion callback lowers
 * it, so the counter is zero once every pending load has finished. Skill use depends on
 * SetSkillPreset (or SetSkillPresetEnemy) running first, because UseSkill finds a slot by skill id
 * through dicSkillIndex or dicSkillEnemyIndex, which only those methods fill.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Brasanix;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using Spine;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.U2D;
using UnityEngine.UI;
using EventType = Refactor.Enum.EventType;

public partial class BattleMgr : SerializedMonoBehaviour
{
    #region initialize

    /// <summary>
    /// level is 1-based because it indexes diffs[level-1], so a level of 0 throws. Attack and HP
    /// come from that difficulty row, and the per-monster speed and group arrays are then rebuilt
    /// from the dungeon's monster lists.
    /// </summary>
    public void SettingDungeonStat(int level, DungeonMgr.DungeonKind type)
    {
        // monster table
        if(type != DungeonMgr.DungeonKind.EnhanceStoneDG)
        {
            // GetDungeonTypeInfo(type) is called again on each line rather than cached. Every
            // lookup reads the same row.
            biMonAtk = DataHandler.GetDungeonTypeInfo(type).diffs[level-1].monAtk;
            biMonHp = DataHandler.GetDungeonTypeInfo(type).diffs[level-1].monHp;
        }
        else
        {
            // The enhance-stone dungeon has no monster attack, and its HP grows linearly with the
            // wave: monHp 1000, hpInc 200 and iWave 3 give 1000 + 200*3 = 1600.
            biMonAtk = 0;
            biMonHp = DataHandler.GetDungeonTypeInfo(type).diffs[level - 1].monHp
                      + DataHandler.GetDungeonTypeInfo(type).diffs[level - 1].hpInc * iWave;
        }
        // Only the gold and pet dungeons reallocate the epic and boss arrays. The guardian and
        // awaken-stone cases write into element 0 of the existing fMonSpeedB and iMonGroupB, so
        // those arrays must already hold at least one element.
        switch (type)
        {
            case DungeonMgr.DungeonKind.GoldDG:
            case DungeonMgr.DungeonKind.PetDG:
                fMonSpeedE = new float[DataHandler.GetDungeonTypeInfo(type).monsterEpic.Length];
                fMonSpeedB = new float[DataHandler.GetDungeonTypeInfo(type).monsterBoss.Length];
                iMonGroupE = new int[DataHandler.GetDungeonTypeInfo(type).monsterEpic.Length];
                iMonGroupB = new int[DataHandler.GetDungeonTypeInfo(type).monsterBoss.Length];
                for (int i = 0; i < DataHandler.GetDungeonTypeInfo(type).monsterEpic.Length; i++)
                {
                    fMonSpeedE[i] = DataHandler.GetMonsterSpeed(DataHandler.GetDungeonTypeInfo(type).monsterEpic[i]);
                    iMonGroupE[i] = DataHandler.GetMonsterGroup(DataHandler.GetDungeonTypeInfo(type).monsterEpic[i]);
                }
                for (int i = 0; i < DataHandler.GetDungeonTypeInfo(type).monsterBoss.Length; i++)
                {
                    fMonSpeedB[i] = DataHandler.GetMonsterSpeed(DataHandler.GetDungeonTypeInfo(type).monsterBoss[i]);
                    iMonGroupB[i] = DataHandler.GetMonsterGroup(DataHandler.GetDungeonTypeInfo(type).monsterBoss[i]);
                }
                break;
            case DungeonMgr.DungeonKind.GuardianDG:
                // The boss slot here takes the speed and group of the first normal monster, not an
                // entry from a boss list.
                fMonSpeedB[0] = DataHandler.GetMonsterSpeed(DataHandler.GetDungeonTypeInfo(type).monsterNormal[0]);
                iMonGroupB[0] = DataHandler.GetMonsterGroup(DataHandler.GetDungeonTypeInfo(type).monsterNormal[0]);
                break;
            case DungeonMgr.DungeonKind.AwakenStoneDG:
                fMonSpeedB[0] = DataHandler.GetMonsterSpeed(DataHandler.GetDungeonTypeInfo(type).monsterNormal[0]);
                iMonGroupB[0] = DataHandler.GetMonsterGroup(DataHandler.GetDungeonTypeInfo(type).monsterNormal[0]);
                break;
        }
        // The normal-monster arrays are rebuilt for every dungeon kind, after the kind-specific
        // switch.
        fMonSpeedN = new float[DataHandler.GetDungeonTypeInfo(type).monsterNormal.Length];
        iMonGroupN = new int[DataHandler.GetDungeonTypeInfo(type).monsterNormal.Length];
        for (int i = 0; i < DataHandler.GetDungeonTypeInfo(type).monsterNormal.Length; i++)
        {
            fMonSpeedN[i] = DataHandler.GetMonsterSpeed(DataHandler.GetDungeonTypeInfo(type).monsterNormal[i]);
            iMonGroupN[i] = DataHandler.GetMonsterGroup(DataHandler.GetDungeonTypeInfo(type).monsterNormal[i]);
        }
    }

    public void SettingBossImage(int stage)
    {
        // Only the stage equal to Const.stageMax gets the boss sprite. Every other stage shows the
        // elite-boss sprite.
        if (stage == DataHandler.Const.stageMax)
        {
            imgWaveBoss.sprite = sprBoss;
        }
        else
        {
            imgWaveBoss.sprite = sprBossElite;
        }
    }

    /// <summary>
    /// Flips repeat mode, refreshes the button icon and label, writes the flag into
    /// PlayData.stageRepeat and saves before showing the matching toast.
    /// </summary>
    public void BtnRetry()
    {
        bRetry = !bRetry;
        SetRetry();
        DataHandler.PlayData.stageRepeat = bRetry;
        DataHandler.PlayData.Save();
        if (bRetry) GameUIMgr.SOpenToast(LocalizationText.GetText("btn_repeat_alarm"),2, 1);
        else GameUIMgr.SOpenToast(LocalizationText.GetText("btn_progress_alarm"),2, 1);

    }

    /// <summary>
    /// Icon and localized label follow bRetry: the repeat sprite with "all_repeat" when it is true,
    /// the go sprite with "all_break" when it is false.
    /// </summary>
    private void SetRetry()
    {
        if (bRetry)
        {
            imgBattleRetry.sprite = sprBattleRetry;
            txtRetry.text = LocalizationText.GetText("all_repeat");
        }
        else
        {
            imgBattleRetry.sprite = sprBattleGo;
            txtRetry.text = LocalizationText.GetText("all_break");
        }
    }
    
    /// <summary>
    /// The current area is derived as curStage / 100, so curStage 305 gives area 3. If iarea
    /// differs from that, the area-change sequence plays instead of the stage-change one. Leaving
    /// any non-Stage battle type always counts as an area change. The method always returns true.
    /// </summary>
    public static bool SGoToStage(int iarea, int istage)
    {
        int iarea2 = DataHandler.PlayData.curStage / 100;
        curMgr.bChangeArea = iarea2 != iarea;
        if (curMgr.battleType != BattleType.Stage)
        {
            curMgr.battleType = BattleType.Stage;
            curMgr.bChangeArea = true;
        }

        // Creatures are paused before the stage data changes, so nothing acts during the
        // transition.
        CreatureBase.SetBattlePause(true);
        DataHandler.GoToStage(iarea, istage);
        // With isClear false, AStageMoveSave only rebuilds stageData from the new progress. No
        // server request is sent.
        curMgr.AStageMoveSave(false);
        // All four transition sequences are paused first, so only the one restarted below keeps
        // running.
        if (curMgr.seqStartStage.IsPlaying()) curMgr.seqStartStage.Pause();
        if (curMgr.seqDieStage.IsPlaying()) curMgr.seqDieStage.Pause();
        if (curMgr.seqChangeStage.IsPlaying()) curMgr.seqChangeStage.Pause();
        if (curMgr.seqChangeArea.IsPlaying()) curMgr.seqChangeArea.Pause();

        if (curMgr.bChangeArea) curMgr.seqChangeArea.Restart();
        else curMgr.seqChangeStage.Restart();
        return true;
    }

    public static void SStageMoveSave(bool isClear)
    {
        curMgr.AStageMoveSave(isClear);
    }
    

    /// <summary>
    /// Builds a fresh request from PlayData. Only a clear posts it to "user/stage", with the
    /// callbacks below handling the reply.
    /// </summary>
    private void AStageMoveSave(bool isClear)
    {
        stageData = new TorbeLor.nStageRequest();
        stageData.curStage = DataHandler.PlayData.curStage;
        stageData.clearStage = DataHandler.PlayData.clearStage;
        stageData.isClear = isClear;
        if (isClear)
        {
            // A clear reports curStage minus one, so PlayData.curStage 205 is sent as 204.
            stageData.curStage -= 1;
            SvConnectManager.Instance.RequestSvPost(false, 0, ZenlaVia.UrlApi.GetUrl("user/stage"),
                typeof(TorbeLor.nStageReturn), AStageMoveSaveSucc, AStageMoveSaveFail, stageData,true, true);
        }
    }

    /// <summary>
    /// On failure the pending request object is dropped. Local PlayData is left as it is.
    /// </summary>
    void AStageMoveSaveFail(ZenlaVia.SvError error, System.Object request)
    {
        stageData = null;
    }              

    void AStageMoveSaveSucc(System.Object result, System.Object request)
    {

        var returnvalue = result as TorbeLor.nStageReturn;
        // A null reply, or one that is not an nStageReturn, goes down the failure path with a
        // NULL_OR_EMPTY error.
        if (returnvalue == null)
        {
            AStageMoveSaveFail(new ZenlaVia.SvError(ZenlaVia.eErrorCode.NULL_OR_EMPTY), request);
            return;
        }

        // On success, isUnlockCheck is set, the request is cleared and the play data is saved
        // locally.
        isUnlockCheck = true;
        stageData = null;
        DataHandler.PlayData.Save();
    }
    
    /// <summary>
    /// Slot i takes entry i of the chosen preset row, so petPresets[presetindex] needs at least
    /// ivPets.Length entries.
    /// </summary>
    public static void SSetPet(int presetindex)
    {
        for (int i = 0; i < curMgr.ivPets.Length; i++)
        {
            int pindex = DataHandler.PlayData.petPresets[presetindex][i];
            curMgr.ivPets[i].SetPet(pindex);
        }
    }

    /// <summary>
    /// bfriendly picks the player's pet views or the enemy's pet views. Each view in that array
    /// gets the same facing.
    /// </summary>
    public static void SSetPetFront(bool bfriendly, bool bfrontright)
    {
        if (bfriendly)
        {
            for (int i = 0; i < curMgr.ivPets.Length; i++)
            {
                curMgr.ivPets[i].SetFront(bfrontright);
            }
        }
        else
        {
            for (int i = 0; i < curMgr.ivPetsEnemy.Length; i++)
            {
                curMgr.ivPetsEnemy[i].SetFront(bfrontright);
            }
        }
    }

    public static void SChangePetFront(bool bfriendly, bool bfrontright)
    {
        if (bfriendly)
        {
            for (int i = 0; i < curMgr.ivPets.Length; i++)
            {
                curMgr.ivPets[i].ChangeFront(bfrontright);
            }
        }
        else
        {
            for (int i = 0; i < curMgr.ivPetsEnemy.Length; i++)
            {
                curMgr.ivPetsEnemy[i].ChangeFront(bfrontright);
            }
            }
    }

    /// <summary>
    /// Forwards to Init on the player's guardian view.
    /// </summary>
    public static void SinitIVGuardian()
    {
        curMgr.ivGuardian.Init();
    }
    
    /// <summary>
    /// Runs only when GetPlayGuardian(1) returns an entry. That entry's lv is then passed to the
    /// guardian view.
    /// </summary>
    public static void SSetGuardian()
    {
        if (DataHandler.GetPlayGuardian(1) != null)
        {
            int i = DataHandler.GetPlayGuardian(1).lv;
            Debug.Log(i);
            curMgr.ivGuardian.SetGuardian(i);
        }
    }

    /// <summary>
    /// bfriendly selects the player's guardian view or the enemy's guardian view.
    /// </summary>
    public static void SSetGuardianFront(bool bfriendly, bool bfrontright)
    {
        if (bfriendly)
        {
            curMgr.ivGuardian.SetFront(bfrontright);
        }
        else
        {
            curMgr.ivGuardianEnemy.SetFront(bfrontright);
        }
    }

    public static void SChangeGuardianFront(bool bfriendly, bool bfrontright)
    {
        if (bfriendly)
        {
            curMgr.ivGuardian.ChangeFront(bfrontright);
        }
        else
        {
            curMgr.ivGuardianEnemy.ChangeFront(bfrontright);
        }
    }

    /// <summary>
    /// Unlike most static wrappers here, this one is a no-op while curMgr is null.
    /// </summary>
    public static void SSetCharCostume()
    {
        if (curMgr != null) curMgr.SetCharCostume();
    }

    /// <summary>
    /// Shows a one-button popup with three lines: the cloth id with its loaded texture name (or
    /// "null"), the addressable costume info for that id, and the character view's own costume
    /// info.
    /// </summary>
    public void TestCosLog()
    {
        string str = FormatString.CombineAllString(iCosCloth.ToString(), "/", tx2dCloth == null ? "null" : tx2dCloth.name);
        string str2 = AddressableMgr.GetCosInfo(iCosCloth);
        string str3 = ivChar.GetCosInfo();
        GameUIMgr.SOpenPopup1Button(FormatString.CombineAllString(str,"\n", str2,"\n", str3));
    }
    
    /// <summary>
    /// Colors are reapplied on every call. The weapon and outfit are reloaded only when their id
    /// differs from the cached iCosWp or iCosCloth. Each reload raises I_InitCos, and
    /// ALoadWeaponComp or ALoadClothComp lowers it again.
    /// </summary>
    private void SetCharCostume()
    {
        ivChar.InitColor();
        ivChar.SetHairColor(DataHandler.GetColor(DataHandler.PlayCostume.hairColor));
        ivChar.SetTopColor(DataHandler.GetColor(DataHandler.PlayCostume.topColor));
        ivChar.SetEyeColor(DataHandler.GetColor(DataHandler.PlayCostume.eyeColor));
        int wp = DataHandler.PlayCostume.weaponId;
        if (wp != iCosWp)
        {
            I_InitCos++;
            int lastwp = iCosWp;
            iCosWp = wp;
            AddressableMgr.LoadWeaponSpine(iCosWp, ALoadWeaponComp);
            AddressableMgr.LoadWeaponAdd(iCosWp);
            // The previous weapon id is released only after loading the new one has started.
            AddressableMgr.ReleaseWeaponSpine(lastwp);
            AddressableMgr.ReleaseWeaponSpine(lastwp);
        }

        int cloth = DataHandler.PlayCostume.outfitId;
        if (cloth != iCosCloth)
        {
            I_InitCos++;
            int lastcloth = iCosCloth;
            iCosCloth = cloth;
            AddressableMgr.LoadClothSpine(iCosCloth, ALoadClothComp);
            AddressableMgr.LoadClothAdd(iCosCloth);
            AddressableMgr.ReleaseClothSpine(lastcloth);
            AddressableMgr.ReleaseClothSpine(lastcloth);
            // At this point tx2dCloth still holds the previous outfit's texture, so
            // RefreshCharCloth applies that texture until ALoadClothComp replaces it. If tx2dCloth
            // is null, a second load is queued instead.
            SRefreshCharCloth();
        }
    }

    public static void SRefreshCharCloth()
    {
        curMgr.RefreshCharCloth();
    }

    /// <summary>
    /// With no texture cached, it starts a load and counts it in I_InitCos. Otherwise it applies
    /// the cached texture right away.
    /// </summary>
    private void RefreshCharCloth()
    {
        if (tx2dCloth == null)
        {
            I_InitCos++;
            AddressableMgr.LoadClothSpineSoon(iCosCloth, ALoadClothComp);
        }
        else
        {
            ivChar.SetCostume(tx2dCloth);
        }
    }

    public static void SSetEnemyCostume(int iwp, int icloth, int ihair, int itop, int ieye)
    {
        if (curMgr != null) curMgr.SetEnemyCostume(iwp, icloth, ihair, itop, ieye);
    }
    
    /// <summary>
    /// The enemy color ids are stored in fields so ALoadWeaponEnemyComp can reapply them after the
    /// enemy's weapon skin is swapped. Weapon and cloth reload only on an id change, and each
    /// reload adds one to I_InitCos.
    /// </summary>
    private void SetEnemyCostume(int iwp, int icloth, int ihair, int itop, int ieye)
    {
        iCosHairEnemy = ihair;
        iCosTopEnemy = itop;
        iCosEyeEnemy = ieye;
        ivCharEnemy.SetHairColor(DataHandler.GetColor(iCosHairEnemy));
        ivCharEnemy.SetTopColor(DataHandler.GetColor(iCosTopEnemy));
        ivCharEnemy.SetEyeColor(DataHandler.GetColor(iCosEyeEnemy));

        if (iwp != iCosWpEnemy)
        {
            I_InitCos++;
            int lastwp = iCosWpEnemy;
            iCosWpEnemy = iwp;
            AddressableMgr.LoadWeaponSpine(iCosWpEnemy, ALoadWeaponEnemyComp);
            AddressableMgr.ReleaseWeaponSpine(lastwp);
        }

        if (icloth != iCosClothEnemy)
        {
            I_InitCos++;
            int lastcloth = iCosClothEnemy;
            this.iCosClothEnemy = icloth;
            AddressableMgr.LoadClothSpine(iCosClothEnemy, ALoadClothEnemyComp);
            AddressableMgr.ReleaseClothSpine(lastcloth);
        }
    }

    /// <summary>
    /// Releases the enemy's current weapon and cloth assets and sets every enemy id to -1. The next
    /// SetEnemyCostume then reloads any weapon or cloth id other than -1.
    /// </summary>
    private void ResetEnemyCostume() {
        AddressableMgr.ReleaseWeaponSpine(iCosWpEnemy);
        AddressableMgr.ReleaseClothSpine(iCosClothEnemy);
        this.iCosHairEnemy = -1;
        this.iCosTopEnemy = -1;
        this.iCosEyeEnemy = -1;
        this.iCosWpEnemy = -1;
        this.iCosClothEnemy = -1;
    }

    /// <summary>
    /// A null texture keeps the previous one. The counter is still lowered, so a failed load does
    /// not leave I_InitCos stuck above zero.
    /// </summary>
    private void ALoadClothComp(Texture2D obj)
    {
        if (obj != null)
        {
            tx2dCloth = obj;
            ivChar.SetCostume(tx2dCloth);
        }
        I_InitCos--;
    }
    
    /// <summary>
    /// After the skin swap, it puts the cached cloth texture back and reapplies the saved hair, top
    /// and eye colors from PlayCostume, then marks the load finished.
    /// </summary>
    private void ALoadWeaponComp(Skin obj)
    {
        ivChar.SetWeapon(obj);
        if (tx2dCloth != null) ivChar.SetCostume(tx2dCloth);
        
        ivChar.InitColor();
        ivChar.SetHairColor(DataHandler.GetColor(DataHandler.PlayCostume.hairColor));
        ivChar.SetTopColor(DataHandler.GetColor(DataHandler.PlayCostume.topColor));
        ivChar.SetEyeColor(DataHandler.GetColor(DataHandler.PlayCostume.eyeColor));
        I_InitCos--;
    }

    /// <summary>
    /// Unlike the player version, a null result is stored and applied here as well.
    /// </summary>
    private void ALoadClothEnemyComp(Texture2D obj)
    {
        tx2dClothEnemy = obj;
        ivCharEnemy.SetCostume(tx2dClothEnemy);
        I_InitCos--;
    }
    
    /// <summary>
    /// Same order as the player callback, but it uses the enemy color ids stored by
    /// SetEnemyCostume.
    /// </summary>
    private void ALoadWeaponEnemyComp(Skin obj)
    {
        ivCharEnemy.SetWeapon(obj);
        if (tx2dClothEnemy != null) ivCharEnemy.SetCostume(tx2dClothEnemy);
        
        ivCharEnemy.InitColor();
        ivCharEnemy.SetHairColor(DataHandler.GetColor(iCosHairEnemy));
        ivCharEnemy.SetTopColor(DataHandler.GetColor(iCosTopEnemy));
        ivCharEnemy.SetEyeColor(DataHandler.GetColor(iCosEyeEnemy));
        I_InitCos--;
    }
    #endregion
    
    #region skill
    /// <summary>
    /// Stops every skill view on both sides, including skills that are not currently running.
    /// </summary>
    private void StopAllSkill()
    {
        foreach (var item in dicIvSkill)
            item.Value.StopSkill();

        foreach (var item in dicIvSkillEnemy)
            item.Value.StopSkill();
    }
    
    /// <summary>
    /// key is a button slot index, and an empty slot (-1) is ignored. The slot's skill id is queued
    /// on the character, and it is remembered in iUseSkillid for target selection.
    /// </summary>
    public void UseButtonSkill(int key)
    {
        if (iSkillIds[key] == -1) return;
        ivChar.AddSkillAvail(iSkillIds[key]);
        iUseSkillid = iSkillIds[key];
        SoundMgr.PlaySfx(SoundName.BtnPress);
    }

    /// <summary>
    /// target 선정때문에 스킬아이디 기억시켜둠
    /// </summary>
    public static int GetUseSkillid()
    {
        return curMgr.iUseSkillid;
    }
    
    /// <summary>
    /// Returns 0 while the battle is paused, -1 when the skill is not in a slot, is still cooling
    /// down or has no skill view, and 1 once the skill has started. key is a skill id, and
    /// GetSkillPresetIndex turns it into a slot index.
    /// </summary>
    public int UseSkill(bool bfriendly, int key, Transform trfuse, int itarget, Transform trftarget, float icrtdam, int icrtrate, System.Numerics.BigInteger biatk)
    {
        if (CreatureBase.GetBattlePause()) return 0;
            
        int index = GetSkillPresetIndex(bfriendly, key);
        if (bfriendly)
        {
            if (index < 0 || index >= iSkillIds.Length || iSkillIds[index] < 0)
                return -1;
            if (fSkillTicks[index] > 0)
                return -1;
            if (!dicIvSkill.ContainsKey(key))
                return -1;
            
            IVSkill useSkill = dicIvSkill[key];
            TorbeLor.dSkillActive skill = DataHandler.GetSkillActive(key);
            // Attack rises per level past 1. With atkValue 2,000,000, atkValueInc 100,000 and
            // level 3, atkval is 2,200,000. A skill-damage buff of 1,000,000 leaves it unchanged
            // after the division.
            float atkval = (float)(skill.atkValue + skill.atkValueInc * (skill.level - 1));
            atkval = atkval * BuffMgr.Instance.GetSkillDamage() / 1000000f;


            // The BigInteger built from a float drops any fraction. The product keeps the
            // 1,000,000 scale, which is removed when the damage reaches StartSkill: atkval
            // 2,200,000 with biatk 500 gives 1,100,000,000, which passes 1100.
            System.Numerics.BigInteger btot = new System.Numerics.BigInteger(atkval) * biatk;
            if (skill.debuffType != TorbeLor.eSkillDebuff.None)
            {
                System.Numerics.BigInteger butot2 =
                    skill.debuffValue + skill.debuffValueInc * (skill.level - 1);
                // A DamageSec debuff is a rate applied to the attacker's attack over RateMaxBi.
                // Other debuff types pass their leveled value unchanged.
                if (skill.debuffType == TorbeLor.eSkillDebuff.DamageSec)
                    butot2 = biatk * butot2 / TorbeLor.dConst.RateMaxBi;
                useSkill.SetDebuff(butot2, skill.debuffTime);
            }
            useSkill.StartSkill(bfriendly, icrtdam, icrtrate, btot / 1000000, trfuse, trftarget, itarget, ivChar.GetisFront());
            // The cooldown restarts at the slot's full time, and SetSkillUi then shows the cover.
            fSkillTicks[index] = fSkillTimes[index];
            
            SetSkillUi(index);
            // Random.Range with int bounds returns 0 to 4, so the talk line fires on about one use
            // in five.
            if (Random.Range(0, 5) == 0)
            {
                iTalkChar = 2;
                ShowTalkBox();
            }
        }
        else
        {
            // The enemy side reads skill level, damage rate and cooldown per slot from specEnemy
            // instead of player data. It has no UI to update.
            if (index < 0 || specEnemy.skillPreset[index] < 0)
                return -1;
            if (fSkillEnemyTicks[index] > 0)
                return -1;
            if (!dicIvSkillEnemy.ContainsKey(key))
                return -1;

            IVSkill useSkillEnemy = dicIvSkillEnemy[key];
            TorbeLor.dSkillActive skill = DataHandler.GetSkillActive(key);
            float atkval = (float)(skill.atkValue + skill.atkValueInc * (specEnemy.skillLv[index] - 1));
            atkval = atkval * specEnemy.skillDamage / 1000000f;


            System.Numerics.BigInteger btot = new System.Numerics.BigInteger(atkval) * biatk;
            if (skill.debuffType != TorbeLor.eSkillDebuff.None)
            {
                System.Numerics.BigInteger butot2 =
                    skill.debuffValue + skill.debuffValueInc * (specEnemy.skillLv[index] - 1);
                if (skill.debuffType == TorbeLor.eSkillDebuff.DamageSec)
                    butot2 = biatk * butot2 / TorbeLor.dConst.RateMaxBi;
                useSkillEnemy.SetDebuff(butot2, skill.debuffTime);
            }

            useSkillEnemy.StartSkill(bfriendly, icrtdam, icrtrate, btot / 1000000, trfuse, trftarget, itarget, ivCharEnemy.GetisFront());
            fSkillEnemyTicks[index] = specEnemy.skillCool[index];
        }
        return 1;
    }

    /// <summary>
    /// A missing id throws, because the dictionary is indexed directly. The found view is kept in
    /// curSkill. SGetSkillRange is the variant that returns 0 instead.
    /// </summary>
    public float GetSkillRange(int id)
    {
        curSkill = dicIvSkill[id];
        return curSkill.GetRange();
    }
    
    /// <summary>
    /// While cooling, the button is disabled and the cover fills with the remaining fraction: 2.3 s
    /// left of 10 s gives fill 0.23 and the label "3". Clearing the cover happens only once, on the
    /// transition, and the button is re-enabled only when auto-skill is off.
    /// </summary>
    private void SetSkillUi(int index) {
        if (fSkillTicks[index] > 0)
        {
            if(!imgSkillCovers[index].gameObject.activeSelf)
            {
                btnSkills[index].interactable = false;
                imgSkillCovers[index].gameObject.SetActive(true);
            }

            imgSkillCovers[index].fillAmount = fSkillTicks[index] / fSkillTimes[index];
            txtSkills[index].text = Mathf.CeilToInt(fSkillTicks[index]).ToString();
        }
        else
        {
            if (imgSkillCovers[index].gameObject.activeSelf)
            {
                btnSkills[index].interactable = !bAutoSkill;
                imgSkillCovers[index].gameObject.SetActive(false);
                txtSkills[index].text = null;
            }
        }
    }

    /// <summary>
    /// Works only in Stage battles, and the iLoading guard blocks a nested change. An index past
    /// the last preset wraps to 0. The button sound plays even when nothing changes.
    /// </summary>
    public void ChangeSkillPreset(int index)
    {
        if (battleType == BattleType.Stage)
        {
            if (iLoading > 0) return;
            iLoading++;
            ivChar.ClearSkillAvail();
            if (index >= DataHandler.PlayData.skillPresets.Length) index = 0;
            DataHandler.ChangeSkillPreset(index);
            DataHandler.PlayData.Save();
            SetSkillPreset();
            iLoading--;
        }
        SoundMgr.PlaySfx(SoundName.BtnPress);
    }
    
    /// <summary>
    /// Clears the character's queued skills and rebuilds the slots from the saved preset. It is a
    /// no-op when curMgr is null.
    /// </summary>
    public static void SResetSkillPreset()
    {
        if (curMgr != null)
        {
            curMgr.ivChar.ClearSkillAvail();
            curMgr.SetSkillPreset();
        }
    }
    
    /// <summary>
    /// The active preset's button is disabled so it cannot be picked again. dicSkillIndex is
    /// rebuilt from scratch, and a skill id that appears twice maps to its first slot only.
    /// </summary>
    private void SetSkillPreset()
    {
        for (int idx = 0; idx < btnSkillPresets.Length; idx++)
            btnSkillPresets[idx].interactable = DataHandler.PlayData.usePreset != idx;
        dicSkillIndex.Clear();
        for (int i = 0; i < btnSkills.Length; i++)
        {
            int key = DataHandler.PlayData.skillPresets[DataHandler.PlayData.usePreset][i];
            if (key < 0)
            {
                // An empty slot has no cooldown and its cover is hidden, so SetSkillUi changes
                // nothing. The button stays disabled by the assignment below.
                iSkillIds[i] = -1;
                fSkillTimes[i] = 1;
                fSkillTicks[i] = 0;
                goSkillEmptys[i].SetActive(true);
                imgSkills[i].gameObject.SetActive(false);
                imgSkillBg[i].gameObject.SetActive(false);
                imgSkillCovers[i].gameObject.SetActive(false);
                txtSkills[i].text = null;
            }
            else
            {
                if(!dicSkillIndex.ContainsKey(key))
                    dicSkillIndex.Add(key, i);
                iSkillIds[i] = key;
                fSkillTimes[i] = DataHandler.GetSkillCool(key);
                // Filled slots start on a full cooldown, so every skill waits its whole cooldown
                // after a preset change.
                fSkillTicks[i] = fSkillTimes[i];
                goSkillEmptys[i].SetActive(false);
                imgSkills[i].gameObject.SetActive(true);
                imgSkillBg[i].gameObject.SetActive(true);
                imgSkillCovers[i].gameObject.SetActive(true);
                imgSkills[i].sprite = AddressableMgr.GetSkillActiveIconS(key);
                imgSkillBg[i].sprite = AddressableMgr.GetGradeIcon(DataHandler.GetSkillRarity(TorbeLor.eItemValue3.Skill_Active, key) + I_ObjDamCnt);
            }
            // Each button starts disabled, and SetSkillUi decides what is shown for it.
            btnSkills[i].interactable = false;
            SetSkillUi(i);
        }
    }

    /// <summary>
    /// Enemy slots start on their full cooldown from specEnemy. fSkillEnemyTicks needs at least
    /// skillPreset.Length entries.
    /// </summary>
    private void SetSkillPresetEnemy()
    {
        int skillcnt = specEnemy.skillPreset.Length;
        dicSkillEnemyIndex.Clear();
        for (int i = 0; i < skillcnt; i++)
        {
            int key = specEnemy.skillPreset[i];
            if (key < 0)
            {
                fSkillEnemyTicks[i] = 0;
            }
            else
            {
                if(!dicSkillEnemyIndex.ContainsKey(key))
                    dicSkillEnemyIndex.Add(key, i);
                fSkillEnemyTicks[i] = specEnemy.skillCool[i];
            }
        }
    }

    public static void SResetSkillCooltime()
    {
        curMgr.ResetSkillCooltime();
    }
    
    /// <summary>
    /// Only the timers are zeroed. The covers and buttons are not refreshed here.
    /// </summary>
    public void ResetSkillCooltime()
    {
        for (int i = 0; i < fSkillTicks.Length; i++)
        {
            fSkillTicks[i] = 0;
        }
    }

    public static void SRecalcSkillCool(int key)
    {
        curMgr.RecalcSkillCool(key);
    }

    /// <summary>
    /// Applies a new cooldown to a player slot and lowers the remaining time to fit it, never
    /// raising it: 8 s left with a new 5 s cooldown becomes 5 s.
    /// </summary>
    private void RecalcSkillCool(int key)
    {
        int index = GetSkillPresetIndex(true, key);
        if (index < 0) return;
        fSkillTimes[index] = DataHandler.GetSkillCool(key);
        if (fSkillTicks[index] > fSkillTimes[index])
            fSkillTicks[index] = fSkillTimes[index];
        SetSkillUi(index);
    }
    
    /// <summary>
    /// Maps a skill id to its slot for the given side, or returns -1 when the id is in no slot.
    /// </summary>
    private int GetSkillPresetIndex(bool bfriendly, int key)
    {
        if (bfriendly)
        {
            if (dicSkillIndex.ContainsKey(key))
                return dicSkillIndex[key];
        }
        else
        {
            if (dicSkillEnemyIndex.ContainsKey(key))
                return dicSkillEnemyIndex[key];
        }
        return -1;
    }

    public static int SGetSkillRange(int key)
    {
        if (curMgr.dicIvSkill.ContainsKey(key))
            return curMgr.dicIvSkill[key].GetRange();
        else return 0;
    }
    #endregion

    #region chibirobo

    /// <summary>
    /// Reports the facing of the player's or the enemy's character view.
    /// </summary>
    public bool GetIsFront(bool bfriendly)
    {
        if (bfriendly)
        {
            return ivChar.GetisFront();
        }
        else
        {
            return ivCharEnemy.GetisFront();
        }
    }

    /// <summary>
    /// Ignored in Pvp. Turning auto on queues every slot's id, including -1 for empty slots.
    /// Turning it off clears the queue.
    /// </summary>
    public void OnOffAuto()
    {
        if (battleType == BattleType.Pvp) return;
        
        bAutoSkill = !bAutoSkill;
        if (bAutoSkill)
        {
            imgBtnAuto.sprite = sprAuto;
            goAuto.SetActive(true);
        }
        else
        {
            imgBtnAuto.sprite = sprAutoOff;
            goAuto.SetActive(false);
            ivChar.ClearSkillAvail();
        }

        if (bAutoSkill)
        {
            for (int i = 0; i < iSkillIds.Length; i++)
            {
                ivChar.AddSkillAvail(iSkillIds[i]);
            }            
        }
        SoundMgr.PlaySfx(SoundName.BtnPress);
    }
    
    /// <summary>
    /// Saves the current mode in bAutoSkillPrev for ResetAuto, then sets the mode without a sound
    /// and without clearing the queue. A second call before ResetAuto overwrites the saved mode.
    /// </summary>
    private void OnOffAutoTemp(bool bauto)
    {
        bAutoSkillPrev = bAutoSkill;
        bAutoSkill = bauto;
        if (bauto)
        {
            imgBtnAuto.sprite = sprAuto;
            goAuto.SetActive(true);
        }
        else
        {
            imgBtnAuto.sprite = sprAutoOff;
            goAuto.SetActive(false);
        }
        if (bauto)
        {
            for (int i = 0; i < iSkillIds.Length; i++)
            {
                ivChar.AddSkillAvail(iSkillIds[i]);
            }            
        }
    }

    /// <summary>
    /// Restores the saved mode by toggling through OnOffAuto. That toggle returns early in Pvp, so
    /// no restore happens while battleType is Pvp.
    /// </summary>
    private void ResetAuto()
    {
        if (bAutoSkill != bAutoSkillPrev)
            OnOffAuto();
    }

    public static bool GetAuto()
    {
        return curMgr.bAutoSkill;
    }

    /// <summary>
    /// Forces every summon view on the chosen side to unsummon.
    /// </summary>
    public static void allDisableSummons(bool bfriendly)
    {
        if (bfriendly)
        {
            for (int i = 0; i < curMgr.ivsummons.Length; i++)
                curMgr.ivsummons[i].ForceUnSummon();
        }
        else
        {
            for (int i = 0; i < curMgr.ivsummonsEnemy.Length; i++)
                curMgr.ivsummonsEnemy[i].ForceUnSummon();
        }
    }
    #endregion

    #region background

    /// <summary>
    /// Does nothing for the background already shown. Light colors come from 0–255 RGB entries, so
    /// [255,128,0] becomes (1, 0.502, 0) with alpha 1.
    /// </summary>
    private void SetBg(int idx)
    {
        if (idx == iBgId) return;
        iBgId = idx;
        var dbg = DataHandler.GetBg(idx);
        lightGlobal.color = new Color(dbg.globalLight[0]/255f, dbg.globalLight[1]/255f, dbg.globalLight[2]/255f, 1);
        lightChar.color = new Color(dbg.charLight[0]/255f, dbg.charLight[1]/255f, dbg.charLight[2]/255f, 1);
        SetBgCol();
        
        // The effect prefab is rebuilt only when the effect kind changes. It loads from Resources
        // at "bgefc/<enum name>" and is placed under the main camera's parent.
        if (bgEffect != dbg.bgEffect)
        {
            bgEffect = dbg.bgEffect;
            var go = goBgEffect;
            if (go != null) Destroy(go);
            if (bgEffect != TorbeLor.eBgEffect.None)
            {
                goBgEffect = Instantiate(Resources.Load<GameObject>(FormatString.StringFormat("bgefc/{0}", dbg.bgEffect.ToString())), camMain.transform.parent);
                goBgEffect.transform.localPosition = Vector3.zero;
            }
        }

        // The sprite loads asynchronously. ALoadBgComp assigns it and releases the previous
        // handle.
        Addressables.LoadAssetAsync<Sprite>(FormatString.StringFormat("bg/{0}", dbg.path)).Completed += ALoadBgComp;
    }

    /// <summary>
    /// The enhance-stone dungeon uses a long strip collider centered 40 units to the right. Every
    /// other battle type uses a 19×13 box centered just below the origin.
    /// </summary>
    private void SetBgCol()
    {
        if (battleType == BattleType.EnhanceStoneDungeon)
        {
            colBg.size = new Vector3(122.88f, 6.6f, 1);
            colBg.center = new Vector3(40, -0.5f, 0);
        }
        else
        {
            colBg.size = new Vector3(19, 13, 1);
            colBg.center = new Vector3(0, -1, 0);
        }
    }

    /// <summary>
    /// Returns the shared background collider, whose size and center SetBgCol sets per battle type.
    /// </summary>
    public static BoxCollider SGetBgSize()
    {
        return curMgr.colBg;
    }

    /// <summary>
    /// The old handle is released only after the new sprite is assigned, so the renderer never
    /// points at a released asset. The new handle is kept for the next swap.
    /// </summary>
    void ALoadBgComp(AsyncOperationHandle<Sprite> obj)
    {
        srBg.sprite = obj.Result;
        if (handleBg.IsValid()) Addressables.Release(handleBg);
        srBg.size = new Vector2(225.28f, 20.48f);
        
        handleBg = obj;
    }

    #endregion

    #region lightcontrol

    /// <summary>
    /// Lowers the intensity by 2 per second, so a fade from 1 takes about half a second. It then
    /// snaps to exactly 0.
    /// </summary>
    IEnumerator LightCharOff()
    {
        while (lightChar.intensity > 0)
        {
            lightChar.intensity -= Time.deltaTime * 2f;
            yield return null;
        }
        lightChar.intensity = 0;
    }
    
    /// <summary>
    /// Raises the intensity by 2 per second and snaps to exactly 1 at the end.
    /// </summary>
    IEnumerator LightCharOn()
    {
        while (lightChar.intensity < 1)
        {
            lightChar.intensity += Time.deltaTime * 2f;
            yield return null;
        }
        lightChar.intensity = 1;
    }

    #endregion
    
    #region PVP

    /// <summary>
    /// iTalkChar is a one-shot request where -1 means none. An index at or beyond iTalkMax is
    /// discarded. A valid one shows its localized "talkbox" line for 2 seconds and is then cleared.
    /// </summary>
    private void ShowTalkBox()
    {
        if (iTalkChar < 0) return;
        if (iTalkChar >= iTalkMax)
        {
            iTalkChar = -1;
            return;
        }
        talkBox.ShowTalkBox(LocalizationText.GetText(FormatString.StringFormat("talkbox{0}", FormatString.TextInt2(iTalkChar))), 2f);
        iTalkChar = -1;
    }

    /// <summary>
    /// Forwards both PvP specs to the current manager's PreparePvp.
    /// </summary>
    public static void SPreparePvp(TorbeLor.dPvpSpec specmy, TorbeLor.dPvpSpec specenemy)
    {
        curMgr.PreparePvp(specmy, specenemy);
    }
    #endregion
}
