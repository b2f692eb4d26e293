/*
 * Holds game-wide constants and small helpers. These include the version parts and the strings
 * built from them, localization keys for common labels and messages, and save file and setting
 * names. There are also reward-type aliases for the item switches, grade frame keys, BigInteger
 * powers of ten, scale vectors, and colour tables indexed by title or rarity. The two helpers
 * compute a delay from a count and an integer power by squaring. Every member is static.
 */
using System.Numerics;
using UnityEngine;
using UnityEngine.SceneManagement;
using Vector3 = UnityEngine.Vector3;

public static class Global
{
    //0: 테스트서버 배치, 1: 테스트서버 테스트기능(재화 증가 치트 등) 활성화, 2: 테스트 서버 테스트 기능 활성화 + 출시된 서버에 업데이트
    public const int MajorVer = 0;
    public const int MinorVer = 1;
    public const int DetailVer = 0;
    public const int SubVer = 0;
    public const string ServerType = "Z"; //M, Z: 서버 구분
    public const int GameVer = 1;


    // 버전 수정시 Global.cs, Linker.java, AndroidManifest.xml

    public const char Platform = 'E'; //A: AOS, I: iOS, E: Editor
    public const string Store = "editor";
    /// <summary>
    /// Appended after SubVer in AppVersion, so it is part of the full version string but not the
    /// build string.
    /// </summary>
    public const int CVer = 0;

    /// <summary>
    /// Most MURL_ values are plain keys, not addresses. MURL_EEA is the only literal address.
    /// </summary>
    public const string MURL_Review = "url_review_g";
    public const string MURL_EEA = @"http://adservice.google.com/getconfig/pubvendors";
    public const string MURL_Community = "url_community";
    public const string MURL_Terms = "url_terms";
    public const string MURL_ShopTerms = "url_shopterms";
    public const string MURL_Privacy = "url_privacy";
    /// <summary>
    /// STR_ values are keys in the same style as those passed to LocalizationText.GetText, not
    /// display text.
    /// </summary>
    public const string STR_OK = "all_ok";
    public const string STR_YES = "all_yes";
    public const string STR_NO = "all_no";
    public const string STR_CANCEL = "all_cancel";
    public const string STR_MIN = "all_min";
    public const string STR_MAX = "all_max";
    public const string STR_SET = "all_set";
    public const string STR_CONFIRM = "all_confirm";

    public const string STR_REWARD = "all_reward";
    public const string STR_REWARDGET = "all_rewardget";
    public const string STR_USE = "all_use";

    public const string STR_Saved = "msg_saved";
    public const string STR_Applied = "msg_applied";
    public const string STR_NoGoods = "msg_nogood";
    public const string STR_NoMaterials = "msg_nomaterial";
    public const string STR_NoItems = "msg_noitem";
    public const string STR_Included = "msg_included";
    public const string STR_CheckNetwork = "msg_checknetwork";
    public const string STR_Prepare = "msg_prepare";

    /// <summary>
    /// These names carry the .es3 extension. The ES3_ names in the next group have no extension.
    /// </summary>
    public const string ES3_StartMain = "sm.es3";
    public const string ES3_PlayGoods = "pg.es3";
    public const string ES3_PlayBox = "pb.es3";
    public const string ES3_PlayDatas = "pd.es3";
    public const string ES3_PlayRecord = "pr.es3";
    public const string ES3_CharAwaken = "cawa.es3";
    public const string ES3_PlayIcon = "pi.es3";
    public const string ES3_PlayTitle = "pt.es3";
    public const string ES3_Pass = "cps.es3";
    public const string ES3_Notice = "nc.es3";
    public const string ES3_AdBuff = "ab.es3";
    public const string ES3_DgPreset = "dps.es3";

    public const string ES3_Login = "login";
    public const string ES3_Language = "language";
    public const string ES3_Bgm = "bgm";
    public const string ES3_BgmVol = "bgmvol";
    public const string ES3_EfcVol = "efcvol";
    public const string ES3_VoiceVol = "voicevol";
    public const string ES3_Zoom = "zoom";
    public const string ES3_Shake = "shake";
    public const string ES3_DamageText = "dmgtxt";
    public const string ES3_SkillEffect = "skilleffect";
    public const string ES3_LowOption = "lowoption";
    public const string ES3_AutoSleep = "autosleep";
    public const string ES3_Notify = "notify";
    public const string ES3_NightNotify = "nightNotify";
    public const string ES3_TestMod = "testmod";
    public const string ES3_EventTrade = "tradeevent";
    public const string ES3_EventRaise = "raiseevent";
    public const string ES3_EventRoulette = "rouletteevent";

