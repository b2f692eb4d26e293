/*
 * Builds full request URLs by appending a relative route to one of two base prefixes: PreUrl for
 * API calls and AsPreUrl for asset files. The constants below are those relative routes, grouped
 * by feature. A route containing {0} must be filled with string.Format before use. A route ending
 * in a slash expects another segment appended after it. Both builder methods share one static
 * StringBuilder, so they expect to be called one at a time.
 */
using System.Text;

namespace ZenlaVia
{
    public static class UrlApi
    {
        /// <summary>
        /// This single buffer, with capacity 128, is reused by every call to avoid a new allocation
        /// each time. Each call clears it first, so nothing carries over between calls.
        /// </summary>
        static StringBuilder sb = new StringBuilder(128);
        
        /// <summary>
        /// PreUrl and AsPreUrl are mutable statics, read anew on every call. Assigning them, for
        /// example from the Dev or Live constants below, changes every URL built afterward.
        /// </summary>
        public static string PreUrl = "http://203.0.113.10/api/";
        public static string AsPreUrl = "https://cdn.example/assets-dev/";
        public const string PreUrlDev = "http://203.0.113.10/api/";
        public const string PreUrlLive = "http://203.0.113.10/api/";

        public const string AsPreUrlDev = "https://cdn.example/assets-dev/";
        public const string AsPreUrlLive = "https://cdn.example/assets-dev/";
        /// <summary>
        /// These are asset file names relative to AsPreUrl. For example, GetAssetUrl(AsLocalize)
        /// returns AsPreUrl followed by Localization.xml.
        /// </summary>
        public const string AsLocalize = "Localization.xml";
        public const string AsBanWord = "BanWord.xml";
        public const string AsImageList = "ImgList.txt";
        /// <summary>
        /// Fill this with string.Format before passing it to GetAssetUrl; for example, the argument
        /// "a.png" gives event/a.png.
        /// </summary>
        public const string AsEventImage = "event/{0}";

        /// <summary>
        /// Concatenates AsPreUrl and url with no separator, so url must not begin with a slash
        /// while the prefix ends in one.
        /// </summary>
        public static string GetAssetUrl(string url)
        {
            // Resetting Length to 0 empties the shared buffer; without it, the previous URL would
            // stay in front of the new one.
            sb.Length = 0;
            sb.Append(AsPreUrl);
            sb.Append(url);
            return sb.ToString();
        }

        /// <summary>
        /// Does the same for API routes; for example, GetUrl(Login) yields PreUrl followed by
        /// game/login.
        /// </summary>
        public static string GetUrl(string url)
        {
            sb.Length = 0;
            sb.Append(PreUrl);
            sb.Append(url);
            return sb.ToString();
        }

        #region test
        //////////////////////////////////////////////
        ///////////     Test    //////////////////////
        public const string ResetMission = "test/resetmission";
        public const string Property = "test/property";
        public const string Refresh= "test/refresh";
        public const string ResetGoodsAll = "test/resetproperty";
        public const string ResetGoods = "test/resetpropertybyid";
        #endregion

        #region game
        //////////////////////////////////////////////
        ///////////     Game    //////////////////////
        public const string Time = "game/time";
        public const string GameVer = "game/info";

        public const string MasterLogin = "game/master/login";
        public const string Login = "game/login";
        public const string System = "game/system";
        public const string Play = "game/play";

        public const string MailList = "mail/info";
        public const string MailReadOne = "mail/readone";
        public const string MailReadAll = "mail/readall";
        public const string MailReadList = "mail/past";
        #endregion

        #region char lvup
        //////////////////////////////////////////////
        //////  Char Lvup & Stat Upgrade    //////////
        public const string GoldEnhance = "char/enhance/gold";
        public const string PointEnhance = "char/enhance/point";
        public const string PointReset = "char/enhance/point/reset";
        public const string AwakenUp = "awaken";
        public const string AwakenEnhance = "awaken/change";
        #endregion

        #region phase 2
        //////////////////////////////////////////////
        ///////////     Phase2 - Bag   ///////////////

        public const string BagGearEquip = "gear/";
        public const string BagGearEnhance = "gear/enhance/";
        public const string BagGearAwaken = "gear/awaken/";
        public const string BagGearCompose = "gear/compose/";
        /// <summary>
        /// Fill {0} before calling GetUrl; for example, string.Format with "weapon" gives
        /// gear/compose/weaponall.
        /// </summary>
        public const string BagGearComposeAll = "gear/compose/{0}all";
        public const string BagGearEfcAdd = "gear/extra/";


        public const string BagTreasureEnhance = "gear/enhance/treasure";
        public const string BagTreasureSell = "gear/treasure/sell";


        public const string BagConsume = "box/open";

        /// <summary>
        /// These part names carry no prefix of their own, so they can be joined onto the
        /// slash-ended gear routes above.
        /// </summary>
        public const string BagWeapon = "weapon";
        public const string BagCape = "cape";
        public const string BagHat = "hat";
        public const string BagShoes = "shoes";
        public const string BagEar = "earring";
        public const string BagNeck = "necklace";
        public const string BagRing = "ring";
        public const string BagTreasure = "treasure";

