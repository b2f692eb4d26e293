/*
 * Integer reward types and point ids shared by goods and rewards, in number ranges: 3 and 100 for
 * single kinds, 2xx for gear, treasure, pets and skills, 3xx for tickets, 4xx for colours and
 * costumes, 600 and up for boxes, icons and titles. eItemID and eItemValue3 reuse the same numbers
 * under other names, so a gear slot id and its reward type are one value.
 */
namespace TorbeLor
{
    /// <summary>
    /// Reward (property) types of nGoods/nReward and the point ids of type PRO_TYPE_POINT.
    /// </summary>
    public static class eRewardType
    {
        public const int PRO_TYPE_ADREMOVE = 3;
        public const int PRO_TYPE_POINT = 100;

        /// <summary>
        /// Gear types cluster by tens: 201 is the weapon, 211-213 the armour, 221-223 the
        /// accessories and 231 the treasure, so the tens digit marks the group.
        /// </summary>
        public const int PRO_TYPE_WEAPON = 201;
        public const int PRO_TYPE_CAPE = 211;
        public const int PRO_TYPE_HAT = 212;
        public const int PRO_TYPE_SHOES = 213;
        public const int PRO_TYPE_EARRING = 221;
        public const int PRO_TYPE_NECKLACE = 222;
        public const int PRO_TYPE_RING = 223;
        public const int PRO_TYPE_TREASURE = 231;

        public const int PRO_TYPE_PET = 241;
        public const int PRO_TYPE_PET_PIECE = 242;

        public const int PRO_TYPE_SKILL_ACTIVE = 251;
        public const int PRO_TYPE_SKILL_PASSIVE = 252;

        /// <summary>
        /// Each dungeon ticket is its own reward type, 301 to 305, and the PvP ticket is apart at
        /// 350.
        /// </summary>
        public const int PRO_TYPE_DUNGEON_TICKET_GOLD = 301;
        public const int PRO_TYPE_DUNGEON_TICKET_PET = 302;
        public const int PRO_TYPE_DUNGEON_TICKET_REIN = 303;
        public const int PRO_TYPE_DUNGEON_TICKET_AWAK = 304;
        public const int PRO_TYPE_DUNGEON_TICKET_GUARD = 305;
        public const int PRO_TYPE_PVP_TICKET = 350;

        public const int PRO_TYPE_COLOR_HAIR = 411;
        public const int PRO_TYPE_COLOR_EYE = 412;
        public const int PRO_TYPE_COLOR_SKIN = 413;
        public const int PRO_TYPE_COSTUME = 421;
        public const int PRO_TYPE_WEAPON_SKIN = 422;

        public const int PRO_TYPE_EQUIP_BOX = 600;
        public const int PRO_TYPE_ICON = 800;
        public const int PRO_TYPE_TITLE = 801;

        /// <summary>
        /// Point ids are propertyId values read under type PRO_TYPE_POINT, so POINT_ID_DIA = 3 does
        /// not clash with PRO_TYPE_ADREMOVE = 3.
        /// </summary>
        public const int POINT_ID_DIA = 3;
        public const int POINT_ID_GOLD = 11;
    }

    /// <summary>
    /// Gear slot ids (keys of BuffMgr's slot table).
    /// </summary>
    public static class eItemID
    {
        /// <summary>
        /// Each slot id equals its reward type, e.g. Weapon is 201, so a gear reward's type can
        /// serve as the slot key as it is.
        /// </summary>
        public const int Weapon = eRewardType.PRO_TYPE_WEAPON;
        public const int Cape = eRewardType.PRO_TYPE_CAPE;
        public const int Hat = eRewardType.PRO_TYPE_HAT;
        public const int Shoes = eRewardType.PRO_TYPE_SHOES;
        public const int Ear = eRewardType.PRO_TYPE_EARRING;
        public const int Neck = eRewardType.PRO_TYPE_NECKLACE;
        public const int Ring = eRewardType.PRO_TYPE_RING;
    }

    public static class eItemValue3
    {
        /// <summary>
        /// Holds the active skill reward type, 251.
        /// </summary>
        public const int Skill_Active = eRewardType.PRO_TYPE_SKILL_ACTIVE;
    }
}
