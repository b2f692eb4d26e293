/*
 * Loads, clears and rewards the monsters of a battle. It also gives other screens static hooks
 * that act on the current manager, curMgr, to toggle the camera, canvases and character stats.
 * Loading starts in InitMonArea or InitMonDungeon. Each one marks every monster slot as loading
 * and starts async Addressables loads of Spine skeleton data. Each completion callback hands the
 * loaded skeleton to a fixed range of ivMonsters slots and keeps its handle in handleSpines. Stage
 * and dungeon layouts use different slot ranges but share handleSpines indices 0 to 4, so a later
 * load at one of those indices releases the earlier asset, whichever layout loaded it.
 */
using System.Numerics;
using Sirenix.OdinInspector;
using Spine.Unity;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

public partial class BattleMgr : SerializedMonoBehaviour
{
    /// <summary>
    /// Only stage battles grant rewards; any other battle type returns false and adds nothing. The
    /// drop rates are scaled by one million. With area gold 200 and a gold rate of 1,500,000, the
    /// gain is 200 * 1,500,000 / 1,000,000 = 300. Multiplying before dividing keeps precision, and
    /// BigInteger division truncates, so 3 gold at rate 1,100,000 gives 3, not 3.3. Gold is added
    /// in every stage case; the return value is whatever AddPlayerExp reports.
    /// </summary>
    private bool AddStageExpGold() //보상 획득
    {
        if (battleType == BattleType.Stage)
        {
            var dArea = DataHandler.GetArea(DataHandler.PlayData.curStage);
            BigInteger iplusGold = dArea.gold;
            iplusGold = iplusGold * (BigInteger)BuffMgr.Instance.GetGoldDropRate() / (BigInteger)1000000;
            BigInteger iplusExp = dArea.exp;
            iplusExp = iplusExp * (BigInteger)BuffMgr.Instance.GetExpDropRate() / (BigInteger)1000000;
            DataHandler.AddGold(TorbeLor.eGoodsGetUse.Stage, iplusGold);
            // Runs after the gold has been added and is skipped while the main enhance badge is
            // already on.
            if (EnhanceMgr.IsMainEnhanceBedgeOn() == false) EnhanceMgr.CheckBedge();
            return DataHandler.AddPlayerExp(iplusExp);
        }

        return false;
    }

    /// <summary>
    /// Logs the material of the renderer that GetmrendAnim returns for the current manager's
    /// character.
    /// </summary>
    public static void GetDebugLog() //Debug용 콘솔출력
    {
        Debug.Log(curMgr.ivChar.GetmrendAnim().material);
    }

    /// <summary>
    /// Static entry point to the current manager's CloseMenu. True means the fail window was open
    /// and has now been closed; false means nothing was closed.
    /// </summary>
    public static bool SCloseMenu() //뭘 켜서 끌게 있으면 true를 반환
    {
        return curMgr.CloseMenu();
    }

    /// <summary>
    /// Only the stage fail canvas is checked, and its enabled flag alone decides whether
    /// CloseFailScroll runs.
    /// </summary>
    private bool CloseMenu() //켜져있는 실패창을 확인하고 치우는 함수
    {
        if (canvasStageFail.enabled)
        {
            CloseFailScroll();
            return true;
        }

        return false;
    }

    /// <summary>
    /// Turning on ORs the background, character and effect layer bits into the existing mask, so
    /// layers that are already visible stay visible; with iLayerBg 8 the mask gains 1 &lt;&lt; 8 =
    /// 256. Turning off sets the mask to 0, which hides every layer, not just these three, so a
    /// later on call brings back only these three.
    /// </summary>
    public static void SSetCameraOn(bool bvalue) //쓸일때 카메라 마스크 켜고 다 해주기
    {
        if (bvalue)
        {
            curMgr.camMain.cullingMask |= 1 << curMgr.iLayerBg;
            curMgr.camMain.cullingMask |= 1 << curMgr.iLayerChar;
            curMgr.camMain.cullingMask |= 1 << curMgr.iLayerEffect;
        }
        else
        {
            curMgr.camMain.cullingMask = 0;
        }
    }