    /// <summary>
    /// A format pattern. Filling {0} with 2, for example, gives sv2.es3.
    /// </summary>
    public const string ES3_Server = "sv{0}.es3";
    public const string ES3_PetSpiritRarity = "psrarities";
    public const string ES3_ChatBlock = "chatblock";

    /// <summary>
    /// Builds Major.Minor.Sub only; DetailVer appears in neither version string. The current values
    /// give 0.1.0.
    /// </summary>
    public static string AppVersionBuild()
    {
        return string.Format("{0}.{1}.{2}", MajorVer, MinorVer, SubVer);
    }

    public static string AppVersion()
    {
        // Appends CVer, ServerType and Platform to the build string with no separators. The
        // current values give 0.1.00ZE.
        return string.Format("{0}.{1}.{2}{3}{4}{5}", MajorVer, MinorVer, SubVer, CVer, ServerType, Platform);
    }

    /// <summary>
    /// Maps a count to a delay in seconds that shrinks as the count grows. A count of 1 or less
    /// gives 0.2, 2 to 3 gives 0.15, 4 to 5 gives 0.1 and anything above 5 gives 0.06. Every int
    /// falls into exactly one branch, so the starting 1f is never returned.
    /// </summary>
    public static float GetWaitSecond(int num)
    {
        float tmp = 1f;

        if (num <= 1)
            tmp = 0.2f;
        else if (num > 1 && num <= 3)
            tmp = 0.15f;
        else if (num > 3 && num <= 5)
            tmp = 0.1f;
        else if (num > 5)
            tmp = 0.06f;

        return tmp;
    }

    /// <summary>
    /// Computes the power by squaring: each set bit of pow multiplies the current square into the
    /// result. For value 3 and pow 5 (binary 101), result becomes 3, value goes 9 then 81, and
    /// result ends at 3 * 81 = 243. A pow of 0 returns 1. Overflow wraps without an error unless
    /// the code runs in a checked context.
    /// </summary>
    public static int IntPow(int value, uint pow)
    {
        int result = 1;

        while (pow != 0)
        {
            if ((pow & 1) == 1) result *= value;
            value *= value;
            pow >>= 1;
        }

        return result;
    }
    /// <summary>
    /// Item types of the goods switches (GoodsItem, GoodsItemRewardList): the reward type numbers.
    /// The MATERIAL_ kinds have no reward type in this game, so they get numbers nothing sends.
    /// </summary>
    public const int ITEM_TYPE_SYS = TorbeLor.eRewardType.PRO_TYPE_ADREMOVE;
    public const int ITEM_TYPE_GEAR_CRE = TorbeLor.eRewardType.PRO_TYPE_TREASURE;
    public const int ITEM_TYPE_GEAR_WEP = TorbeLor.eRewardType.PRO_TYPE_WEAPON;
    public const int ITEM_TYPE_GEAR_ARMOR = TorbeLor.eRewardType.PRO_TYPE_CAPE;
    public const int ITEM_TYPE_GEAR_EQUIP = TorbeLor.eRewardType.PRO_TYPE_HAT;
    public const int ITEM_TYPE_GEAR_BADGE = TorbeLor.eRewardType.PRO_TYPE_SHOES;
    public const int ITEM_TYPE_GEAR_AMULET = TorbeLor.eRewardType.PRO_TYPE_EARRING;
    public const int ITEM_TYPE_GEAR_NECK = TorbeLor.eRewardType.PRO_TYPE_NECKLACE;
    public const int ITEM_TYPE_GEAR_RING = TorbeLor.eRewardType.PRO_TYPE_RING;
    public const int ITEM_TYPE_PET = TorbeLor.eRewardType.PRO_TYPE_PET;
    public const int ITEM_TYPE_PET_SPIRIT = TorbeLor.eRewardType.PRO_TYPE_PET_PIECE;
    public const int ITEM_TYPE_SKILL_ATK = TorbeLor.eRewardType.PRO_TYPE_SKILL_ACTIVE;
    public const int ITEM_TYPE_SKILL_DEF = TorbeLor.eRewardType.PRO_TYPE_SKILL_PASSIVE;
    public const int ITEM_TYPE_COS_HAIR = TorbeLor.eRewardType.PRO_TYPE_COLOR_HAIR;
    public const int ITEM_TYPE_COS_FACE = TorbeLor.eRewardType.PRO_TYPE_COLOR_EYE;
    public const int ITEM_TYPE_COS_FRAME = TorbeLor.eRewardType.PRO_TYPE_COLOR_SKIN;
    public const int ITEM_TYPE_COS_WEAR = TorbeLor.eRewardType.PRO_TYPE_COSTUME;
    public const int ITEM_TYPE_COS_ACC = TorbeLor.eRewardType.PRO_TYPE_WEAPON_SKIN;
    public const int ITEM_TYPE_BOX = TorbeLor.eRewardType.PRO_TYPE_EQUIP_BOX;
    public const int ITEM_TYPE_MATERIAL_SKILL_UP = 9001;
    public const int ITEM_TYPE_MATERIAL_BTLAPT_UP = 9002;
    public const int ITEM_TYPE_MATERIAL_SCSRK_UP = 9003;
    public const int ITEM_TYPE_MATERIAL_AUTEM = 9004;
    public const int ITEM_TYPE_MATERIAL_SCROLL_EQUIP = 9005;
    public const int ITEM_TYPE_MATERIAL_CROSS = 9006;
    public const int ITEM_TYPE_MATERIAL_BLACK_CRYSTA = 9007;
    public const int ITEM_TYPE_MATERIAL_ENHANCE_SCROLL = 9008;
    /// <summary>
    /// Grade frame keys (AddressableMgr.GetGradeIcon): the frame of currencies, and the plain frame.
    /// </summary>
    public const int GRADE_NORMAL = (int)TorbeLor.eRarity.Max;
    public const int GRADE_COSTUMN = 9;

