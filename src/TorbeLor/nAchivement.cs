/*
 * Puts quests, missions, icons and titles into one record of list, id, condition and target value.
 * The source constructors first run the parameterless one, then set contentType before the null
 * check. A null source therefore still gives a record tagged with its list, but with condition
 * None, id 0 and condValue 0.
 */
namespace TorbeLor
{
    /// <summary>
    /// Built from a quest, mission, icon or title; DataHandler.isClearAchievements and
    /// GetAchievementValue read it. A null source leaves the defaults (condition None).
    /// </summary>
    public class nAchivement
    {
        public eContentType contentType;
        public int id;
        public eCondition condition;
        public int condValue;

        public nAchivement()
        {
            condition = eCondition.None;
        }

        /// <summary>
        /// Sets all four fields at once, with no source object behind it.
        /// </summary>
        public nAchivement(eContentType type, eCondition cond, int iid, int ivalue)
        {
            contentType = type;
            condition = cond;
            id = iid;
            condValue = ivalue;
        }

        /// <summary>
        /// contentType comes from the caller, so one quest row can stand in either quest list.
        /// </summary>
        public nAchivement(dQuest quest, eContentType type) : this()
        {
            contentType = type;
            if (quest == null) return;
            id = quest.id;
            condition = quest.condType;
            condValue = quest.condValue;
        }

        /// <summary>
        /// id is not taken from the mission, so it stays 0.
        /// </summary>
        public nAchivement(dMission mission) : this()
        {
            contentType = eContentType.QuestMission;
            if (mission == null) return;
            condition = mission.condType;
            condValue = mission.condValue;
        }

        public nAchivement(dIcon icon) : this()
        {
            contentType = eContentType.Icon;
            if (icon == null) return;
            id = icon.id;
            condition = icon.condType;
            condValue = icon.condValue;
        }

        public nAchivement(dTitle title) : this()
        {
            contentType = eContentType.Title;
            if (title == null) return;
            id = title.id;
            condition = title.condType;
            condValue = title.condValue;
        }
    }
}