    /// <summary>
    /// Toggles only the Canvas component, so the UI GameObjects stay active while hidden.
    /// </summary>
    public static void SSetBattleUiOn(bool bvalue) //성장창 등에서도 애니메이션을 띄워야될때 사용
    {
        curMgr.canvasUI.enabled = bvalue;
    }

    /// <summary>
    /// Fetches the Canvas from the success window on each call and toggles only that component.
    /// </summary>
    public static void SSetClearFailUiOn(bool bvalue) //스테이지 등에 전투가 들어갈때 빠질때
    {
        curMgr.stageSuccessWindow.GetComponent<Canvas>().enabled = bvalue;
    }

    /// <summary>
    /// Reads attack, HP, crit damage, crit rate, movement and speed from BuffMgr and pushes them,
    /// with F_CharRange, onto the player character, so the battle character matches the current
    /// buff values after they change.
    /// </summary>
    public static void StatRecalc() //Status창에서 뭔가 정보가 바뀌면 호출됨
    {
        curMgr.ivChar.SetStatus(BuffMgr.Instance.GetCharAtk(), BuffMgr.Instance.GetCharHp(),
            BuffMgr.Instance.GetCharCrtDam(), BuffMgr.Instance.GetCharCrtRate(),
            BuffMgr.Instance.GetCharMov(), BuffMgr.Instance.GetCharSpd(), F_CharRange, true, false, 1);
    }

    /// <summary>
    /// Deactivates monsters rather than destroying them. The enemy character and its pets are
    /// handled only when the enemy character is active. Then each active object among the first
    /// I_ObjMonCnt monsters is deactivated and its HP bar hidden. iMonsterCount returns to 0
    /// whatever was active.
    /// </summary>
    private void UnsummonMon() //몬스터를 없애야함
    {
        if (ivCharEnemy.gameObject.activeSelf)
        {
            ivCharEnemy.gameObject.SetActive(false);
            // Every entry of ivPetsEnemy gets OffPet, whether or not that pet was in use.
            for (int i = 0; i < ivPetsEnemy.Length; ++i)
                ivPetsEnemy[i].OffPet();
        }

        for (var i = 0; i < I_ObjMonCnt; ++i)
        {
            if (goMonsters[i].activeSelf)
            {
                goMonsters[i].SetActive(false);
                hpBarEnemies[i].HideHpBar();
            }
        }

        iMonsterCount = 0;
    }