    //BigInerger는 read-only임으로 상수 말고 믿고 쓸 수 있는 변수를 선언

    #region Constant
    public static readonly BigInteger Bi10_6 = new BigInteger(1000000);
    public static readonly BigInteger Bi10_12 = new BigInteger(1000000000000);
    public static readonly BigInteger Bi10_18 = new BigInteger(1000000000000000000);
    /// <summary>
    /// The two largest powers are built by multiplying smaller ones, because 10^24 and 10^30 exceed
    /// the range of a long literal.
    /// </summary>
    public static readonly BigInteger Bi10_24 = Bi10_12 * Bi10_12;
    public static readonly BigInteger Bi10_30 = Bi10_12 * Bi10_18;

    /// <summary>
    /// 3f / 4 is 0.75, so V3_1 is a uniform 0.75 scale and V3_1XRev is the same scale mirrored on
    /// X.
    /// </summary>
    public static readonly float MultiSize = 3f / 4;
    /// <summary>
    /// Because this is 0, V3_1G is a zero vector.
    /// </summary>
    public static readonly float DispSize = 0;

    public static readonly Vector3 V3_1 = new Vector3(MultiSize, MultiSize, MultiSize);
    public static readonly Vector3 V3_1XRev = new Vector3(-MultiSize, MultiSize, MultiSize);
    public static readonly Vector3 V3_1G = new Vector3(DispSize, DispSize, DispSize);
    /// <summary>
    /// Mirrors X at full scale. V3_001 and V3_001XRev do the same at one hundredth of full scale.
    /// </summary>
    public static readonly Vector3 oneRev = new Vector3(-1f, 1, 1);
    public static readonly Vector3 V3_001 = new Vector3(0.01f, 0.01f, 0.01f);
    public static readonly Vector3 V3_001XRev = new Vector3(-0.01f, 0.01f, 0.01f);
    public static readonly Vector3 V3_Camera = new Vector3(0, 1.5f, -2f);
    public static readonly Vector3 V3_RotRev = new Vector3(0, 180f, 0);

