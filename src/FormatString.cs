/// <summary>
/// Turns game numbers, times, rewards, effects, conditions and chat data into display strings,
/// mostly by picking a format pattern or a localization key and filling it in. Many results come
/// from LocalizationText.GetText, using a key built from a prefix plus a numeric id or enum value.
/// Percent-like values arrive as scaled integers, and each helper divides them back out with
/// integer arithmetic. Two static StringBuilders, sb and sbformat, are shared by all methods. Each
/// method that uses one clears it first and copies the text out with ToString before returning, so
/// a caller must not be partway through building in a builder when it calls another method that
/// uses the same one.
/// </summary>
public static class FormatString 
{
    /// <summary>
    /// Separator that CombineAllWithSharp puts between joined values.
    /// </summary>
    public const char C_Sharp = '#';
    public const char C_Zero = '0';
    public const char C_Dot = '.';
    public const char C_Percent = '%';
    public const char C_BracketS = '(';
    public const char C_BracketE = ')';


    // 문자열 상수
    const string S_Empty = "";
    public const string S_Blank = " ";
    public const string S_BreakLine = "\n";
    public const string S_CommaSpace = ", ";
    public const string S_SlashSpace = " / ";
    public const string S_SplitDot = "・";
    public const string S_Ellipsis = "...";
    public const string S_ArrowRight = " → ";
    public const string S_Hypen = "-";
    /// <summary>
    /// Shown before a rank that went down, meaning a negative change; TextRankChange prints the
    /// absolute value after this marker.
    /// </summary>
    public const string S_IncBlank = "▲ ";
    /// <summary>
    /// Shown before a positive rank change value in TextRankChange.
    /// </summary>
    public const string S_DecBlank = "▼ ";
    /// <summary>
    /// Suffix appended after the number by TextRp.
    /// </summary>
    public const string S_BlankRp = " RP";
    /// <summary>
    /// Prefix for TextPriceCash, which splits an amount in hundredths into whole and two-digit
    /// fractional parts.
    /// </summary>
    public const string S_Dollar = "$ ";

    // 숫자
    const string F_Int = "N0";
    /// <summary>
    /// Numeric format strings used with ToString and no provider, so grouping and decimal
    /// separators follow the current culture, not the invariant culture that StringFormat uses.
    /// </summary>
    const string F_Hex = "X";
    const string F_Hex2 = "X2";
    const string F_Int1 = "D1";
    const string F_Int2 = "D2";
    const string F_Int3 = "D3";
    const string F_Float1 = "N1";
    const string F_Float2 = "N2";
    const string F_Float3 = "N3";
    const string F_Float4 = "N4";

    // 퍼센트 숫자
    const string IntPer1 = "{0}.{1:0}%";
    /// <summary>
    /// Composite patterns in this group take a whole part and a fractional part as separate
    /// arguments; "00" pads the fraction to two digits.
    /// </summary>
    const string IntPer2 = "{0}.{1:00}%";
    const string IntPer0Comma = "{0:#,0}%";

    /// <summary>
    /// The .NET "%" format multiplies by 100, so a value of 0.25 prints as "25%"; the TextFloatPer
    /// helpers divide their input by 1,000,000 before passing it here.
    /// </summary>
    const string FloatPer0 = "{0:0%}";
    const string FloatPer1 = "{0:0.0%}";
    const string FloatPer2 = "{0:0.00%}";
    const string FloatPer3 = "{0:0.000%}";
   
    // 시간
    const string TimeSec = "s";
    const string TimeBracket = "({0:#,00}:{1:00}:{2:00})";

    const string TimeDHMS = "time_dhms";
    /// <summary>
    /// The "#,00" hour field pads to two digits and groups thousands, and hours are not folded into
    /// days, so 100000 seconds prints as "27:46:40".
    /// </summary>
    const string TimeHMS = "{0:#,00}:{1:00}:{2:00}";
    const string TimeHMS_Space = "{0:#,00} : {1:00} : {2:00}";
    const string TimeMS = "{0:#,0}:{1:00}";
    const string TimeM0S = "{0:00}:{1:00}";

    const string UTCDateUntil = "~ yyyy-MM-dd HH:mm (UTC)";
    const string UTC9DateUntil = "~ yyyy-MM-dd HH:mm (UTC+9)";

    /// <summary>
    /// Date and time patterns that are public so other code can parse or build text with the same
    /// layout.
    /// </summary>
    public const string DateTimeParse = "yyyy-MM-dd HH:mm:ss";
    public const string TimeParse = "HH:mm:ss";
    public const string DateTimeParse0 = "0000-00-00 00:00:00";

    /// <summary>
    /// DateTime custom patterns, applied after TimeUtils.ToLocalTime converts the given time.
    /// </summary>
    const string DtUtc9Line1 = "yy-MM-dd (UTC+9)";
    const string DtUtc9Line2 = "yy-MM-dd HH:mm\n(UTC+9)";
    const string DtUtc9Clock1 = "HH:mm (UTC+9)";
    /// <summary>
    /// Localization keys, not patterns; the TextLeftTime methods fetch the localized pattern first
    /// and then fill it.
    /// </summary>
    const string DtLeftM = "dtleft_m";
    const string DtLeftH = "dtleft_h";
    const string DtLeftMNoLeft = "dtleft_m_noleft";
    const string DtLeftHNoLeft = "dtleft_h_noleft";
    const string DtLeftD = "dtleft_d";
    const string DtLeftHMS = "dtleft_hms";
    const string DtLeftDHMS = "dtleft_dhms";

    // 레벨, 순위, 카운트 형태
    const string Level = "Lv.{0}";
    const string LevelPerMax = "Lv.{0} / {1}";
    const string LevelCon = "Lv.{0:#,0} {1}";
    /// <summary>
    /// Public so other code can format a level and a name the same way TextLvName does.
    /// </summary>
    public const string LevelName = "Lv.{0} {1}";
    const string LevelBracket = "[Lv.{0}]";
    const string LevelBracketName = "[Lv.{0}] {1}";
    const string LevelChage = "Lv.{0:#,0} → {1:#,0}";
    const string ValueChange = "{0} → {1}";

    // 숫자 값 더하기
    const string XCount = "x{0:#,0}";
    const string XCountBlank = "x {0:#,0}";

    const string AddCount = "+";
    const string AddIntPer0 = "+{0}%";
    const string AddIntPer1 = "+{0}.{1:0}%";
    const string AddIntPer2 = "+{0}.{1:00}%";

    const string SubIntPer0 = "-{0}%";
    const string SubIntPer1 = "-{0}.{1:0}%";
    const string SubIntPer2 = "-{0}.{1:00}%";

    const string MulIntPer0 = "x{0}%";
    const string MulIntPer1 = "x{0}.{1:0}%";
    const string MulIntPer2 = "x{0}.{1:00}%";

    // x색칠
    const string ColorRed0 = "<color=#FF7272>0</color>";

    // 카운트 퍼센트
    const string CntPer = "{0}/{1}";
    /// <summary>
    /// Shown when the left count is below the right one; the left value is wrapped in a rich-text
    /// color tag and the right is left plain.
    /// </summary>
    const string CntPerRed = "<color=#FF7272>{0}</color>/{1}";
    const string CntPerRedBlank = "<color=#FF7272>{0}</color> / {1}";

    const string CntPerInt = "{0:#,0}/{1:#,0}";
    const string CntPerIntBlank = "{0:#,0} / {1:#,0}";
    const string CntPerBlank = "{0} / {1}";
    const string CntPerBracket = "({0}/{1})";

    const string CntAddBracket = "{0:#,0} (+{1:#,0})";
    const string CntSubBracket = "{0:#,0} ({1:#,0})";

    const string RankAddBracket = "all_rankadd";
    const string RankSubBracket = "all_ranksub";

    /// <summary>
    /// Currency patterns with grouping; the first two keep two decimals and the last two show whole
    /// amounts only.
    /// </summary>
    public const string CashDLR = "＄ {0:#,0.00}";
    public const string CashEUR = "€ {0:#,0.00}";
    public const string CashWON = "￦ {0:#,0}";
    public const string CashYEN = "￥ {0:#,0}";
    /// <summary>
    /// Used by TextConditionValue for "area-stage" text. The "#,0" specifier is ignored there
    /// because both arguments are passed as strings.
    /// </summary>
    public const string AreaStageNoWave = "{0:#,0}-{1}";

    /// <summary>
    /// Prefix of the localization key for an effect title, followed by the effect enum's integer
    /// value.
    /// </summary>
    const string EffectTtle = "efc";
    const string DebuffTitle = "debuff";
    const string CondDesc = "cond";
    public const string SkillActiveDesc = "activedesc";