    /// <summary>
    /// Marks every slot as loading, then starts five skeleton loads: two normal, two epic and one
    /// boss. For a stage they come from the current stage's area data; for a dungeon, from the
    /// current dungeon kind's info. The loads may finish in any order, but each callback fills its
    /// own slot range and handle index, so the order does not change the result. The asset key
    /// repeats the monster path, so a path of slime gives mon/slime/slime_SkeletonData.asset.
    /// </summary>
    private void InitMonArea(bool isDungeon) //몬스터 소환하기 전 미리 준비를 해준다.
    {
        for (var i = 0; i < I_ObjMonCnt; ++i) ivMonsters[i].SetLoading();
        if (isDungeon == false)
        {
            var dArea = DataHandler.GetArea(DataHandler.PlayData.curStage);
            Addressables.LoadAssetAsync<SkeletonDataAsset>(
                    FormatString.StringFormat("mon/{0}/{0}_SkeletonData.asset",
                        DataHandler.GetMonsterPath(dArea.monsterNormal[0])))
                .Completed += ALoadMNm1Com;
            Addressables.LoadAssetAsync<SkeletonDataAsset>(
                    FormatString.StringFormat("mon/{0}/{0}_SkeletonData.asset",
                        DataHandler.GetMonsterPath(dArea.monsterNormal[1])))
                .Completed += ALoadMNm2Comp;
            Addressables.LoadAssetAsync<SkeletonDataAsset>(
                    FormatString.StringFormat("mon/{0}/{0}_SkeletonData.asset",
                        DataHandler.GetMonsterPath(dArea.monsterEpic[0])))
                .Completed += ALoadMEl1Comp;
            Addressables.LoadAssetAsync<SkeletonDataAsset>(
                    FormatString.StringFormat("mon/{0}/{0}_SkeletonData.asset",
                        DataHandler.GetMonsterPath(dArea.monsterEpic[1])))
                .Completed += ALoadMEl2Comp;
            Addressables.LoadAssetAsync<SkeletonDataAsset>(
                    FormatString.StringFormat("mon/{0}/{0}_SkeletonData.asset",
                        DataHandler.GetMonsterPath(dArea.monsterBoss[0])))
                .Completed += ALoadMBsComp;
        }
        else
        {
            // This branch uses the same callbacks and slot ranges as the stage branch, not the
            // dungeon layout of InitMonDungeon.
            var dInfo = DataHandler.GetDungeonTypeInfo(DungeonMgr.GetDungeonKind());
            Addressables.LoadAssetAsync<SkeletonDataAsset>(
                    FormatString.StringFormat("mon/{0}/{0}_SkeletonData.asset",
                        DataHandler.GetMonsterPath(dInfo.monsterNormal[0])))
                .Completed += ALoadMNm1Com;
            Addressables.LoadAssetAsync<SkeletonDataAsset>(
                    FormatString.StringFormat("mon/{0}/{0}_SkeletonData.asset",
                        DataHandler.GetMonsterPath(dInfo.monsterNormal[1])))
                .Completed += ALoadMNm2Comp;
            Addressables.LoadAssetAsync<SkeletonDataAsset>(
                    FormatString.StringFormat("mon/{0}/{0}_SkeletonData.asset",
                        DataHandler.GetMonsterPath(dInfo.monsterEpic[0])))
                .Completed += ALoadMEl1Comp;
            Addressables.LoadAssetAsync<SkeletonDataAsset>(
                    FormatString.StringFormat("mon/{0}/{0}_SkeletonData.asset",
                        DataHandler.GetMonsterPath(dInfo.monsterEpic[1])))
                .Completed += ALoadMEl2Comp;
            Addressables.LoadAssetAsync<SkeletonDataAsset>(
                    FormatString.StringFormat("mon/{0}/{0}_SkeletonData.asset",
                        DataHandler.GetMonsterPath(dInfo.monsterBoss[0])))
                .Completed += ALoadMBsComp;
        }
    }

