using System;
using UnityEngine;

// 시스템 시계에 의존하지 않고, 네트워크 시간을 기준으로 쓰기 위해 만든 클래스

// ※ 처음 로딩시 모든 시간을 Device의 시간으로 일치 시킨다.
// ※ Device시각의 DIFF를 계산해 실제 흐른 시간을 계산해 갱신한다.
// ※ 다음날이 되면 Calc를 시켜준다.

// 사용법
// - 현재 시간을 얻을때 TimeUtils.NowLocal() 사용하면 된다. GetLocale은 한국 9 시간 처리에 대한 코드이니 쓰지 않는다.
// - SaveDeviceTime()은 네트워크 타임이 도달했을때 만 불러준다.
// - ReCalcNow()는 앱이 Active 되서 돌아올때 계산을 위해 불러준다.
// - AddNowSec1()은 Update()에서 1초 마다 불러준다.
// - SetNetworkTime은 네트워크 타이 도달했을때 만 불러준다.

public class TimeUtils
{
    // 보관된 Device의 커런트 시각 ( static new DateTime(1, 1, 1, 00, 00, 00, DateTimeKind.Utc) )
    protected static DateTime DT_Device = DateTime.UtcNow;                        // 마지막 Device의 시각
    // 현재 시각
    protected static DateTime DT_Now = DateTime.UtcNow;                           // 현재 시간.

    // 1초마다 증가한 다음날 까지 시각
    // 앱이 Active상태가 될때 재계산 할 수 있다.
    public static int NextDaySec = 86400;

    // 날 바뀌는 시각 재조정 다음날
    protected static DateTime DT_NextDay = DT_Now;
    // 날 바뀌는 시각 재조정 다음주
    protected static DateTime DT_NextWeek = DT_Now;
    // 날 바뀌는 시각 재조정 다음달
    protected static DateTime DT_NextMonth = DT_Now;

    // 보관된 Device의 Local 시각 - 지역이 달라도 상관없다. 같은 문화권 댔을땐 같은 시각이 돼야한다.
    protected static int I_Locale = (int)(((DateTime.Now - DateTime.UtcNow).TotalHours) + 0.4); // 한국 9 - 일본 10 - 뉴질랜드 12

    // 다음날 짤짤이 시간
    protected static int NextDayRandDelay = 0;

    /// <summary>
    /// Maps the weekday of the fixed +9 hour clock to fDays. None comes back only for a value
    /// outside the seven named days.
    /// </summary>
    public static TorbeLor.fDays GetCurDays()
    {
        switch (NowLocal().DayOfWeek)
        {
            case DayOfWeek.Sunday:
                return TorbeLor.fDays.Sunday;

            case DayOfWeek.Monday:
                return TorbeLor.fDays.Monday;

            case DayOfWeek.Tuesday:
                return TorbeLor.fDays.Tuesday;

            case DayOfWeek.Wednesday:
                return TorbeLor.fDays.Wednesday;

            case DayOfWeek.Thursday:
                return TorbeLor.fDays.Thursday;

            case DayOfWeek.Friday:
                return TorbeLor.fDays.Friday;

            case DayOfWeek.Saturday:
                return TorbeLor.fDays.Saturday;
        }

        return TorbeLor.fDays.None;
    }

    // 현재 시각 UTC
    public static DateTime Now()
    {
        return DateTime.UtcNow;
    }
    // 현재 시간 LOCAL
    public static DateTime NowLocal()
    {
        // Always UTC plus 9 hours, whatever the device zone. For example, 15:00 UTC gives 00:00 of
        // the next day.
        return DateTime.UtcNow.AddHours(9); // 한국
    }

    /// <summary>
    /// Whole days in seconds, for example DAY3 = 259200.
    /// </summary>
    public const int DAY1 = 86400;
    public const int DAY2 = 86400 * 2;
    public const int DAY3 = 86400 * 3;
    public const int DAY4 = 86400 * 4;
    public const int DAY5 = 86400 * 5;
    public const int DAY6 = 86400 * 6;

    // 다음날
    public static DateTime NextDay()
    {
        return DT_NextDay;
    }

    // Local->UTC
    public static DateTime ToUTCTime(DateTime datetime)
    {
        return datetime.AddHours(-9);
    }
    // UTC->Local
    public static DateTime ToLocalTime(DateTime datetime)
    {
        return datetime.AddHours(9);
    }
    public static int GetLocale()
    {
        return I_Locale;
    }

    /// <summary>
    /// 네트워크 타임에 도달했을때 도달을 시킬때만 쓸 것
    /// </summary>
    public static void SaveDeviceTime()
    {
        DT_Device = DateTime.UtcNow;                // 마지막 Device의 날자
    }

    // 앱이 Active상태가 될때 앱이 꺼지면 보정 해준다.
    public static double ReCalcNow()
    {
        DateTime curtime = DateTime.UtcNow;
        // Time the device clock moved since the last saved device time.
        TimeSpan dt = curtime - DT_Device;          // 프로그램이 실행되고 지난 시간

        // ReCalc할 필요가 없으니 Return
        if (curtime <= DT_Device) return dt.TotalSeconds;

        // 현재 시간 - Device의 마지막 시각 = dt
        DT_Now = DT_Now.AddSeconds(dt.TotalSeconds);
        NextDaySec = (int)(DT_NextDay - DT_Now).TotalSeconds;
        // Store the device time now, so the next call measures only the new interval.
        DT_Device = curtime;                        //  now갱신

        // 다음날 되는거 시각을 지났을때
        if (DT_Now > DT_NextDay)
        {
            // Boundaries are rebuilt from the current time before NextDaySec is recomputed.
            // ProcessNewDay runs once per call, even if several days passed.
            CalcNextDay();
            CalcNextWeek();
            CalcNextMonth();
            // 지났을때 정상적 동작을 위해
            NextDaySec = (int)(DT_NextDay - DT_Now).TotalSeconds;
            SingleMgr.ProcessNewDay();
        }

        return dt.TotalSeconds;
    }

