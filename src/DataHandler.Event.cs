/*
 * Keeps quest, event, attendance, ad-buff and reward-event data in the shared static state of
 * DataHandler. Definition arrays are upserted into dictionaries keyed by id, so a reload replaces
 * entries with the same id and keeps the others. Player progress is kept in two ways: daily and
 * repeat progress as arrays indexed by sid - 1, and event quest progress as a dictionary keyed by
 * sid. GetAchievementValueWithDay joins the two sides: it counts the event quest definitions for a
 * day whose progress entry has cond above zero. Event item loaders share fields, so
 * LoadPlayEventTrade must run before LoadPlayEventRoulette.
 */
using System.Collections.Generic;
using System.Linq;

public static partial class DataHandler
{
    /// <summary>
    /// Only EventQuestDayClear is handled. Every other condition returns -1, so callers can tell an
    /// unsupported condition from a real count of zero.
    /// </summary>
    public static int GetAchievementValueWithDay(TorbeLor.nAchivement achive, int day)
    {
        int value = 0;

        switch (achive.condition)
        {
            case TorbeLor.eCondition.EventQuestDayClear:
                {
                    value = GetPlayEventQuestDayClearCount(day);
                }
                break;

            default:
                {
                    return -1;
                }
        }

        return value;
    }

    /// <summary>
    /// Upsert by id. A later element with the same id replaces an earlier one, both within this
    /// array and across repeated loads. Ids that are missing from datas keep their old entries.
    /// </summary>
    public static void LoadDailyQuest(TorbeLor.dQuest[] datas)
    {
        for (int i = 0; i < datas.Length; i++)
        {
            int key = datas[i].id;
            if (!sysQuestDaily.ContainsKey(key))
            {
                sysQuestDaily.Add(key, datas[i]);
            }
            else
            {
                sysQuestDaily[key] = datas[i];
            }
        }
    }

    /// <summary>
    /// The dictionary indexer throws KeyNotFoundException when the id was never loaded. Use
    /// GetDailyQuests to check first.
    /// </summary>
    public static TorbeLor.dQuest GetDailyQuest(int id)
    {
        return sysQuestDaily[id];
    }

    /// <summary>
    /// Returns the stored dictionary itself, so any change a caller makes affects later lookups.
    /// </summary>
    public static Dictionary<int, TorbeLor.dQuest> GetDailyQuests()
    {
        return sysQuestDaily;
    }

    public static void LoadRepeatQuest(TorbeLor.dQuest[] datas)
    {
        for (int i = 0; i < datas.Length; i++)
        {
            int key = datas[i].id;
            if (!sysQuestRepeat.ContainsKey(key))
            {
                sysQuestRepeat.Add(key, datas[i]);
            }
            else
            {
                sysQuestRepeat[key] = datas[i];
            }
        }
    }

    public static TorbeLor.dQuest GetRepeatQuest(int id)
    {
        return sysQuestRepeat[id];
    }

    public static Dictionary<int, TorbeLor.dQuest> GetRepeatQuests()
    {
        return sysQuestRepeat;
    }

    public static void LoadDailyQuestPlay(TorbeLor.cQuestDaily[] datas)
    {
        // Replaces the whole array reference. The Get and Set methods index it by sid - 1, so
        // element n - 1 must hold sid n; for example, sid 3 sits at index 2.
        playQuestDaily = datas;
    }

    public static void LoadRepeatQuestPlay(TorbeLor.cQuestRepeat[] datas)
    {
        playQuestRepeat = datas;
    }

    public static void SetDailyQuestPlay(TorbeLor.cQuestDaily data)
    {
        // Overwrites slot sid - 1 in place. A sid of 0, or one past the array length, is out of
        // range.
        playQuestDaily[data.sid - 1] = data;
    }

    public static void SetDailyQuestAllPlay(TorbeLor.cQuestDaily[] datas)
    {
        playQuestDaily = datas;
    }

    public static TorbeLor.cQuestDaily GetDailyQuestPlay(int id)
    {
        // id is 1-based: id 1 reads element 0.
        return playQuestDaily[id - 1];
    }

    public static TorbeLor.cQuestRepeat GetRepeatQuestPlay(int id)
    {
        return playQuestRepeat[id - 1];
    }

    public static void SetRepeatQuestPlay(TorbeLor.cQuestRepeat data)
    {
        playQuestRepeat[data.sid - 1] = data;
    }