    /// <summary>
    /// Uses the dungeon slot layout: a block for normal monster 1, a block for normal monster 2,
    /// single slots for the others, and each group with its own handleSpines index from 0 to 7.
    /// Each dungeon kind starts only the loads it lists. A kind outside the switch starts no load
    /// after the SetLoading calls.
    /// </summary>
    private void InitMonDungeon() //몬스터 소환하기 전 미리 준비를 해준다.
    {
        for (var i = 0; i < I_ObjMonCnt; ++i) ivMonsters[i].SetLoading();
        var dInfo = DataHandler.GetDungeonTypeInfo(DungeonMgr.GetDungeonKind());
        switch (DungeonMgr.GetDungeonKind())
        {
            case DungeonMgr.DungeonKind.GoldDG:
                Addressables.LoadAssetAsync<SkeletonDataAsset>(
                        FormatString.StringFormat("mon/{0}/{0}_SkeletonData.asset",
                            DataHandler.GetMonsterPath(dInfo.monsterNormal[0])))
                    .Completed += ALoadMDg1Comp;
                Addressables.LoadAssetAsync<SkeletonDataAsset>(
                        FormatString.StringFormat("mon/{0}/{0}_SkeletonData.asset",
                            DataHandler.GetMonsterPath(dInfo.monsterBoss[0])))
                    .Completed += ALoadMBsDgComp;
                break;
            case DungeonMgr.DungeonKind.EnhanceStoneDG:
                Addressables.LoadAssetAsync<SkeletonDataAsset>(
                        FormatString.StringFormat("mon/{0}/{0}_SkeletonData.asset",
                            DataHandler.GetMonsterPath(dInfo.monsterNormal[0])))
                    .Completed += ALoadMDg1Comp;
                Addressables.LoadAssetAsync<SkeletonDataAsset>(
                        FormatString.StringFormat("mon/{0}/{0}_SkeletonData.asset",
                            DataHandler.GetMonsterPath(dInfo.monsterNormal[1])))
                    .Completed += ALoadMDg2Comp;
                Addressables.LoadAssetAsync<SkeletonDataAsset>(
                        FormatString.StringFormat("mon/{0}/{0}_SkeletonData.asset",
                            DataHandler.GetMonsterPath(dInfo.monsterNormal[2])))
                    .Completed += ALoadMDg3Comp;
                Addressables.LoadAssetAsync<SkeletonDataAsset>(
                        FormatString.StringFormat("mon/{0}/{0}_SkeletonData.asset",
                            DataHandler.GetMonsterPath(dInfo.monsterNormal[3])))
                    .Completed += ALoadMDg4Comp;
                Addressables.LoadAssetAsync<SkeletonDataAsset>(
                        FormatString.StringFormat("mon/{0}/{0}_SkeletonData.asset",
                            DataHandler.GetMonsterPath(dInfo.monsterNormal[4])))
                    .Completed += ALoadMDg5Comp;
                break;
            case DungeonMgr.DungeonKind.PetDG:
                Addressables.LoadAssetAsync<SkeletonDataAsset>(
                        FormatString.StringFormat("mon/{0}/{0}_SkeletonData.asset",
                            DataHandler.GetMonsterPath(dInfo.monsterNormal[0])))
                    .Completed += ALoadMDg1Comp;
                Addressables.LoadAssetAsync<SkeletonDataAsset>(
                        FormatString.StringFormat("mon/{0}/{0}_SkeletonData.asset",
                            DataHandler.GetMonsterPath(dInfo.monsterNormal[1])))
                    .Completed += ALoadMDg2Comp;
                Addressables.LoadAssetAsync<SkeletonDataAsset>(
                        FormatString.StringFormat("mon/{0}/{0}_SkeletonData.asset",
                            DataHandler.GetMonsterPath(dInfo.monsterEpic[0])))
                    .Completed += ALoadMEl1DgComp;
                Addressables.LoadAssetAsync<SkeletonDataAsset>(
                        FormatString.StringFormat("mon/{0}/{0}_SkeletonData.asset",
                            DataHandler.GetMonsterPath(dInfo.monsterBoss[0])))
                    .Completed += ALoadMBsDgComp;
                break;
            // Puts this dungeon's normal monster into slot 27, a slot that no other kind uses.
            case DungeonMgr.DungeonKind.AwakenStoneDG:
                Addressables.LoadAssetAsync<SkeletonDataAsset>(
                        FormatString.StringFormat("mon/{0}/{0}_SkeletonData.asset",
                            DataHandler.GetMonsterPath(dInfo.monsterNormal[0])))
                    .Completed += ALoadMAwBsDgComp;
                break;
            case DungeonMgr.DungeonKind.AwakenDG:
                Addressables.LoadAssetAsync<SkeletonDataAsset>(
                        FormatString.StringFormat("mon/{0}/{0}_SkeletonData.asset",
                            DataHandler.GetMonsterPath(dInfo.monsterNormal[0])))
                    .Completed += ALoadMDg1Comp;
                Addressables.LoadAssetAsync<SkeletonDataAsset>(
                        FormatString.StringFormat("mon/{0}/{0}_SkeletonData.asset",
                            DataHandler.GetMonsterPath(dInfo.monsterNormal[1])))
                    .Completed += ALoadMDg2Comp;
                Addressables.LoadAssetAsync<SkeletonDataAsset>(
                        FormatString.StringFormat("mon/{0}/{0}_SkeletonData.asset",
                            DataHandler.GetMonsterPath(dInfo.monsterNormal[2])))
                    .Completed += ALoadMDg3Comp;
                break;
            // Loads this dungeon's normal monster entry into the boss slot, 26.
            case DungeonMgr.DungeonKind.GuardianDG:
                Addressables.LoadAssetAsync<SkeletonDataAsset>(
                        FormatString.StringFormat("mon/{0}/{0}_SkeletonData.asset",
                            DataHandler.GetMonsterPath(dInfo.monsterNormal[0])))
                    .Completed += ALoadMBsDgComp;
                break;
            case DungeonMgr.DungeonKind.relicDG:
                Addressables.LoadAssetAsync<SkeletonDataAsset>(
                        FormatString.StringFormat("mon/{0}/{0}_SkeletonData.asset",
                            DataHandler.GetMonsterPath(dInfo.monsterNormal[0])))
                    .Completed += ALoadMDg1Comp;
                Addressables.LoadAssetAsync<SkeletonDataAsset>(
                        FormatString.StringFormat("mon/{0}/{0}_SkeletonData.asset",
                            DataHandler.GetMonsterPath(dInfo.monsterBoss[0])))
                    .Completed += ALoadMBsDgComp;
                break;
        }
    }