    /// <summary>
    /// 매 음 업데이트 마다 업데이트 해 줄 때 사용한다. Update () 사용
    /// </summary>
    public static void AddNowSec1()
    {
        DT_Now = DT_Now.AddSeconds(1);

        // Counts down one per call. The rollover fires when it reaches zero or below.
        NextDaySec--;
        if (NextDaySec > 0)
        {
            return;
        }

        CalcNextDay();
        CalcNextWeek();
        CalcNextMonth();
        NextDaySec = (int)(DT_NextDay - DT_Now).TotalSeconds;
        SingleMgr.ProcessNewDay();
    }
    public static void AddNowSec(double time)
    {
        DT_Now = DT_Now.AddSeconds(time);
        // A negative time moves the clock back without running a rollover.
        NextDaySec = (int)(DT_NextDay - DT_Now).TotalSeconds;

        if (DT_Now > DT_NextDay)
        {
            CalcNextDay();
            CalcNextWeek();
            CalcNextMonth();
            NextDaySec = (int)(DT_NextDay - DT_Now).TotalSeconds;
            SingleMgr.ProcessNewDay();
        }
    }

    public static TimeSpan ToNextDayRemain()
    {
        // TimeSpan(0, 0, s) accepts seconds above 59, so 3700 gives 1:01:40. A negative count
        // gives a negative span.
        return new TimeSpan(0, 0, NextDaySec);
    }

    // 다음날이 되는 시각을 갱신 해 준다.
    private static void CalcNextDay()
    {
        DateTime day = DateTime.UtcNow;
        // Shifting back one hour puts the day change at 01:00 on this clock. At 00:30 the next
        // boundary is 01:00 the same date.
        day = day.AddHours(-1);          // 오전 0~1시 구간은 전날로 취급.

        // 다음날 되는 날짜를 정하고
        day = day.AddDays(1);           // 1일 더한다.
        day = day.Date;                 // 그 날의 시작점 정각으로 포맷터
        day = day.AddHours(1);          // 1시를 더한다.
        // Adds the 0 to 9 second spread chosen in SetNetworkTime.
        day = day.AddSeconds(NextDayRandDelay); // 정각 이후 짤짤이 The Real 다음날 Local

        // 앞으로 날 바뀌는 거
        DT_NextDay = day;
    }

    public static DateTime NextDayUtc()
    {
        return DT_NextDay;
    }

    // 일요일 '0' 를 기준으로 월마화~금토일
    private static void CalcNextWeek()
    {
        DateTime day;
        int addWeek;

        day = Now();
        day = day.AddHours(-1);

        // 월요일 초기화 => 일요일부터 월요일까지 +1일
        addWeek = (1 - (int)day.DayOfWeek + 7) % 7;
        if (addWeek == 0)  /// 월요일 일때
            addWeek = 7;
        day = day.AddDays(addWeek);
        day = day.Date;                 // 그 날의 시작점 정각으로 포맷터
        day = day.AddHours(1);          // 1시를 더한다.
        day = day.AddSeconds(NextDayRandDelay); // 정각 이후 짤짤이 The Real 다음날 Local

        // 앞으로 주 바뀌는 거
        DT_NextWeek = day;
    }


    public static DateTime NextWeekUtc()
    {
        return DT_NextWeek;
    }

    private static void CalcNextMonth()
    {
        DateTime day;
        DateTime tt;

        day = Now();
        day = day.AddHours(-1);

        // First day of the next month. Jan 31 becomes Feb 28/29, then Feb 1. December rolls the
        // year through tt.Year.
        tt = day.AddMonths(1); // 한달 더한 후 1일
        tt = new DateTime(tt.Year, day.AddMonths(1).Month, 1);

        tt = tt.AddHours(1);          // 1시를 더한다.
        tt = tt.AddSeconds(NextDayRandDelay); // 정각 이후 짤짤이 The Real 다음날 Local

        // 앞으로 달 바뀌는 거
        DT_NextMonth = tt;
    }

    public static DateTime NextMonthUtc()
    {
        return DT_NextMonth;
    }

    /// <summary>
    /// brecalcnext가 true이면 DT_NextDay가 다음 날짜 또는 지나가버렸을때
    /// </summary>
    public static void SetNetworkTime(DateTime datetime, bool brecalcnext)
    {
        datetime = DateTime.UtcNow;
        if (datetime.Equals(DateTime.MinValue))
        {
            return;
        }

        if (brecalcnext)
        {
            // Range(int, int) excludes the max, so the delay is 0 to 9 seconds.
            NextDayRandDelay = UnityEngine.Random.Range(0, 10);
        }

        DT_Now = datetime;

        // 두번 연속 불려져도 중복 체크 되게
        CalcNextDay();
        CalcNextWeek();
        CalcNextMonth();
        NextDaySec = (int)(DT_NextDay - DT_Now).TotalSeconds;
    }
}