    /// <summary>
    /// Shared scratch builder for concatenation helpers; callers that already hold text in it must
    /// copy it out before calling another helper that uses it, such as CombineAllString.
    /// </summary>
    static System.Text.StringBuilder sb = new System.Text.StringBuilder(256);
    /// <summary>
    /// Second shared builder used for formatted output, so a method can format into it while
    /// calling helpers that use sb.
    /// </summary>
    static System.Text.StringBuilder sbformat = new System.Text.StringBuilder(256);
    /// <summary>
    /// Invariant culture for StringFormat, so composite patterns get "." decimals and "," grouping
    /// whatever the device locale.
    /// </summary>
    static readonly System.IFormatProvider provider = System.Globalization.CultureInfo.InvariantCulture;   

    /// <summary>
    /// Chat color strings; GetChatColor currently returns one of them.
    /// </summary>
    const string ChatWhite = "#EDEDEDFF";
    const string ChatGreen = "#A5E95BFF";
    const string ChatBlue = "#4F9CD5FF";
    const string ChatPurple = "#B0A0FFFF";
    const string ChatYellow = "#FFF284FF";
    const string ChatViolet = "#D259E6FF";
    const string ChatRed = "#D74C4CFF";

    /// <summary>
    /// Writes text to the Unity console, splitting long text into 500-character pieces so each log
    /// entry stays bounded.
    /// </summary>
    public static void PrintLog(string strtext)
    {
        // Null or empty text logs nothing at all.
        if (string.IsNullOrEmpty(strtext))
        {
            // do nothing
        }
        else if (strtext.Length < 512)
        {
            // Text up to 511 characters goes out as a single warning entry; longer text is logged
            // at normal level in the branch below.
            UnityEngine.Debug.LogWarning(strtext);
            return;
        }
        else
        {
            // Uses the shared sb, so a string built in sb must be copied out before it is passed
            // here.
            sb.Length = 0;
            sb.Append(strtext);

            // Emits and removes 500-character slices from the front. For example, 1200 characters
            // give entries of 500, 500 and then 200 after the loop.
            while (sb.Length > 500)
            {
                UnityEngine.Debug.Log(sb.ToString(0, 500));
                sb.Remove(0, 500);
            }
            UnityEngine.Debug.Log(sb.ToString());
        }
    }

    /// <summary>
    /// Formats into sbformat with the invariant provider and returns a copy. Any method that is
    /// still filling sbformat must not call this before copying its own text out.
    /// </summary>
    public static string StringFormat(string format, params object[] args)
    {
        sbformat.Length = 0;
        sbformat.AppendFormat(provider, format, args);

        return sbformat.ToString();
    }

    /// <summary>
    /// Splits a combined stage code into area (hundreds and up) and stage (last two digits). For
    /// example, 1203 fills the localized "msg_stageopen" pattern with "12" and "3".
    /// </summary>
    public static string TextOpenStageClear(int iopenstage)
    {
        int iarea = iopenstage / 100;
        int istage = iopenstage % 100;

        sbformat.Length = 0;
        sbformat.AppendFormat(LocalizationText.GetText("msg_stageopen"), iarea.ToString(), istage.ToString());
        return sbformat.ToString();
    }

    /// <summary>
    /// Maps a reward type code to a key prefix and, when key is 0 or more, looks up the localized
    /// name for prefix plus key.
    /// </summary>
    public static string GetRewardType(int rewardType, int key = -1)
    {
        string value = "";
        switch (rewardType)
        {
            case 100: // 재화
                value = "currency";
                break;
            case 201: // 장비
                value = "wp";
                break;
            case 211: // 장비
                value = "cape";
                break;
            case 212: // 장비
                value = "hat";
                break;
            case 213: // 장비
                value = "shoes";
                break;
            case 221: // 장비
                value = "ear";
                break;
            case 222: // 장비
                value = "neck";
                break;
            case 223: // 장비
                value = "ring";
                break;
            case 231: // 장비
                value = "treasure";
                break;
            case 301: //소모품
            case 302:
            case 303:
            case 304:
            case 350: // 소모품
                value = "item";
                break;
            case 421:
                value = "coscloth";
                break;
            case 422:
                value = "cosweapon";
                break;
            case 600:
                value = "box";
                break;
        }

        // A negative key returns the bare prefix, and an unlisted type gives "" here.
        if (key < 0) return value;

        // For an unlisted type the prefix is empty, so the lookup key is just the key digits, e.g.
        // "5".
        value = LocalizationText.GetText(CombineAllString(value, key.ToString()));

        return value;
    }