    public static void SetRepeatQuestAllPlay(TorbeLor.cQuestRepeat[] datas)
    {
        playQuestRepeat = datas;
    }

    public static void LoadPlayEventQuestPlay(TorbeLor.cQuestEvent[] datas)
    {
        // Merges into the dictionary by sid instead of replacing everything, so sids that are not
        // in datas keep their earlier progress.
        for (int i = 0; i < datas.Length; i++)
        {
            if (playQuestEvent.ContainsKey(datas[i].sid))
                playQuestEvent[datas[i].sid] = datas[i];
            else
                playQuestEvent.Add(datas[i].sid, datas[i]);
        }
    }

    public static Dictionary<int, TorbeLor.cQuestEvent> GetPlayEventQuestPlay()
    {
        return playQuestEvent;
    }

    public static TorbeLor.cQuestEvent GetPlayEventQuestPlay(int sid)
    {
        return playQuestEvent[sid];
    }

    public static void SetPlayEventQuestPlay(TorbeLor.cQuestEvent eventQuest)
    {
        // The indexer assignment also inserts, so a new sid is added rather than rejected.
        playQuestEvent[eventQuest.sid] = eventQuest;
    }

    public static int GetPlayEventQuestDayClearCount(int day)
    {
        int count = 0;
        // For each definition whose day matches, progress is looked up by the definition id. Every
        // such quest therefore needs a playQuestEvent entry whose sid equals that id. Example: day
        // 2 has quest ids 5, 6 and 7 with cond 1, 0 and 3, which gives a count of 2.
        foreach (var item in sysQuestEvent)
        {
            if (item.Value.day == day)
            {
                if (playQuestEvent[item.Value.id].cond > 0)
                {
                    ++count;
                }
            }
        }

        return count;
    }

    public static void LoadPlayEventQuestAttendPlay(TorbeLor.cQuestAttend datas)
    {
        playQuestEventAttend = datas;
    }

    public static TorbeLor.cQuestAttend GetPlayEventQuestAttendPlay()
    {
        return playQuestEventAttend;
    }

    public static void LoadQuestMission(TorbeLor.dMission[] datas)
    {
        for (int i = 0; i < datas.Length; i++)
        {
            // The key is position + 1, not the record id, so datas[0] becomes key 1. A shorter
            // reload leaves higher keys from an earlier load in place.
            int key = i + 1;
            if (sysQuestMission.ContainsKey(key))
                sysQuestMission[key] = datas[i];
            else
                sysQuestMission.Add(key, datas[i]);
        }
    }

    public static TorbeLor.dMission[] GetAllQuestMission()
    {
        // Builds a new array on each call.
        return sysQuestMission.Values.ToArray();
    }

    public static TorbeLor.dMission GetQuestMission(int key)
    {
        if (!sysQuestMission.ContainsKey(key))
            return null;

        return sysQuestMission[key];
    }

    public static Dictionary<int, TorbeLor.dMission> GetQuestMissions()
    {
        return sysQuestMission;
    }

    public static void LoadAdBuff(TorbeLor.dAdBuff[] atkadbuff)
    {
        sysBuff = atkadbuff;
    }

    public static TorbeLor.dAdBuff[] GetSysAdBuffs()
    {
        return sysBuff;
    }

    public static TorbeLor.dAdBuff GetSysAdBuffLevel(int ilv)
    {
        // ilv is 1-based and clamped at the top. With 5 entries, ilv 3 reads index 2 and ilv 9
        // reads the last entry. ilv must be at least 1.
        if (ilv >= sysBuff.Length)
        {
            return sysBuff[sysBuff.Length - 1];
        }

        return sysBuff[ilv - 1];
    }

    public static int GetSysAdBuffMaxLevel()
    {
        // The maximum level equals the entry count, because levels 1..Length map to indices
        // 0..Length-1.
        return sysBuff.Length;
    }

    public static void LoadSysAttend(TorbeLor.dAttend[] sysattend)
    {
        sysAttend = sysattend;
    }

    public static TorbeLor.dAttend[] GetSysAttend()
    {
        return sysAttend;
    }

    public static void LoadPlayAttend(TorbeLor.cAttend[] playattend)
    {
        playAttend = playattend;
    }

    public static TorbeLor.cAttend[] GetPlayAttend()
    {
        return playAttend;
    }