    /// <summary>
    /// Colour components are written from 0 to 255 and divided by 255 for the 0 to 1 range.
    /// CLR_Trans is white with zero alpha, the same value the empty-slot code builds by hand as
    /// tmpColr.
    /// </summary>
    public static readonly Color CLR_Trans = new Color(255f / 255, 255f / 255, 255f / 255, 0f / 255);
    public static readonly Color CLR_White = new Color(255f / 255, 255f / 255, 255f / 255, 255f / 255);
    public static readonly Color CLR_TextYellow = new Color(255f / 255, 233f / 255, 109f / 255, 255f / 255);
    public static readonly Color CLR_TextRed = new Color(255f / 255, 114f / 255, 114f / 255, 255f / 255);
    public static readonly Color CLR_BtnBlue = new Color(63f / 255, 161f / 255, 252f / 255, 255f / 255);
    public static readonly Color CLR_BtnDia = new Color(114f / 255, 126f / 255, 255f / 255, 255f / 255);
    public static readonly Color CLR_BtnMileage = new Color(255f / 255, 193f / 255, 0f / 255, 255f / 255);
    public static readonly Color CLR_PresetEmpty = new Color(179f / 255, 179f / 255, 179f / 255, 255f / 255);
    /// <summary>
    /// Opaque white except for half alpha.
    /// </summary>
    public static readonly Color CLR_FrontNotHave = new Color(255f / 255, 255f / 255, 255f / 255, 0.5f);
    public static readonly Color CLR_BackPetSpirit = new Color(172f / 255, 56f / 255, 217f / 255, 255f / 255);
    public static readonly Color CLR_BackCos = new Color(156f / 255, 200f / 255, 255f / 255, 255f / 255);
    /// <summary>
    /// Fully transparent black, unlike CLR_Trans, which is transparent white.
    /// </summary>
    public static readonly Color CLR_Empty = new Color(0f / 255, 0f / 255, 0f / 255, 0f / 255);

    /// <summary>
    /// Given directly as 0 to 1 floats rather than 0 to 255 values over 255, with alpha left at 1.
    /// </summary>
    public static readonly Color CLR_Mint = new Color(0.21960784f, 0.9411765f, 0.84705883f);

    /// <summary>
    /// Six entries, so valid indices are 0 to 5.
    /// </summary>
    public static readonly Color[] CLR_Title = {
        new Color(213f / 255, 213f / 255, 213f / 255, 255f / 255),
        new Color(255f / 255, 161f / 255, 86f / 255, 255f / 255),
        new Color(118f / 255, 194f / 255, 255f / 255, 255f / 255),
        new Color(203f / 255, 255f / 255, 150f / 255, 255f / 255),
        new Color(230f / 255, 80f / 255, 81f / 255, 255f / 255),
        new Color(255f / 255, 245f / 255, 150f / 255, 255f / 255) };

    /// <summary>
    /// Eight entries indexed by rarity. Index 0 is also the colour for empty ability slots in
    /// AwakenItem and EfcAddItem. A rarity of 8 or more would throw IndexOutOfRangeException.
    /// </summary>
    public static readonly Color[] CLR_RarityBack = {
        new Color(255f / 255, 206f / 255, 65f / 255, 255f / 255),
        new Color(232f / 255, 232f / 255, 232f / 255, 255f / 255),
        new Color(255f / 255, 245f / 255, 150f / 255, 255f / 255),
        new Color(203f / 255, 255f / 255, 150f / 255, 255f / 255),
        new Color(133f / 255, 212f / 255, 250f / 255, 255f / 255),
        new Color(219f / 255, 123f / 255, 253f / 255, 255f / 255),
        new Color(255f / 255, 181f / 255, 93f / 255, 255f / 255),
        new Color(255f / 255, 117f / 255, 109f / 255, 255f / 255)};

    /// <summary>
    /// Parallels CLR_RarityBack, with eight entries at the same indices.
    /// </summary>
    public static readonly Color[] CLR_RarityFront =
    {
        new Color(255f / 255, 205f / 255, 243f / 255, 255f / 255),
        new Color(123f / 255, 123f / 255, 123f / 255, 255f / 255),
        new Color(215f / 255, 150f / 255,  18f / 255, 255f / 255),
        new Color(116f / 255, 170f / 255,  14f / 255, 255f / 255),
        new Color( 49f / 255, 110f / 255, 199f / 255, 255f / 255),
        new Color(124f / 255,  30f / 255, 146f / 255, 255f / 255),
        new Color(203f / 255,  75f / 255,   9f / 255, 255f / 255),
        new Color(157f / 255,  29f / 255,  32f / 255, 255f / 255) };

    /// <summary>
    /// Also eight entries aligned with the rarity colour tables. Index 0 is null, so code that
    /// reads it gets no label.
    /// </summary>
    public static readonly string[] STR_Rarity = {
        null, "D", "C", "B", "A", "S", "SS", "SR" };
    #endregion

    /// <summary>
    /// Holds the same value as CLR_White, declared as its own field.
    /// </summary>
    public static readonly Color CLR_WaveProgress = new Color(255f / 255, 255f / 255, 255f / 255, 255f / 255);
}