    /// <summary>
    /// Gives the first normal monster's skeleton to slots 0 to I_SummonMax - 1; with I_SummonMax
    /// 10, that is slots 0 to 9. The slots take the new data before the old handle at index 0 is
    /// released. The new handle is kept so the next load at this index can release it.
    /// </summary>
    private void ALoadMNm1Com(AsyncOperationHandle<SkeletonDataAsset> obj)
    {
        for (int i = 0, max = 0 + I_SummonMax; i < max; ++i)
            ivMonsters[i].SetMonsterAni(obj.Result);

        if (handleSpines[0].IsValid())
            Addressables.Release(handleSpines[0]);
        handleSpines[0] = obj;
    }

    /// <summary>
    /// Fills the next block, I_SummonMax to 2 * I_SummonMax - 1; with I_SummonMax 10, that is slots
    /// 10 to 19. The handle is kept at index 1.
    /// </summary>
    private void ALoadMNm2Comp(AsyncOperationHandle<SkeletonDataAsset> obj)
    {
        for (int i = 0 + I_SummonMax, max = 0 + I_SummonMax * 2; i < max; ++i)
            ivMonsters[i].SetMonsterAni(obj.Result);

        if (handleSpines[1].IsValid())
            Addressables.Release(handleSpines[1]);
        handleSpines[1] = obj;
    }

    /// <summary>
    /// The epic slots are fixed at 100 to 102, independent of I_SummonMax. They stay clear of the
    /// normal blocks only while 2 * I_SummonMax is at most 100.
    /// </summary>
    private void ALoadMEl1Comp(AsyncOperationHandle<SkeletonDataAsset> obj)
    {
        for (int i = 0 + 100, max = 0 + 103; i < max; ++i)
            ivMonsters[i].SetMonsterAni(obj.Result);

        if (handleSpines[2].IsValid())
            Addressables.Release(handleSpines[2]);
        handleSpines[2] = obj;
    }

    /// <summary>
    /// Second epic monster fills fixed slots 103 to 105, with its handle at index 2's neighbour,
    /// index 3.
    /// </summary>
    private void ALoadMEl2Comp(AsyncOperationHandle<SkeletonDataAsset> obj)
    {
        for (int i = 0 + 103, max = 0 + 106; i < max; ++i)
            ivMonsters[i].SetMonsterAni(obj.Result);

        if (handleSpines[3].IsValid())
            Addressables.Release(handleSpines[3]);
        handleSpines[3] = obj;
    }

    /// <summary>
    /// The boss has one slot, 106, with its handle at index 4.
    /// </summary>
    private void ALoadMBsComp(AsyncOperationHandle<SkeletonDataAsset> obj)
    {
        int i = 0 + 106;
        ivMonsters[i].SetMonsterAni(obj.Result);

        if (handleSpines[4].IsValid())
            Addressables.Release(handleSpines[4]);
        handleSpines[4] = obj;
    }