    public static void LoadSysEvent(TorbeLor.dEvent[] datas)
    {
        for (int i = 0; i < datas.Length; i++)
        {
            if (dicEvent.ContainsKey(datas[i].id))
                dicEvent[datas[i].id] = datas[i];
            else
                dicEvent.Add(datas[i].id, datas[i]);
        }
    }

    public static Dictionary<int, TorbeLor.dEvent> GetEvents()
    {
        return dicEvent;
    }

    public static TorbeLor.dEvent GetEvent(int key)
    {
        if (!dicEvent.ContainsKey(key))
            return null;

        return dicEvent[key];
    }

    public static TorbeLor.dEvent GetEventByKind(TorbeLor.eEventMoveType eventkind)
    {
        // Returns the first entry in dictionary enumeration order whose moveType matches, or null
        // if none does.
        foreach (var item in dicEvent)
        {
            if (eventkind == item.Value.moveType)
                return item.Value;
        }

        return null;
    }

    //-event quest
    public static void LoadSysEventQuest(TorbeLor.dQuest[] datas)
    {
        for (int i = 0; i < datas.Length; i++)
        {
            if (sysQuestEvent.ContainsKey(datas[i].id))
                sysQuestEvent[datas[i].id] = datas[i];
            else
                sysQuestEvent.Add(datas[i].id, datas[i]);
        }
    }

    public static Dictionary<int, TorbeLor.dQuest> GetSysEventQuest()
    {
        return sysQuestEvent;
    }

    //- event quest를 전부 클리어한 시점의 이벤트 데이타를 반환
    public static TorbeLor.dQuest GetSysEventGetCompleteAllQuest(int day)
    {
        // Probes keys 1 through Count in order, so the event quest keys must run contiguously from
        // 1. Returns the first quest on the given day, or the quest at key 1 if no day matches.
        for (int i = 0; i < sysQuestEvent.Count; i++)
        {
            if (day == sysQuestEvent[i + 1].day)
            {
                return sysQuestEvent[i + 1];
            }
        }

        return sysQuestEvent[1];
    }

    public static TorbeLor.dQuest GetSysEventQuest(int key)
    {
        if (!sysQuestEvent.ContainsKey(key))
            return null;

        return sysQuestEvent[key];
    }

    //-교환 이벤트
    public static void LoadSysEventTrade(TorbeLor.dEventInfo eventinfo)
    {
        sysEventTrade = eventinfo;
    }

    public static TorbeLor.dEventInfo GetSysEventTrade()
    {
        return sysEventTrade;
    }

    public static void LoadPlayEventTrade(TorbeLor.cEventItem playereventtrade)
    {
        // Also resets playEventRoulette to a new empty object. LoadPlayEventRoulette must
        // therefore come after this call, or the loaded roulette data is lost.
        playEventRoulette = new TorbeLor.cEventItem();
        playEventTrade = playereventtrade;
    }

    //- 데일리 이벤트
    public static void LoadSysEventRaise(TorbeLor.dEventInfo eventinfo)
    {
        sysEventRaise = eventinfo;
    }

    public static TorbeLor.dEventInfo GetSysEventRaise()
    {
        return sysEventRaise;
    }

    //- 로또 이벤트
    public static void LoadSysEventRoulette(TorbeLor.dEventInfo eventinfo)
    {
        sysEventRoulette = eventinfo;
    }

    public static TorbeLor.dEventInfo GetSysEventRoulette()
    {
        return sysEventRoulette;
    }

    public static TorbeLor.cEventItem GetPlayEventTrade()
    {
        return playEventTrade;
    }

    public static void LoadPlayEventRaise(TorbeLor.cEventItem playereventraise)
        {playEventRaise = playereventraise; }

    public static TorbeLor.cEventItem GetPlayEventRaise()
    {
        return playEventRaise;
    }

    public static void LoadPlayEventRoulette(TorbeLor.cEventItem playereventroulette)
        { playEventRoulette = playereventroulette; }

    public static TorbeLor.cEventItem GetPlayEventRoulette()
    {
        return playEventRoulette;
    }

    public static void SetPlayEventTrade(TorbeLor.cEventItem trade)
    {
        // Unlike LoadPlayEventTrade, this leaves the roulette data untouched.
        playEventTrade = trade;
    }

    public static void LoadSysRewardEvent(TorbeLor.dRewardEvent datas)
    {
        sysRewardEvent = datas;
    }


    public static TorbeLor.dRewardEvent GetRewardEvent()
    {
        return sysRewardEvent;
    }
}