    /// <summary>
    /// Accepts a name only if every character falls in one of the listed code-value ranges. The
    /// first character outside all of them returns false, and an empty string returns true. A null
    /// string throws when foreach starts.
    /// </summary>
    public static bool IsAvailName(string strname)
    {
        foreach (char schar in strname)
        {
            //걸러내고자 하는 문자 리스트
            if (schar >= 'A' && schar <= 'Z')
            {
                continue;
            }
            else if (schar >= 'a' && schar <= 'z')
            {
                continue;
            }
            else if (schar >= '0' && schar <= '9')
            {
                continue;
            }
            else if (schar >= 0x0410 && schar <= 0x044F)
            {
                continue;
            }
            else if (schar >= 0xC4 && schar <= 0xF1)
            {
                continue;
            }
            else if (schar >= 44032 && schar <= 55203)
            {
                continue;
            }
            else if (schar >= 12352 && schar <= 12543)
            {
                continue;
            }
            else if (schar >= 12784 && schar <= 12799)
            {
                continue;
            }
            else if (schar >= 0x3400 && schar <= 0x4DBF)
            {
                continue;
            }
            else if (schar >= 0x4E00 && schar <= 0x9FBF)
            {
                continue;
            }
            else if (schar >= 0xF900 && schar <= 0xFAFF)
            {
                continue;
            }
            else if (schar >= 0x020000 && schar <= 0x02A6DF)
            {
                continue;
            }
            else if (schar >= 0x02A700 && schar <= 0x02B73F)
            {
                continue;
            }
            else if (schar >= 0x02B740 && schar <= 0x02B81F)
            {
                continue;
            }
            else if (schar >= 0x02F800 && schar <= 0x02FA1F)
            {
                continue;
            }
            else
            {
                // Any character not matched by an earlier range rejects the whole name at once.
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Suffix letters for the BigIntString methods; index 0 marks the first magnitude group above
    /// plain digits.
    /// </summary>
    static readonly string[] alphabetList = { "A", "B", "C", "D", "E", "F", "G", "H", "I", "J", "K", "L", "M", "N", "O", "P", "Q", "R", "S", "T", "U", "V", "W", "X", "Y", "Z"};

    /// <summary>
    /// Negative counterpart of BigIntString1. BigInteger division truncates toward zero, so -123456
    /// becomes -1234 after two steps and prints as "-123.4A".
    /// </summary>
    static string BigIntString1M(System.Numerics.BigInteger val)
    {
        // Values from -999 up are printed in full with grouping.
        if (val > -1000) return val.ToString(F_Int);

        int iAlphabet = 0;
        int iSize = 0;

        // Drops digits until four remain, counting drops; a group of three drops adds one suffix
        // step.
        while(val <= -10000)
        {
            val /= 10;
            ++iAlphabet;
        }

        iSize = iAlphabet / 3;
        iAlphabet %= 3;

        // Places the decimal point so that one to three integer digits remain. With two leftover
        // drops, -1234 / 10^1 gives -123.4.
        float fval = (int)val / UnityEngine.Mathf.Pow(10.0f, 3 - iAlphabet);

        sb.Length = 0;
        sb.Append(fval.ToString(F_Float1));

        // Same suffix loop as BigIntString1: each 26 suffix steps add another letter.
        while (iSize >= 0)
        {
            int idivint = iSize % alphabetList.Length;
            iSize -= alphabetList.Length;
            sb.Append(alphabetList[idivint]);
        }

        return sb.ToString();
    }

    /// <summary>
    /// Shortens large values to about four significant digits plus letter suffixes in steps of
    /// 1000. For example, 123456 gives "123.4A" and 1234567 gives "1.2B".
    /// </summary>
    public static string BigIntString1(System.Numerics.BigInteger val)
    {
        // Negative values go to BigIntString1M, and values below 1000 print in full with grouping.
        if (val < 0) return BigIntString1M(val);
        if (val < 1000) return val.ToString(F_Int);

        int iAlphabet = 0;
        int iSize = 0;

        // Divides by 10 until the value has four digits. iAlphabet counts the dropped digits:
        // 123456 gives 1234 with 2 drops.
        while (val >= 10000)
        {
            val /= 10;
            ++iAlphabet;
        }

        // iSize is the number of whole 3-digit groups dropped and picks the letter. The remainder
        // picks where the decimal point goes.
        iSize = iAlphabet / 3;
        iAlphabet %= 3;

        // Four digits divided by 10^(3 - remainder): 1234 with remainder 2 is 123.4, and with
        // remainder 0 it is 1.234, printed by N1 as "1.2".
        float fval = (int)val / UnityEngine.Mathf.Pow(10.0f, 3 - iAlphabet);

        sb.Length = 0;
        sb.Append(fval.ToString(F_Float1));

        // Appends letters from iSize downward in steps of 26. iSize 0 gives "A", 26 gives "AA",
        // and 27 gives "BB", since 27 % 26 = 1 and then 1 is appended again.
        while (iSize >= 0)
        {
            int idivint = iSize % alphabetList.Length;
            iSize -= alphabetList.Length;
            sb.Append(alphabetList[idivint]);
  
        }

        return sb.ToString();
    }

    /// <summary>
    /// Four-digit-group variant: values from 10000 up keep five significant digits, and the number
    /// of decimals is chosen so the total stays at five. For example, 12345 gives "1.2345A" and
    /// 123456 gives "12.345A".
    /// </summary>
    public static string BigIntString2(System.Numerics.BigInteger val)
    {
        if (val < 10000) return val.ToString(F_Int);

        int iAlphabet = 0;
        int iSize = 0;

        // Keeps five digits, so a suffix step here is four dropped digits.
        while (val >= 100000)
        {
            val /= 10;
            ++iAlphabet;
        }

        iSize = iAlphabet / 4;
        iAlphabet %= 4;

        // Five digits divided by 10^(4 - remainder). With one drop, 12345 / 10^3 = 12.345.
        float fval = (int)val / UnityEngine.Mathf.Pow(10.0f, 4 - iAlphabet);


        sb.Length = 0;

        // The decimal count falls as the integer part grows: remainder 0 gives N4, 1 gives N3, 2
        // gives N2 and 3 gives N1.
        if(iAlphabet == 0)
            sb.Append(fval.ToString(F_Float4));
        else if (iAlphabet == 1)
            sb.Append(fval.ToString(F_Float3));
        else if (iAlphabet == 2)
            sb.Append(fval.ToString(F_Float2));
        else
            sb.Append(fval.ToString(F_Float1));

        while (iSize >= 0)
        {
                int idivint = iSize % alphabetList.Length;
                iSize -= alphabetList.Length;
                sb.Append(alphabetList[idivint]);
        }

        return sb.ToString();
    }

    /// <summary>
    /// Same grouping as BigIntString1, but with more decimals for small integer parts. For example,
    /// 1234 gives "1.234A" and 12345 gives "12.34A". It has no negative branch, so any value below
    /// 1000 prints in full.
    /// </summary>
    public static string BigIntString3(System.Numerics.BigInteger val)
    {
        if (val < 1000) return val.ToString(F_Int);

        int iAlphabet = 0;
        int iSize = 0;

        while (val >= 10000)
        {
            val /= 10;
            ++iAlphabet;
        }

        iSize = iAlphabet / 3;
        iAlphabet %= 3;

        float fval = (int)val / UnityEngine.Mathf.Pow(10.0f, 3 - iAlphabet);

        sb.Length = 0;
        

        // Remainder 0 (one integer digit) uses N3, 1 uses N2, and 2 uses N1, keeping four
        // significant digits.
        if(iAlphabet == 0)
            sb.Append(fval.ToString(F_Float3));
        else if (iAlphabet == 1)
            sb.Append(fval.ToString(F_Float2));
        else
            sb.Append(fval.ToString(F_Float1));

        while (iSize >= 0)
        {
                int idivint = iSize % alphabetList.Length;
                iSize -= alphabetList.Length;
                sb.Append(alphabetList[idivint]);
        }

        return sb.ToString();
    }

    /// <summary>
    /// The TextInt overloads print with thousands grouping in the current culture.
    /// </summary>
    public static string TextInt(int ivalue)
    {
        return ivalue.ToString(F_Int); 
    }

    public static string TextInt(long ivalue)
    {
        return ivalue.ToString(F_Int);
    }

    public static string TextInt(System.Numerics.BigInteger ivalue)
    {
        return ivalue.ToString(F_Int);
    }


    /// <summary>
    /// Pads to at least two digits: 7 gives "07".
    /// </summary>
    public static string TextInt2(int ivalue)
    {
        return ivalue.ToString(F_Int2);
    }

    /// <summary>
    /// Uppercase hex with no padding; TextHex2 pads to two digits, as TextColorCode needs for each
    /// channel.
    /// </summary>
    public static string TextHex(int ivalue)
    {
        return ivalue.ToString(F_Hex);
    }


    public static string TextHex2(int ivalue)
    {
        return ivalue.ToString(F_Hex2);
    }


    /// <summary>
    /// Prints a percent stored ×10000 (10000 = 1%) with up to four decimals, stopping at the first
    /// zero remainder. For example, 12340 gives "1.234%", 10050 gives "1.005%" and 20000 gives
    /// "2%".
    /// </summary>
    public static string TextIntPer(int iper)
    {
        sb.Length = 0;
        sb.Append((iper / 10000).ToString());

        // Each step peels off one decimal digit from the remainder; once nothing is left, the
        // percent sign closes the text without trailing zeros.
        iper = iper % 10000;
        if(iper == 0)
        {
            sb.Append('%');
            return sb.ToString();
        }
        sb.Append('.');
        sb.Append((iper / 1000).ToString());

        iper = iper % 1000;
        if (iper == 0)
        {
            sb.Append('%');
            return sb.ToString();
        }
        sb.Append((iper / 100).ToString());

        iper = iper % 100;
        if (iper == 0)
        {
            sb.Append('%');
            return sb.ToString();
        }
        sb.Append((iper / 10).ToString());

        iper = iper % 10;
        if (iper == 0)
        {
            sb.Append('%');
            return sb.ToString();
        }
        sb.Append(iper.ToString());
        sb.Append('%');

        return sb.ToString();
    }

    /// <summary>
    /// Whole-percent form of the ×10000 scale; the fraction is dropped by integer division, so
    /// 12340 gives "1%".
    /// </summary>
    public static string TextIntPer0(int iper)
    {
        sb.Length = 0;
        sb.Append((iper / 10000).ToString());
        sb.Append('%');

        return sb.ToString();
    }

    public static string TextIntPer0(long iper)
    {
        sb.Length = 0;
        sb.Append((iper / 10000L).ToString());
        sb.Append('%');

        return sb.ToString();
    }

    /// <summary>
    /// Same as TextIntPer0 but the whole part is grouped: 123450000 gives "12,345%".
    /// </summary>
    public static string TextIntPer0Comma(long iper)
    {
        sb.Length = 0;
        sb.Append((iper / 10000L).ToString(F_Int));
        sb.Append('%');

        return sb.ToString();
    }

    /// <summary>
    /// BigInteger version of TextIntPer0Comma for values beyond long.
    /// </summary>
    public static string TextIntPer0CommaBi(System.Numerics.BigInteger iper)
    {
        sb.Length = 0;
        sb.Append((iper / 10000).ToString(F_Int));
        sb.Append('%');

        return sb.ToString();
    }
    /// <summary>
    /// Always prints one decimal from the ×10000 scale: 12340 gives "1.2%" and 10000 gives "1.0%".
    /// </summary>
    public static string TextIntPer1(long iper)
    {
        sb.Length = 0;

        sb.Append((iper / 10000L).ToString());
        sb.Append('.');
        sb.Append(((iper % 10000L) / 1000L).ToString(F_Int1));
        sb.Append('%');

        return sb.ToString();
    }

    /// <summary>
    /// Two fixed decimals, truncated rather than rounded: 12349 gives "1.23%".
    /// </summary>
    public static string TextIntPer2(long iper)
    {
        sb.Length = 0;

        sb.Append((iper / 10000L).ToString());
        sb.Append('.');
        sb.Append(((iper % 10000L) / 100L).ToString(F_Int2));
        sb.Append('%');

        return sb.ToString();
    }

    /// <summary>
    /// Three fixed decimals: 12345 gives "1.234%", since the last digit is cut off by dividing by
    /// 10.
    /// </summary>
    public static string TextIntPer3(long iper)
    {
        sb.Length = 0;

        sb.Append((iper / 10000L).ToString());
        sb.Append('.');
        sb.Append(((iper % 10000L) / 10L).ToString(F_Int3));
        sb.Append('%');

        return sb.ToString();
    }


    /// <summary>
    /// Uses a ×1000 scale (1000 = 1%) with three fixed decimals: 12345 gives "12.345%".
    /// </summary>
    public static string TextIntSmallPer3(long iper)
    {
        sb.Length = 0;

        sb.Append((iper / 1000L).ToString());
        sb.Append('.');
        sb.Append((iper % 1000L).ToString(F_Int3));
        sb.Append('%');

        return sb.ToString();
    }
    /// <summary>
    /// Same digit-by-digit trimming as TextIntPer, wrapped in parentheses: 12340 gives "(1.234%)".
    /// </summary>
    public static string TextIntPerBracket(int iper)
    {
        sb.Length = 0;
        sb.Append('(');
        sb.Append((iper / 10000).ToString());

        iper = iper % 10000;
        if (iper == 0)
        {
            sb.Append('%');
            sb.Append(')');
            return sb.ToString();
        }
        sb.Append('.');
        sb.Append((iper / 1000).ToString());

        iper = iper % 1000;
        if (iper == 0)
        {
            sb.Append('%');
            sb.Append(')');
            return sb.ToString();
        }
        sb.Append((iper / 100).ToString());

        iper = iper % 100;
        if (iper == 0)
        {
            sb.Append('%');
            sb.Append(')');
            return sb.ToString();
        }
        sb.Append((iper / 10).ToString());

        iper = iper % 10;
        if (iper == 0)
        {
            sb.Append('%');
            sb.Append(')');
            return sb.ToString();
        }
        sb.Append(iper.ToString());
        sb.Append('%');
        sb.Append(')');

        return sb.ToString();
    }

    /// <summary>
    /// The TextFloatPer overloads treat 1,000,000 as 100%. Dividing turns 123456 into 0.123456,
    /// which FloatPer1 prints as "12.3%". Output uses the invariant culture through StringFormat.
    /// </summary>
    public static string TextFloatPer0(int iper)
    {
        return StringFormat(FloatPer0, (float)(iper / 1000000.0f));
    }
    public static string TextFloatPer1(int iper)
    {
        return StringFormat(FloatPer1, (float)(iper / 1000000.0f));
    }

    public static string TextFloatPer2(int iper)
    {
        return StringFormat(FloatPer2, (float)(iper / 1000000.0f));
    }

    public static string TextFloatPer3(int iper)
    {
        return StringFormat(FloatPer3, (float)(iper / 1000000.0f));
    }

    public static string TextFloatPer0(long iper)
    {
        return StringFormat(FloatPer0, (float)(iper / 1000000.0f));
    }
    public static string TextFloatPer1(long iper)
    {
        return StringFormat(FloatPer1, (float)(iper / 1000000.0f));
    }

    public static string TextFloatPer2(long iper)
    {
        return StringFormat(FloatPer2, (float)(iper / 1000000.0f));
    }

    public static string TextFloatPer3(long iper)
    {
        return StringFormat(FloatPer3, (float)(iper / 1000000.0f));
    }


    /// <summary>
    /// Puts a plus sign before the value with no grouping; a negative value gives "+-5".
    /// </summary>
    public static string TextAddInt(int ivalue)
    {
        sb.Length = 0;
        sb.Append(AddCount);
        sb.Append(ivalue.ToString());
        return sb.ToString();
    }

    public static string TextCntPer(string strleft, string strright)
    {
        return StringFormat(CntPer, strleft, strright);
    }

    public static string TextCntPerBlank(string strleft, string strright)
    {
        return StringFormat(CntPerBlank, strleft, strright);
    }

    /// <summary>
    /// Marks a left count that falls short of the right one. A negative left value is shown as a
    /// marked "-", and a left value at or above the right one is shown plain, e.g. (3,5) marks the
    /// 3 and (5,5) gives "5/5".
    /// </summary>
    public static string TextCntPerRed(int ileft, int iright)
    {
        if (ileft < 0)
            return StringFormat(CntPerRed, "-", iright.ToString());
        else if (ileft < iright)
            return StringFormat(CntPerRed, ileft.ToString(), iright.ToString());
        else
            return StringFormat(CntPer, ileft.ToString(), iright.ToString());
    }

    /// <summary>
    /// Spaced version of TextCntPerRed with the same three cases.
    /// </summary>
    public static string TextCntPerRedBlank(int ileft, int iright)
    {
        if (ileft < 0)
            return StringFormat(CntPerRedBlank, "-", iright.ToString());
        if (ileft < iright)
            return StringFormat(CntPerRedBlank, ileft.ToString(), iright.ToString());
        else
            return StringFormat(CntPerBlank, ileft.ToString(), iright.ToString());
    }

    public static string TextLv(int ilv)
    {
        return StringFormat(Level, ilv.ToString());
    }

    public static string TextLvPerMax(int ilv, int imaxlv)
    {
        return StringFormat(LevelPerMax, ilv.ToString(), imaxlv.ToString());
    }

    public static string TextLvName(int ilv, string strname)
    {
        return StringFormat(LevelName, ilv.ToString(), strname);
    }



    /// <summary>
    /// Zero or negative ranks show "-" in the localized rank pattern; positive ranks are passed as
    /// int, so the pattern may format them.
    /// </summary>
    public static string TextRank(int irank)
    {
        if (irank <= 0)
            return StringFormat(LocalizationText.GetText("all_rankvalue"), "-");
        else
            return StringFormat(LocalizationText.GetText("all_rankvalue"), irank);
    }

    /// <summary>
    /// Zero gives "-". A positive change gets the S_DecBlank marker and a negative change the
    /// S_IncBlank marker with its sign removed, so -3 gives "▲ 3".
    /// </summary>
    public static string TextRankChange(int irankchange)
    {
        if (irankchange == 0)
            return "-";
        else if (irankchange > 0)
            return CombineAllString(S_DecBlank, irankchange.ToString());
        else
        {
            irankchange = irankchange * -1;
            return CombineAllString(S_IncBlank, irankchange.ToString());
        }
    }

    public static string TextRp(int irp)
    {
        return CombineAllString(irp.ToString(), S_BlankRp);
    }

    /// <summary>
    /// Seconds with an "s" suffix and no grouping: 30 gives "30s".
    /// </summary>
    public static string TextTimeSec(int isec)
    {
        sbformat.Length = 0;
        sbformat.Append(isec.ToString());
        sbformat.Append("s");
        return sbformat.ToString();
    }

    /// <summary>
    /// Uses float.ToString with the current culture, so 1.5 can print as "1,5s" in a locale with
    /// comma decimals.
    /// </summary>
    public static string TextTimeSec(float fsec)
    {
        sbformat.Length = 0;
        sbformat.Append(fsec.ToString());
        sbformat.Append("s");
        return sbformat.ToString();
    }

    /// <summary>
    /// Splits seconds into hours, minutes and seconds with integer division. For example, 3725
    /// gives 1, 2 and 5, printed by TimeHMS as "01:02:05". The format call has no provider, so the
    /// thousands separator in long hour counts follows the current culture.
    /// </summary>
    public static string TextTime(int isec)
    {
        int ihour = isec / 3600;
        isec -= ihour * 3600;
        int imin = isec / 60;
        isec -= imin * 60;

        sbformat.Length = 0;
        sbformat.AppendFormat(TimeHMS, ihour, imin, isec);

        return sbformat.ToString();
    }

    /// <summary>
    /// Same split as TextTime, printed with spaces around the colons.
    /// </summary>
    public static string TextTimeSpace(int isec)
    {
        int ihour = isec / 3600;
        isec -= ihour * 3600;
        int imin = isec / 60;
        isec -= imin * 60;

        sbformat.Length = 0;
        sbformat.AppendFormat(TimeHMS_Space, ihour, imin, isec);

        return sbformat.ToString();
    }
    /// <summary>
    /// The three Utc9 helpers convert through TimeUtils.ToLocalTime and then apply a fixed DateTime
    /// pattern.
    /// </summary>
    public static string TextDateTimeUtc9Clock1(System.DateTime utctime)
    {
        return TimeUtils.ToLocalTime(utctime).ToString(DtUtc9Clock1);
    }

    public static string TextDateTimeUtc9Line1(System.DateTime utctime)
    {
        return TimeUtils.ToLocalTime(utctime).ToString(DtUtc9Line1);
    }

    public static string TextDateTimeUtc9Line2(System.DateTime utctime)
    {
        return TimeUtils.ToLocalTime(utctime).ToString(DtUtc9Line2);
    }



    /// <summary>
    /// Left-time text without the 5000-day "no limit" case of TextLeftTimeDH, and with the _noleft
    /// minute and hour keys.
    /// </summary>
    public static string TextLeftTimeDH_NoLeft(System.DateTime utctime)
    {
        // A time already reached or passed shows "-" rather than a zero or negative span.
        if (utctime <= TimeUtils.Now())
        {
            return "-";
        }

        System.TimeSpan ts = utctime - TimeUtils.Now();
        if (ts.TotalMinutes <= 1)
            return StringFormat(LocalizationText.GetText(DtLeftMNoLeft), "1");
        else if (ts.TotalHours < 1)
            return StringFormat(LocalizationText.GetText(DtLeftMNoLeft), ts.Minutes.ToString());
        else if (ts.TotalDays < 1)
            return StringFormat(LocalizationText.GetText(DtLeftHNoLeft), ts.Hours.ToString(), ts.Minutes.ToString());
        else
            return StringFormat(LocalizationText.GetText(DtLeftD), ((int)ts.TotalDays).ToString(), ts.Hours.ToString());
    }

    /// <summary>
    /// Picks the coarsest useful units for the remaining time: up to one minute always shows "1"
    /// minute. Under an hour it shows minutes, under a day hours and minutes, and otherwise days
    /// and hours. For example, 90 minutes fills DtLeftH with "1" and "30".
    /// </summary>
    public static string TextLeftTimeDH(System.DateTime utctime)
    {
        if (utctime <= TimeUtils.Now())
        {
            return "-";
        }

        // Now() is read a second time here, so the span is measured a moment after the past-check
        // above.
        System.TimeSpan ts = utctime - TimeUtils.Now();
        if (ts.TotalMinutes <= 1)
            return StringFormat(LocalizationText.GetText(DtLeftM), "1");
        else if (ts.TotalHours < 1)
            return StringFormat(LocalizationText.GetText(DtLeftM), ts.Minutes.ToString());
        else if (ts.TotalDays < 1)
            return StringFormat(LocalizationText.GetText(DtLeftH), ts.Hours.ToString(), ts.Minutes.ToString());
        else if (ts.TotalDays > 5000.0)
            return StringFormat(LocalizationText.GetText("event_time_no_limit"));
        else
            return StringFormat(LocalizationText.GetText(DtLeftD), ((int)ts.TotalDays).ToString(), ts.Hours.ToString());
    }

    /// <summary>
    /// Under a day shows hours, minutes and seconds; otherwise whole days are added. The parts are
    /// passed as ints, so the localized pattern can pad them itself, e.g. with {1:00}.
    /// </summary>
    public static string TextLeftTimeDHMS(System.DateTime utctime)
    {
        if (utctime <= TimeUtils.Now())
        {
            return "-";
        }

        System.TimeSpan ts = utctime - TimeUtils.Now();
        if (ts.TotalDays < 1)
            return StringFormat(LocalizationText.GetText(DtLeftHMS), ts.Hours, ts.Minutes, ts.Seconds);
        else
            return StringFormat(LocalizationText.GetText(DtLeftDHMS), ((int)ts.TotalDays).ToString(), ts.Hours, ts.Minutes, ts.Seconds);
    }

    /// <summary>
    /// Price in hundredths: 1299 gives "$ 12.99" and 5 gives "$ 0.05".
    /// </summary>
    public static string TextPriceCash(int price)
    {
        sb.Length = 0;
        sb.Append(S_Dollar);
        sb.Append((price / 100).ToString());
        sb.Append('.');
        sb.Append((price % 100).ToString(F_Int2));

        return sb.ToString();
    }

    /// <summary>
    /// Builds purchase-limit text. A daily refresh with value 30 uses its own fixed text. Other
    /// cases fill the "shoplimit" + refresh-type-number pattern with the bought count and the
    /// limit.
    /// </summary>
    public static string TextShopLimit(TorbeLor.eRefreshType refreshtype, int refreshvalue, int icount, int ilimit)
    {
        sbformat.Length = 0;
        if (refreshtype == TorbeLor.eRefreshType.Daily && refreshvalue == 30)
            sbformat.Append(LocalizationText.GetText("shoplimit30"));
        else if (icount == 0)
            sbformat.AppendFormat(provider, LocalizationText.GetText(CombineAllString("shoplimit", ((int)refreshtype).ToString())), ColorRed0, ilimit.ToString());
        else
            sbformat.AppendFormat(provider, LocalizationText.GetText(CombineAllString("shoplimit", ((int)refreshtype).ToString())), icount.ToString(), ilimit.ToString());
        return sbformat.ToString();
    }

    /// <summary>
    /// Localized effect name looked up under "efc" plus the enum's integer value.
    /// </summary>
    public static string TextEffectTitle(TorbeLor.eEffectType efctype)
    {
        sbformat.Length = 0;
        sbformat.Append(EffectTtle);
        sbformat.Append(((int)efctype).ToString());
        return LocalizationText.GetText(sbformat.ToString());
    }
    /// <summary>
    /// Truncates the float toward zero to a long and then formats it like the long overload.
    /// AtkBase and HpBase fall into the plain-integer case here.
    /// </summary>
    public static string TextEffectValue(TorbeLor.eEffectType efctype, float fvalue)
    {
        long iValue = (long)fvalue;

        switch (efctype)
        {
            default:
                // Unlisted types whose integer value lies in 51..54 are shown as one-decimal
                // percents; all other unlisted types as grouped integers.
                if ((int)efctype >= 51 && (int)efctype <= 54)
                    return TextIntPer1(iValue);
                return (TextInt(iValue));
            case TorbeLor.eEffectType.None:
                return ("");
            case TorbeLor.eEffectType.SkillDamage:
            case TorbeLor.eEffectType.SkillCool:
            case TorbeLor.eEffectType.HealPerSec:
            case TorbeLor.eEffectType.PetBuff:
            case TorbeLor.eEffectType.GearBuff:
            case TorbeLor.eEffectType.AtkAble:
            case TorbeLor.eEffectType.HpAble:
            case TorbeLor.eEffectType.AtkWill:
            case TorbeLor.eEffectType.HpWill:
            case TorbeLor.eEffectType.AtkBuff:
            case TorbeLor.eEffectType.HpBuff:
                // Whole-percent types on the ×10000 scale: 250000 gives "25%".
                return TextIntPer0(iValue);
            case TorbeLor.eEffectType.PetBoxDropRate:
            case TorbeLor.eEffectType.GoldDropRate:
            case TorbeLor.eEffectType.ExpDropRate:
            case TorbeLor.eEffectType.ChestDropRate:
            case TorbeLor.eEffectType.Mov:
            case TorbeLor.eEffectType.Spd:
                return TextIntPer1(iValue);
            case TorbeLor.eEffectType.CrtRate:
                return TextIntPer2(iValue);
            case TorbeLor.eEffectType.Damage:
            case TorbeLor.eEffectType.AtkBase:
            case TorbeLor.eEffectType.HpBase:
                return TextInt(iValue);
        }

    }

    /// <summary>
    /// Long-valued effect formatting. Only AtkBase and HpBase use the flags: bper false gives a
    /// plain integer, bint with bownEffect gives a whole percent, bint alone gives three decimals
    /// on the ×10000 scale, and neither gives three decimals on the ×1000 scale.
    /// </summary>
    public static string TextEffectValue(TorbeLor.eEffectType efctype, long value, bool bint = false, bool bper = true, bool bownEffect = false)
    {
        switch (efctype)
        {
            default:
                if ((int)efctype >= 51 && (int)efctype <= 54)
                    return TextIntPer1(value);
                return (TextInt(value));
            case TorbeLor.eEffectType.None:
                return ("");
            case TorbeLor.eEffectType.SkillDamage:
            case TorbeLor.eEffectType.SkillCool:
            case TorbeLor.eEffectType.HealPerSec:
            case TorbeLor.eEffectType.PetBuff:
            case TorbeLor.eEffectType.GearBuff:
            case TorbeLor.eEffectType.AtkAble:
            case TorbeLor.eEffectType.HpAble:
            case TorbeLor.eEffectType.AtkWill:
            case TorbeLor.eEffectType.HpWill:
            case TorbeLor.eEffectType.AtkBuff:
            case TorbeLor.eEffectType.HpBuff:
                return TextIntPer0(value);
            case TorbeLor.eEffectType.PetBoxDropRate:
            case TorbeLor.eEffectType.GoldDropRate:
            case TorbeLor.eEffectType.ExpDropRate:
            case TorbeLor.eEffectType.ChestDropRate:
            case TorbeLor.eEffectType.Mov:
            case TorbeLor.eEffectType.Spd:
                return TextIntPer1(value);

            case TorbeLor.eEffectType.AtkBase:
            case TorbeLor.eEffectType.HpBase:
                if (bper)
                {
                    if (bint)
                    {
                        if (bownEffect)
                        {
                            return TextIntPer0(value);
                        }
                        else
                        {
                            return TextIntPer3(value);
                        }

                    }
                    else
                    {
                        // With bint false the value is read on the ×1000 scale, so 12345 gives
                        // "12.345%" here, while TextIntPer3 would print "1.234%".
                        return TextIntSmallPer3(value);
                    }


                }
                else
                {
                    return TextInt(value);
                }
            case TorbeLor.eEffectType.CrtRate:
                return TextIntPer2(value);
            case TorbeLor.eEffectType.Damage:
                return TextInt(value);
        }

    }

    /// <summary>
    /// Joins the localized effect name and its value with a space. The value mapping differs from
    /// TextEffectValue: whole percents are grouped, and AtkBase and HpBase are one-decimal
    /// percents.
    /// </summary>
    public static string TextEffectTitleValue(TorbeLor.eEffectType efctype, long value)
    {
        if (efctype == TorbeLor.eEffectType.None) return "";

        sbformat.Length = 0;
        sbformat.Append(EffectTtle);
        sbformat.Append(((int)efctype).ToString());

        // The title is copied out of sbformat before the value helpers run and before sbformat is
        // cleared again below.
        string strtitle = LocalizationText.GetText(sbformat.ToString());
        string strvalue = null;

        switch (efctype)
        {
            default:
                if ((int)efctype >= 51 && (int)efctype <= 54)
                    strvalue = TextIntPer1(value);
                else
                    strvalue = TextInt(value);
                break;
            case TorbeLor.eEffectType.SkillDamage:
            case TorbeLor.eEffectType.SkillCool:
            case TorbeLor.eEffectType.HealPerSec:
            case TorbeLor.eEffectType.PetBuff:
            case TorbeLor.eEffectType.GearBuff:
            case TorbeLor.eEffectType.AtkAble:
            case TorbeLor.eEffectType.HpAble:
            case TorbeLor.eEffectType.AtkWill:
            case TorbeLor.eEffectType.HpWill:
            case TorbeLor.eEffectType.AtkBuff:
            case TorbeLor.eEffectType.HpBuff:
                strvalue = TextIntPer0Comma(value);
                break;
            case TorbeLor.eEffectType.PetBoxDropRate:
            case TorbeLor.eEffectType.GoldDropRate:
            case TorbeLor.eEffectType.ExpDropRate:
            case TorbeLor.eEffectType.ChestDropRate:
            case TorbeLor.eEffectType.AtkBase:
            case TorbeLor.eEffectType.HpBase:
            case TorbeLor.eEffectType.Mov:
            case TorbeLor.eEffectType.Spd:
                strvalue = TextIntPer1(value);
                break;
            case TorbeLor.eEffectType.CrtRate:
                strvalue = TextIntPer2(value);
                break;
        }

        sbformat.Length = 0;
        sbformat.Append(strtitle);
        sbformat.Append(' ');
        sbformat.Append(strvalue);

        return sbformat.ToString();
    }

    /// <summary>
    /// Two effects on separate lines. A None first effect gives the localized "own_effect_none"
    /// text, and a None second effect returns the first line alone.
    /// </summary>
    public static string TextEffectTitleValuesBreakline(TorbeLor.eEffectType efctype1, long value1, TorbeLor.eEffectType efctype2, long value2)
    {
        if (efctype1 == TorbeLor.eEffectType.None)
            return LocalizationText.GetText("own_effect_none");

        // Both parts are built as finished strings before sb is cleared, since
        // TextEffectTitleValue's helpers also write into sb.
        string str1 = TextEffectTitleValue(efctype1, value1);

        if (efctype2 == TorbeLor.eEffectType.None)
            return str1;

        string str2 = TextEffectTitleValue(efctype2, value2);

        sb.Length = 0;
        sb.Append(str1);
        sb.Append(S_BreakLine);
        sb.Append(str2);

        return sb.ToString();
    }

    /// <summary>
    /// Same rules as the line-break version, joined with ", ".
    /// </summary>
    public static string TextEffectTitleValuesComma(TorbeLor.eEffectType efctype1, long value1, TorbeLor.eEffectType efctype2, long value2)
    {
        if (efctype1 == TorbeLor.eEffectType.None)
            return LocalizationText.GetText("own_effect_none");

        string str1 = TextEffectTitleValue(efctype1, value1);

        if (efctype2 == TorbeLor.eEffectType.None)
            return str1;

        string str2 = TextEffectTitleValue(efctype2, value2);

        sb.Length = 0;
        sb.Append(str1);
        sb.Append(S_CommaSpace);
        sb.Append(str2);

        return sb.ToString();
    }

    /// <summary>
    /// Localized debuff name under "debuff" plus the enum's integer value.
    /// </summary>
    public static string TextDebuffTitle(TorbeLor.eSkillDebuff debufftype)
    {
        sbformat.Length = 0;
        sbformat.Append(DebuffTitle);
        sbformat.Append(((int)debufftype).ToString());
        return LocalizationText.GetText(sbformat.ToString());
    }

    /// <summary>
    /// Formats a debuff value by kind: DecMove and DamageSec as trimmed percents on the ×10000
    /// scale, and Push as value / 10000 truncated. Stun uses the separate time argument, e.g. 1.5
    /// gives "1.5s".
    /// </summary>
    public static string TextDebuffValue(TorbeLor.eSkillDebuff debufftype, int value, float time)
    {
        switch (debufftype)
        {
            default:
                return TextInt(value);
            case TorbeLor.eSkillDebuff.None:
                return ("");
            case TorbeLor.eSkillDebuff.DecMove:
            case TorbeLor.eSkillDebuff.DamageSec:
                return TextIntPer(value);
            case TorbeLor.eSkillDebuff.Push:
                return TextInt(value / 10000);
            case TorbeLor.eSkillDebuff.Stun:
                return TextTimeSec(time);
        }
    }

    /// <summary>
    /// Fills the localized "cond" + condition-number pattern with a value whose meaning depends on
    /// the condition. The pattern is fetched first, and the specific lookups below use sb, not
    /// sbformat.
    /// </summary>
    public static string TextCondition(TorbeLor.eCondition condition, int value)
    {
        if (condition == TorbeLor.eCondition.None) return "";
        sbformat.Length = 0;
        sbformat.Append(CondDesc);
        sbformat.Append(((int)condition).ToString());
        string stringformat = LocalizationText.GetText(sbformat.ToString());

        switch (condition)
        {
            case TorbeLor.eCondition.StageClear:
            case TorbeLor.eCondition.DgStagePet:
                // Stage codes split like TextOpenStageClear: 305 gives "3" and "5".
                return StringFormat(stringformat, (value / 100).ToString(), (value % 100).ToString());
            case TorbeLor.eCondition.CosHave:
                string costumename = LocalizationText.GetText(CombineAllString("coscloth", value.ToString()));
                return StringFormat(stringformat, costumename);
            case TorbeLor.eCondition.CosSetHave:
                string costumesetname = LocalizationText.GetText(CombineAllString("cosclothset", value.ToString()));
                return StringFormat(stringformat, costumesetname);
            case TorbeLor.eCondition.EquipIcon:
                string iconname = LocalizationText.GetText(CombineAllString("profile_icon_name", value.ToString()));
                return StringFormat(stringformat, iconname);
            case TorbeLor.eCondition.EquipTitle:
                string playertitlename = LocalizationText.GetText(CombineAllString("profile_title_name", value.ToString()));
                return StringFormat(stringformat, playertitlename);
            case TorbeLor.eCondition.Etc:
                // For Etc the key number is the enum's integer value plus value, so value selects
                // among consecutive keys and no pattern is filled.
                return LocalizationText.GetText(CombineAllString(CondDesc, ((int)condition + value).ToString()));
            default:
                return StringFormat(stringformat, TextInt(value));
        }
    }

    /// <summary>
    /// Short numeric form of a condition's target value.
    /// </summary>
    public static string TextConditionValue(TorbeLor.eCondition condition, int value)
    {
        if (condition == TorbeLor.eCondition.None) return "";
        switch (condition)
        {
            case TorbeLor.eCondition.StageClear:
                // Area-stage code printed as "area-stage": 305 gives "3-5".
                return StringFormat(AreaStageNoWave, (value / 100).ToString(), (value % 100).ToString());
            case TorbeLor.eCondition.DgStagePet:
                // Pet dungeon stages come in groups of ten, numbered from 1. For example, 23 gives
                // group ceil(2.3)=3 and stage 23-20=3, so "3-3", and 20 gives "2-10".
                float igroup = UnityEngine.Mathf.Ceil(value / 10.0f);
                return StringFormat(AreaStageNoWave, igroup.ToString(), (value - (igroup - 1) * 10).ToString());
            case TorbeLor.eCondition.Etc:
                return LocalizationText.GetText(CombineAllString(CondDesc, ((int)condition + value).ToString()));
            default:
                return TextInt(value);
        }
    }

    /// <summary>
    /// Progress text for an achievement as "done / needed".
    /// </summary>
    public static string TextConditionRate(TorbeLor.nAchivement achive)
    {
        if (achive.condition == TorbeLor.eCondition.None) return "";
        switch (achive.condition)
        {
            case TorbeLor.eCondition.StageClear:
            case TorbeLor.eCondition.SkillEquip:
            case TorbeLor.eCondition.CosHave:
            case TorbeLor.eCondition.CosSetHave:
            case TorbeLor.eCondition.EquipHaveAll:
            case TorbeLor.eCondition.EquipHaveWeaponAll:
            case TorbeLor.eCondition.EquipHaveWeaponD:
            case TorbeLor.eCondition.EquipHaveWeaponC:
            case TorbeLor.eCondition.EquipHaveWeaponB:
            case TorbeLor.eCondition.EquipHaveWeaponA:
            case TorbeLor.eCondition.EquipHaveWeaponS:
            case TorbeLor.eCondition.EquipHaveWeaponSS:
            case TorbeLor.eCondition.EquipHaveWeaponSR:
            case TorbeLor.eCondition.EquipHaveArmorAll:
            case TorbeLor.eCondition.EquipHaveArmorD:
            case TorbeLor.eCondition.EquipHaveArmorC:
            case TorbeLor.eCondition.EquipHaveArmorB:
            case TorbeLor.eCondition.EquipHaveArmorA:
            case TorbeLor.eCondition.EquipHaveArmorS:
            case TorbeLor.eCondition.EquipHaveArmorSS:
            case TorbeLor.eCondition.EquipHaveArmorSR:
            case TorbeLor.eCondition.EquipHaveAccAll:
            case TorbeLor.eCondition.EquipHaveAccD:
            case TorbeLor.eCondition.EquipHaveAccC:
            case TorbeLor.eCondition.EquipHaveAccB:
            case TorbeLor.eCondition.EquipHaveAccA:
            case TorbeLor.eCondition.EquipHaveAccS:
            case TorbeLor.eCondition.EquipHaveAccSS:
            case TorbeLor.eCondition.EquipHaveAccSR:
            case TorbeLor.eCondition.EquipHaveWeaponNOne:
            case TorbeLor.eCondition.EquipHaveWeaponROne:
            case TorbeLor.eCondition.EquipHaveWeaponEOne:
            case TorbeLor.eCondition.EquipHaveWeaponUOne:
            case TorbeLor.eCondition.EquipHaveWeaponHOne:
            case TorbeLor.eCondition.EquipHaveWeaponLOne:
            case TorbeLor.eCondition.EquipHaveWeaponMOne:
            case TorbeLor.eCondition.EquipHaveEarNOne:
            case TorbeLor.eCondition.EquipHaveEarROne:
            case TorbeLor.eCondition.EquipHaveEarEOne:
            case TorbeLor.eCondition.EquipHaveEarUOne:
            case TorbeLor.eCondition.EquipHaveEarHOne:
            case TorbeLor.eCondition.EquipHaveEarLOne:
            case TorbeLor.eCondition.EquipHaveEarMOne:
            case TorbeLor.eCondition.DgStageGold:
            case TorbeLor.eCondition.DgStageEnhance:
            case TorbeLor.eCondition.DgStageAwaken:
            case TorbeLor.eCondition.DgStagePet:
            case TorbeLor.eCondition.EquipWeapon:
            case TorbeLor.eCondition.EquipArmorCape:
            case TorbeLor.eCondition.EquipArmorHat:
            case TorbeLor.eCondition.EquipArmorShoes:
            case TorbeLor.eCondition.EquipAccEar:
            case TorbeLor.eCondition.EquipAccNeck:
            case TorbeLor.eCondition.EquipAccRing:
            case TorbeLor.eCondition.PetHave:
            case TorbeLor.eCondition.EquipIcon:
            case TorbeLor.eCondition.EquipTitle:
            case TorbeLor.eCondition.AutoBattle:
            case TorbeLor.eCondition.ActivateADbuff:
            case TorbeLor.eCondition.ActivateADbuffAtk:
            case TorbeLor.eCondition.ActivateADbuffExp:
            case TorbeLor.eCondition.ActivateADbuffGold:
                // The listed conditions count as a single yes-or-no goal: "1 / 1" once
                // isClearAchievements returns 1 or more, otherwise "0 / 1".
                return TextCntPerBlank((DataHandler.isClearAchievements(achive, 0) >= 1 ? 1 : 0).ToString(), 1.ToString());

            default:
                // Progress is capped at the target, so a current value of 7 against a target of 5
                // shows "5 / 5".
                return TextCntPerBlank((DataHandler.GetAchievementValue(achive) > achive.condValue ? achive.condValue : DataHandler.GetAchievementValue(achive)).ToString(), achive.condValue.ToString());
        }
    }
    /// <summary>
    /// Returns the same color for every title number.
    /// </summary>
    public static string GetChatColor(int iplayertitle)
    {
        return ChatPurple;
    }
    /// <summary>
    /// One-line chat preview: the user name passes through FilterSpChar, a title id of -1 uses the
    /// empty-title text, and the result is cut to 50 characters plus "...".
    /// </summary>
    public static string GetChatMessageSmall(int iplayertitle, string username, string strmsg)
    {
        username = ChatFilter.BanWordFilter.FilterSpChar(username);

        string strplayertitle;
        if (iplayertitle == -1)
            strplayertitle = LocalizationText.GetText("profile_empty_title");
        else
            strplayertitle = LocalizationText.GetText(StringFormat("profile_title_name{0}", iplayertitle.ToString()));

        // Arguments are passed to the localized "chat_msgmain" pattern in the order message, name,
        // title.
        return CutEllipsis(StringFormat(LocalizationText.GetText("chat_msgmain"), strmsg, username, strplayertitle), 50);
    }

    /// <summary>
    /// Fills the localized "chat_name" pattern with the filtered name, the title text and the chat
    /// color, in that order.
    /// </summary>
    public static string GetChatName(int irank, int iplayertitle, string username)
    {
        username = ChatFilter.BanWordFilter.FilterSpChar(username);

        string strplayertitle;
        if (iplayertitle == -1)
            strplayertitle = LocalizationText.GetText("profile_empty_title");
        else
            strplayertitle = LocalizationText.GetText(StringFormat("profile_title_name{0}", iplayertitle.ToString()));

        return StringFormat(LocalizationText.GetText("chat_name"), username, strplayertitle, GetChatColor(iplayertitle));
    }

    /// <summary>
    /// Whole units with integer division at each step of 1024. For example, 1536 bytes gives "1KB",
    /// under 1024 bytes gives "0KB", and 5,000,000 bytes gives "4MB". Anything of 1024 MB or more
    /// is given in GB.
    /// </summary>
    public static string FileSize(long size)
    {
        sb.Length = 0;

        // kb
        long ikb = size / 1024;
        if (ikb < 1024)
        {
            sb.Append(ikb);
            sb.Append("KB");
            return sb.ToString();
        }

        // mb
        long imb = ikb / 1024;
        if (imb < 1024)
        {
            sb.Append(imb);
            sb.Append("MB");
            return sb.ToString();
        }

        // gb
        long igb = imb / 1024;
        sb.Append(igb);
        sb.Append("GB");
        return sb.ToString();
    }

    /// <summary>
    /// One-decimal units through StringFormat: 500 gives "500bytes", 1536 gives "1.5KB", and 1024
    /// MB or more is given in GB.
    /// </summary>
    public static string FileSizeF1(long size)
    {
        if (size < 1024)
        {
            return StringFormat("{0:#,0}bytes", size);
        }

        // kb
        float fkb = size * 1.0f / 1024.0f;
        if (fkb < 1024)
        {
            return StringFormat("{0:#,0.0}KB", fkb);
        }

        // mb
        float fmb = fkb / 1024.0f;
        if (fmb < 1024)
        {
            return StringFormat("{0:#,0.0}MB", fmb);
        }

        // gb
        float fgb = fmb / 1024.0f;
        return StringFormat("{0:#,0.0}GB", fgb);
    }

    /// <summary>
    /// Localized goods name by type code, mostly "prefix + icode". Unlisted types return "".
    /// </summary>
    public static string GetGoodsName(int itype, int icode)
    {
        switch (itype)
        {
            // CombineAllString with one argument just returns it, so this looks up "adremove"
            // directly.
            case 3: return LocalizationText.GetText(CombineAllString("adremove"));
            case 100: return LocalizationText.GetText(CombineAllString("currency", icode.ToString()));
            case 201: return LocalizationText.GetText(CombineAllString("wp", icode.ToString()));
            case 211: return LocalizationText.GetText(CombineAllString("cape", icode.ToString()));
            case 212: return LocalizationText.GetText(CombineAllString("hat", icode.ToString()));
            case 213: return LocalizationText.GetText(CombineAllString("shoes", icode.ToString()));
            case 221: return LocalizationText.GetText(CombineAllString("ear", icode.ToString()));
            case 222: return LocalizationText.GetText(CombineAllString("neck", icode.ToString()));
            case 223: return LocalizationText.GetText(CombineAllString("ring", icode.ToString()));
            case 231: return LocalizationText.GetText(CombineAllString("treasure", icode.ToString()));
            case 241: return LocalizationText.GetText(CombineAllString("pet", icode.ToString()));
            case 242: return LocalizationText.GetText(CombineAllString("petspirit", icode.ToString()));
            case 251: return LocalizationText.GetText(CombineAllString("active", icode.ToString()));
            case 252: return LocalizationText.GetText(CombineAllString("passive", icode.ToString()));
            case 301:
            case 302:
            case 303:
            case 304:
            case 305:
            // Consumable types look up their name by the type code, not icode, so every code of
            // one type gets the same name.
            case 350: return LocalizationText.GetText(CombineAllString("item", itype.ToString()));
            case 421: return LocalizationText.GetText(CombineAllString("coscloth", icode.ToString()));
            case 422: return LocalizationText.GetText(CombineAllString("cosweapon", icode.ToString()));
            case 411:
            case 412:
            case 413:
                // These types are shown as a "#RRGGBB" color string for the color that
                // DataHandler.GetColor returns, not as a localized name.
                return TextColorCode(DataHandler.GetColor(icode));
            case 500: return LocalizationText.GetText(CombineAllString("pass", icode.ToString()));
            case 600: return LocalizationText.GetText(CombineAllString("box", icode.ToString()));
            case 800: return LocalizationText.GetText(CombineAllString("profile_icon_name", icode.ToString()));
            case 801: return LocalizationText.GetText(CombineAllString("profile_title_name", icode.ToString()));
        }
        return "";
    }

    /// <summary>
    /// Localized description for the few types that have one; type 600 first maps icode through
    /// GetBoxNum so several box codes share a text.
    /// </summary>
    public static string GetGoodsDesc(int itype, int icode)
    {
        switch (itype)
        {
            case 242: return LocalizationText.GetText(CombineAllString("petspiritdesc", icode.ToString()));
            case 500: return LocalizationText.GetText(CombineAllString("passdesc", icode.ToString()));
            case 600: return LocalizationText.GetText(CombineAllString("boxdesc", GetBoxNum(icode).ToString()));
        }
        return "";
    }

    /// <summary>
    /// Collapses box codes into description ids. Codes under 100 (negatives included) map to 1,
    /// 100..199 to 100, and 400..427 and 500..527 map in blocks of four to x00..x06, e.g. 409 gives
    /// 402. Any other code, e.g. 250, is returned unchanged.
    /// </summary>
    public static int GetBoxNum(int icode)
    {
        if (icode < 100)
            return 1;

        if (icode >= 100 && icode < 200)
            return 100;

        if (icode >= 400 && icode <= 403)
            return 400;

        if (icode >= 404 && icode <= 407)
            return 401;

        if (icode >= 408 && icode <= 411)
            return 402;

        if (icode >= 412 && icode <= 415)
            return 403;

        if (icode >= 416 && icode <= 419)
            return 404;

        if (icode >= 420 && icode <= 423)
            return 405;

        if (icode >= 424 && icode <= 427)
            return 406;

        if (icode >= 500 && icode <= 503)
            return 500;

        if (icode >= 504 && icode <= 507)
            return 501;

        if (icode >= 508 && icode <= 511)
            return 502;

        if (icode >= 512 && icode <= 515)
            return 503;

        if (icode >= 516 && icode <= 519)
            return 504;

        if (icode >= 520 && icode <= 523)
            return 505;

        if (icode >= 524 && icode <= 527)
            return 506;

        return icode;
    }

    /// <summary>
    /// Localized set name for costume types 421 and 422; other types return "".
    /// </summary>
    public static string GetSetName(int itype, int icode)
    {
        switch (itype)
        {
            case 421: return LocalizationText.GetText(CombineAllString("cosclothset", icode.ToString()));
            case 422: return LocalizationText.GetText(CombineAllString("cosweaponset", icode.ToString()));
        }
        return "";
    }

    /// <summary>
    /// Each channel is scaled to 0..255 and rounded up before two-digit hex, so 0.5 gives 127.5,
    /// then 128, then "80". Alpha is not included.
    /// </summary>
    public static string TextColorCode(UnityEngine.Color color)
    {
        return StringFormat("#{0}{1}{2}", TextHex2(UnityEngine.Mathf.CeilToInt(color.r * 255f)), TextHex2(UnityEngine.Mathf.CeilToInt(color.g * 255f)), TextHex2(UnityEngine.Mathf.CeilToInt(color.b * 255f)));
    }

    /// <summary>
    /// Adds the line break only when str1 is non-empty, so a null or empty first part gives str2
    /// alone.
    /// </summary>
    public static string CombineStringWithBreakLine(string str1, string str2)
    {
        sb.Length = 0;
        sb.Append(str1);
        if (sb.Length > 0) sb.Append(S_BreakLine);
        sb.Append(str2);
        return sb.ToString();
    }

    /// <summary>
    /// Appends iaddzero zeros: ("12", 3) gives "12000". A negative count throws from the string
    /// constructor.
    /// </summary>
    public static string CombineStringNumeric(string strnum, int iaddzero)
    {
        sb.Length = 0;
        sb.Append(strnum);
        sb.Append(new string('0', iaddzero));
        return sb.ToString();
    }

    /// <summary>
    /// Concatenates in order and skips null entries. It uses the shared sb, so its arguments must
    /// already be strings copied out of sb.
    /// </summary>
    public static string CombineAllString(params string[] strs)
    {
        sb.Length = 0;
        for (int i = 0; i < strs.Length; i++)
        {
            if (strs[i] != null)
            {
                sb.Append(strs[i]);
            }
        }
        return sb.ToString();
    }

    /// <summary>
    /// Like CombineAllString but for any objects, appended through StringBuilder.Append(object),
    /// which calls each one's ToString.
    /// </summary>
    public static string CombineAll(params object[] objs)
    {
        sb.Length = 0;
        for (int i = 0; i < objs.Length; i++)
        {
            if (objs[i] != null)
            {
                sb.Append(objs[i]);
            }
        }
        return sb.ToString();
    }

    public static string CombineAllWithSharp(params object[] objs)
    {
        sb.Length = 0;
        for (int i = 0; i < objs.Length; i++)
        {
            // The separator goes before every element after the first, even a null one, so ("a",
            // null, "b") gives "a##b".
            if (i > 0) sb.Append(C_Sharp);
            if (objs[i] != null)
            {
                sb.Append(objs[i]);
            }
        }
        return sb.ToString();
    }


    /// <summary>
    /// Keeps the first count characters and adds "..." when the text is longer: ("abcdef", 4) gives
    /// "abcd...". A string no longer than count is returned as is.
    /// </summary>
    public static string CutEllipsis(string str, int count)
    {
        if (str.Length <= count)
            return str;

        sb.Length = 0;
        sb.Append(str);
        sb.Remove(count, str.Length - count);
        sb.Append(S_Ellipsis);

        return sb.ToString();
    }
}