        public const string ProfileIcon = "profile/icon";
        public const string ProfileTitle = "profile/title";
        public const string ProfileIconChange = "profile/change/icon";
        public const string ProfileTitleChange = "profile/change/title";
        #endregion

        #region dungeon
        //////////////////////////////////////////////
        ///////////     dungeon   ///////////////

        public const string QuestDaily = "quest/daily";
        public const string QuestRepeat = "quest/repeat";

        public const string QuestDailyAll = "quest/dailyall";
        public const string QuestRepeatAll = "quest/repeatall";
        public const string QuestEventGrow = "event/mission";
        public const string QuestEventGrowAll = "event/missionAll";
        public const string QuestMission = "mission";


        public const string SkillEnhanceActive = "skill/enhance/active";
        public const string SkillEnhancePassive = "skill/enhance/passive";
        public const string SkillAwakenActive = "skill/awaken";


        public const string PetEnhance = "pet/enhance";
        public const string PetAwaken = "pet/awaken";
        public const string PetEfcAdd = "pet/extra";
        public const string PetSpiritCompose = "pet/compose";
        public const string PetSpiritComposeAll = "pet/composeall";
        #endregion

        #region dungeon
        //////////////////////////////////////////////
        ///////////     dungeon   ///////////////

        public const string DungeonGold = "dg/gold";
        public const string DungeonReinStone = "dg/reinstone";
        public const string DungeonPet = "dg/pet";

        public const string DungeonAwakenStone = "dg/awakenstone";
        public const string DungeonAwaken = "dg/awaken";

        public const string DungeonRelic = "dg/relic";
        #endregion

        #region guardian
        //////////////////////////////////////////////
        ///////////     guardian   ///////////////
        public const string DungeonGuardian = "guardian/dg";
        public const string GuardianGrow = "guardian/growth";
        public const string GuardianAwaken = "guardian/extra";
        #endregion

        #region relic
        //////////////////////////////////////////////
        ///////////     relic   ///////////////
        public const string MaskEnhance = "relic/enhance";
        #endregion

        #region phase 3
        //////////////////////////////////////////////
        ///////////     Gear Gacha      //////////////
        public const string GachaWeapon = "gacha/weapon/";
        public const string GachaArmor = "gacha/armor/";
        public const string GachaAcce = "gacha/acc/";
        public const string GachaTreasure = "gacha/treasure/";

        public const string GachaRewardWeapon = "gacha/reward/weapon";
        public const string GachaRewardArmor = "gacha/reward/armor";
        public const string GachaRewardAcce = "gacha/reward/acc";

        

        //////////////////////////////////////////////
        /// Costume Outfit, Weapon Attach, Color  ////
        public const string CosClothEquip = "costume/outfit";
        public const string CosWeaponEquip = "costume/weapon";
        public const string ColorSet = "costume/color";

        public const string ColorComposeHair = "costume/compose/hair";
        public const string ColorComposeTop = "costume/compose/top";
        public const string ColorComposeEye = "costume/compose/eye";

        public const string ColorPaletteOpenHair = "costume/slot/hair";
        public const string ColorPaletteOpenTop = "costume/slot/top";
        public const string ColorPaletteOpenEye = "costume/slot/eye";

        public const string ColorPaletteHair = "costume/palette/hair";
        public const string ColorPaletteTop = "costume/palette/top";
        public const string ColorPaletteEye = "costume/palette/eye";
        #endregion

        #region hudbar
        //////////////////////////////////////////////
        ///////////     Phase3 - HUD Bar      ///////////////
        public const string SaveData = "user/save";
        public const string Notice = "game/notice";
        public const string ChatNotice = "game/noticechat";
        public const string SaveAdBuffLevel = "buff/up";
        public const string Attend = "attend/info";
        public const string AttendGet = "attend/get";
        public const string GetTime = "game/time";

        public const string SaveGold = "user/currency/save";

        public const string NameCheck = "user/player-name/check";
        public const string NameSave = "user/player-name";
        public const string NameChange = "user/rename";
        public const string Coupon = "coupon/use";

        public const string StageSave = "user/stage/save";
        public const string CurrentStageSave = "user/stage";
        #endregion

        #region phase 4
        //////////////////////////////////////////////
        ///////////     Phase4 - Gamble      ///////////////
        public const string ShopBuy = "shop/buy";

        public const string PassReward = "pass/reward";

        public const string PvpRank = "pvp/rank";
        public const string PvpSpec = "pvp/spec";
        public const string PvpJoin = "pvp/join";
        public const string PvpResult = "pvp/result";
        public const string PvpRew = "pvp/reward/mission";
        public const string PvpTierRew = "pvp/reward/tier";

        public const string EventTrade = "event/trade";
        /// <summary>
        /// EventRaise and EventRoulette need string.Format to fill {0}; EventRouletteCountReward is
        /// the same path without that segment.
        /// </summary>
        public const string EventRaise = "event/raise/{0}";
        public const string EventRoulette = "event/roulette/{0}";
        public const string EventRouletteCountReward = "event/roulette";
        public const string EventReward = "event/reward";
        #endregion

        public const string DeleteServer = "game/removedata";
        public const string DeleteAccount = "game/removeaccount";
    }
}
