/*
 * Keeps two flat sets of int counters, a lifetime record and a daily record. Each set is persisted
 * with ES3 under its own PrefsKey in the shared file pr.es3. LocalData builds an all-zero
 * instance, Save writes the current object over the stored one, and Load returns the stored copy,
 * first seeding the key when it is missing. Unlike the per-server save classes, these keys carry
 * no server number, so there is one record of each kind per save file.
 */
using System;
using UnityEngine;

namespace TorbeLor
{
    [System.Serializable]
    public class cTotalRecord
    {
        /// <summary>
        /// Key for the lifetime record in pr.es3; cDailyRecord uses its own key in the same file,
        /// so the two entries never overwrite each other.
        /// </summary>
        public const string PrefsKey = "cTotalRecord";
        public int attendCnt; //출석 횟수
        public int monsterKill;
        public int gachaWeaponCnt;
        public int gachaArmorCnt;
        public int gachaAccCnt;
        public int gachaTreasureCnt;
        public int composeWeaponCnt;
        public int composeArmorCnt;
        public int composeAccCnt;
        public int enhanceGoldAtk;
        public int enhanceGoldHp;
        public int clearDailyQuest;
        public int playTime;
        public int missionLv; // 현재 등급
        public int missionProgress;
        public int composeIris;
        public int composePetSpirit;
        public int renameCnt;

        /// <summary>
        /// Returns a new record with the listed counters set to zero; int fields it does not touch,
        /// such as composePetSpirit and renameCnt, are zero too because that is the default for
        /// int.
        /// </summary>
        public static cTotalRecord LocalData()
        {
            cTotalRecord outdata = new cTotalRecord();
            outdata.attendCnt = 0; //출석 횟수
            outdata.monsterKill = 0;
            outdata.gachaWeaponCnt = 0;
            outdata.gachaArmorCnt = 0;
            outdata.gachaAccCnt = 0;
            outdata.gachaTreasureCnt = 0;
            outdata.composeWeaponCnt = 0;
            outdata.composeArmorCnt = 0;
            outdata.composeAccCnt = 0;
            outdata.enhanceGoldAtk = 0;
            outdata.enhanceGoldHp = 0;
            outdata.clearDailyQuest = 0;
            outdata.playTime = 0;
            outdata.missionLv = 0;
            outdata.missionProgress = 0;
            outdata.composeIris = 0;

            return outdata;
        }

        public void Save()
        {
            ES3.Save<cTotalRecord>(PrefsKey, this, "pr.es3");
        }

        /// <summary>
        /// Reads the lifetime record from pr.es3. When the key is absent, prevData is stored first
        /// if given, otherwise an empty record, so the final ES3.Load always finds the key. When
        /// the key already exists, prevData is ignored and the stored record wins. Example: on
        /// first launch with a record passed in, that record is written and the value read back
        /// from ES3 is returned.
        /// </summary>
        public static cTotalRecord Load(cTotalRecord prevData)
        {
            if (!ES3.KeyExists(PrefsKey, "pr.es3"))
            {
                if (prevData != null)
                {
                    ES3.Save<cTotalRecord>(PrefsKey, prevData, "pr.es3");
                }
                else
                {
                    ES3.Save<cTotalRecord>(PrefsKey, new cTotalRecord(), "pr.es3");
                }
            }
            cTotalRecord outdata = ES3.Load<cTotalRecord>(PrefsKey, "pr.es3");
            return outdata;
        }
    }

    [System.Serializable]
    public class cDailyRecord
    {
        public const string PrefsKey = "cDailyRecord";
        public int attendCnt; //출석 횟수
        public int monsterKill;
        public int gachaWeaponCnt;
        public int gachaArmorCnt;
        public int gachaAccCnt;
        public int gachaTreasureCnt;
        public int composeWeaponCnt;
        public int composeArmorCnt;
        public int composeAccCnt;
        public int enhanceGoldAtk;
        public int enhanceGoldHp;
        public int clearDailyQuest;
        public int playTime;

        /// <summary>
        /// Same zero-initialised record as cTotalRecord.LocalData, limited to the thirteen counters
        /// this daily type has.
        /// </summary>
        public static cDailyRecord LocalData()
        {
            cDailyRecord outdata = new cDailyRecord();
            outdata.attendCnt = 0; //출석 횟수
            outdata.monsterKill = 0;
            outdata.gachaWeaponCnt = 0;
            outdata.gachaArmorCnt = 0;
            outdata.gachaAccCnt = 0;
            outdata.gachaTreasureCnt = 0;
            outdata.composeWeaponCnt = 0;
            outdata.composeArmorCnt = 0;
            outdata.composeAccCnt = 0;
            outdata.enhanceGoldAtk = 0;
            outdata.enhanceGoldHp = 0;
            outdata.clearDailyQuest = 0;
            outdata.playTime = 0;
            return outdata;
        }

        public void Save()
        {
            ES3.Save<cDailyRecord>(PrefsKey, this, "pr.es3");
        }

        /// <summary>
        /// Works like cTotalRecord.Load for the daily key: a missing key is seeded with prevData or
        /// an empty record before loading, and an existing entry wins over prevData.
        /// </summary>
        public static cDailyRecord Load(cDailyRecord prevData)
        {
            if (!ES3.KeyExists(PrefsKey, "pr.es3"))
            {
                if (prevData != null)
                {
                    ES3.Save<cDailyRecord>(PrefsKey, prevData, "pr.es3");
                }
                else
                {
                    ES3.Save<cDailyRecord>(PrefsKey, new cDailyRecord(), "pr.es3");
                }
            }
            cDailyRecord outdata = ES3.Load<cDailyRecord>(PrefsKey, "pr.es3");
            return outdata;
        }
    }
}