    /// <summary>
    /// Dungeon normal monster 1 fills slots 0 to 13. Its handle shares index 0 with ALoadMNm1Com,
    /// so whichever finishes later releases the other's asset.
    /// </summary>
    private void ALoadMDg1Comp(AsyncOperationHandle<SkeletonDataAsset> obj)
    {
        for (int i = 0, max = 0 + 14; i < max; ++i)
            ivMonsters[i].SetMonsterAni(obj.Result);
        if (handleSpines[0].IsValid())
            Addressables.Release(handleSpines[0]);
        handleSpines[0] = obj;
    }

    /// <summary>
    /// Dungeon normal monster 2 fills the 8 slots 14 to 21, with its handle at index 1.
    /// </summary>
    private void ALoadMDg2Comp(AsyncOperationHandle<SkeletonDataAsset> obj)
    {
        for (int i = 0 + 14, max = 0 + 22; i < max; ++i)
            ivMonsters[i].SetMonsterAni(obj.Result);

        if (handleSpines[1].IsValid())
            Addressables.Release(handleSpines[1]);
        handleSpines[1] = obj;
    }

    /// <summary>
    /// Only slot 22 is filled, with handle index 2, the index the stage layout uses for its first
    /// epic monster.
    /// </summary>
    private void ALoadMDg3Comp(AsyncOperationHandle<SkeletonDataAsset> obj)
    {
        for (int i = 0 + 22, max = 0 + 23; i < max; ++i)
            ivMonsters[i].SetMonsterAni(obj.Result);

        if (handleSpines[2].IsValid())
            Addressables.Release(handleSpines[2]);
        handleSpines[2] = obj;
    }

    /// <summary>
    /// Only slot 23 is filled, with its handle at index 3.
    /// </summary>
    private void ALoadMDg4Comp(AsyncOperationHandle<SkeletonDataAsset> obj)
    {
        for (int i = 0 + 23, max = 0 + 24; i < max; ++i)
            ivMonsters[i].SetMonsterAni(obj.Result);

        if (handleSpines[3].IsValid())
            Addressables.Release(handleSpines[3]);
        handleSpines[3] = obj;
    }

    /// <summary>
    /// Only slot 24 is filled, with its handle at index 4, the index the stage layout uses for its
    /// boss.
    /// </summary>
    private void ALoadMDg5Comp(AsyncOperationHandle<SkeletonDataAsset> obj)
    {
        for (int i = 0 + 24, max = 0 + 25; i < max; ++i)
            ivMonsters[i].SetMonsterAni(obj.Result);

        if (handleSpines[4].IsValid())
            Addressables.Release(handleSpines[4]);
        handleSpines[4] = obj;
    }

    /// <summary>
    /// Slot 25 is filled, with handle index 5. Only the pet dungeon starts this load.
    /// </summary>
    private void ALoadMEl1DgComp(AsyncOperationHandle<SkeletonDataAsset> obj)
    {
        for (int i = 0 + 25, max = 0 + 26; i < max; ++i)
            ivMonsters[i].SetMonsterAni(obj.Result);

        if (handleSpines[5].IsValid())
            Addressables.Release(handleSpines[5]);
        handleSpines[5] = obj;
    }

    /// <summary>
    /// Slot 26 takes the boss entries of the gold, pet and relic dungeons and the normal entry of
    /// the guardian dungeon, with its handle at index 6.
    /// </summary>
    private void ALoadMBsDgComp(AsyncOperationHandle<SkeletonDataAsset> obj)
    {
        for (int i = 0 + 26, max = 0 + 27; i < max; ++i)
            ivMonsters[i].SetMonsterAni(obj.Result);

        if (handleSpines[6].IsValid())
            Addressables.Release(handleSpines[6]);
        handleSpines[6] = obj;
    }

    /// <summary>
    /// Only slot 27 is filled, for the awaken stone dungeon, with its handle at index 7.
    /// </summary>
    private void ALoadMAwBsDgComp(AsyncOperationHandle<SkeletonDataAsset> obj)
    {
        int i = 0 + 27;
        ivMonsters[i].SetMonsterAni(obj.Result);

        if (handleSpines[7].IsValid())
            Addressables.Release(handleSpines[7]);
        handleSpines[7] = obj;
    }
}
