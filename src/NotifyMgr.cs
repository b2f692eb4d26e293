/*
 * Sets up Android notifications. On Start it requests the notification permission on API level 33
 * and above, registers a high-importance channel on 26 and above, and hooks Firebase Messaging
 * events once the dependency check passes. Each incoming Firebase message is reposted as a local
 * Android notification on that channel. The static members hold the on and night-time switches and
 * gate SSendEndNoti.
 */
using System;
using UnityEngine;
using ZenlaVia;
using TorbeLor;

using Unity.Notifications.Android;
using UnityEngine.Android;
using Firebase.Messaging;
using Firebase;

public class NotifyMgr : MonoBehaviour
{
    protected const string ChannelId = "jf_google";
    protected const string ChannelName = "Jelly";
    protected const string ChannelDesc = "Jelly News";

    /// <summary>
    /// Used both to register the channel and to send each notification, so the two must match.
    /// </summary>
    string CHANNEL_ID = "myChannel";
    /// <summary>
    /// Makes SSendEndNoti act once until SCancelAllNotification clears it.
    /// </summary>
    protected static bool bEndNoti = false;
    protected static bool bInitChannel = false;
    static bool notifiOn = true;
    static bool midNightNotifiOn = true;    
    /// <summary>
    /// These bounds are computed once, when the class is first used, from the local date at that
    /// moment. 15:00 plus 9 hours gives midnight after that date, and 18:00 plus 9 hours gives
    /// 03:00 the next morning. The night window is therefore midnight to 03:00 of that one day.
    /// </summary>
    private static DateTime nightStartTime = DateTime.Today.AddHours(15);
    private static DateTime korNightStartTime = nightStartTime.AddHours(9);
    private static DateTime morningEndTime = DateTime.Today.AddHours(18);
    private static DateTime korMorningEndTime = morningEndTime.AddHours(9);

    private int apiLevel;

    public static void SetNotifiON(bool bvalue) 
    {
        notifiOn = bvalue;

    }
    public static void SetnightNotifiON(bool bvalue) 
    {
        midNightNotifiOn = bvalue;
    }

    /// <summary>
    /// Later calls return at once until the flag is reset; the time checked is
    /// TimeUtils.NextDayUtc.
    /// </summary>
    public static void SSendEndNoti()
    {
        if (bEndNoti) return;
        bEndNoti = true;

        SSendLocalNotification(notifiOn, midNightNotifiOn, true, TimeUtils.NextDayUtc());
    }

    public static void SCancelAllNotification()
    {
        bEndNoti = false;
    }

    /// <summary>
    /// Returns early when notifications are off, or when the time falls in the night window and
    /// night notifications are off. Otherwise it clears bEndNoti if asked and fills a missing title
    /// or message from localized text.
    /// </summary>
    public static void SSendLocalNotification(bool isNotiflyOn, bool isNightNotiflyOn, bool bcancelall, DateTime datetimeutc, string strtitle = null, string strmsg = null)
    {
        if (!isNotiflyOn) return;

        // A time between both bounds counts as night, and then the send is skipped when night
        // notifications are off.
        if (datetimeutc >= korNightStartTime && datetimeutc <= korMorningEndTime)
        {
            if (!isNightNotiflyOn) { return; }
        }

        if (bcancelall) SCancelAllNotification();
        if (string.IsNullOrEmpty(strtitle)) strtitle = LocalizationText.GetText("msg_localpushtitle001");
        if (string.IsNullOrEmpty(strmsg)) strmsg = LocalizationText.GetText("msg_localpushbody001");
    }
    private void Start()
    {
        InitializeAndroidLocalPush();
        InitializeFCM();
    }

    public void InitializeAndroidLocalPush()
    {
        string androidInfo = SystemInfo.operatingSystem;
        Debug.Log("androidInfo: " + androidInfo);

        // Start() 함수에서 Android TIRAMISU의 버전을 확인하고 조건이 일치할 경우 권한요청 알림창을 그려줌.
        // ex) androidInfo: Android-14,MIUI-V14.0.1.0.UMGEUXM
        apiLevel = Int32.Parse(androidInfo.Substring(androidInfo.IndexOf("-") + 1, 2));
        Debug.Log("apiLevel: " + apiLevel.ToString());
        if (apiLevel >= 33 /*TIRAMISU*/ && !Permission.HasUserAuthorizedPermission("android.permission.POST_NOTIFICATIONS")) {
            Permission.RequestUserPermission("android.permission.POST_NOTIFICATIONS");
        }

        // Notification channels exist only from API level 26, so older devices stop before
        // registering one.
        if (apiLevel < 26)
        {
            return;
        }

        AndroidNotificationChannel channel = new AndroidNotificationChannel
        {
            Id = CHANNEL_ID,
            Name = "test",
            Importance = Importance.High,
            Description = "for test",
            
        };
        AndroidNotificationCenter.RegisterNotificationChannel(channel);
    }

    public void InitializeFCM()
    {
        // ContinueWith uses the default scheduler, so this callback may run off Unity's main
        // thread. Handlers are attached only when the status is Available; otherwise only the
        // error is logged.
        Firebase.FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task => {
            var dependencyStatus = task.Result;
            if (dependencyStatus == Firebase.DependencyStatus.Available)
            {
                Debug.Log("Google Play version OK");
                FirebaseMessaging.TokenReceived += OnTokenReceived;
                FirebaseMessaging.MessageReceived += OnMessageReceived;
            }
            else
            {
                UnityEngine.Debug.LogError(string.Format(
                    "Could not resolve all Firebase dependencies: {0}", dependencyStatus));
                //The app cannot use Firebase Cloud Message
            }    
        });

        //cf.https://firebase.google.com/docs/cloud-messaging/unity/client?hl=ko

        //파이어베이스에 접근이 가능해질 때 송부 수단의 토큰을 획득
        //OnTokenReceived는 토큰을 갱신할 때마다 호출됨
    }

    public void OnTokenReceived(object sender, TokenReceivedEventArgs token)
    {
        UnityEngine.Debug.Log("OnTokenReceived");
    }

    /// <summary>
    /// Uses the notification payload when present, otherwise the data payload, which must carry
    /// "title" and "body" keys. A message with neither leaves both empty.
    /// </summary>
    public void OnMessageReceived(object sender, MessageReceivedEventArgs e)
    {
        string notificationType = "";
        string notificationTitle = "";
        string notificationBody = "";

        if (e.Message.Notification != null)
        {
            notificationType = "notification";
            notificationTitle = e.Message.Notification.Title;
            notificationBody = e.Message.Notification.Body;
        }
        else if (e.Message.Data.Count > 0)
        {
            notificationType = "data";
            notificationTitle = e.Message.Data["title"];
            notificationBody = e.Message.Data["body"];
        }

        Debug.Log("message type: " + notificationType + ", title: " + notificationTitle + ", body: " + notificationBody);

        // 안드로이드 알림생성 (포그라운드, 백그라운드)
        var notification = new AndroidNotification();
        notification.SmallIcon = "icon_0";
        notification.Title = notificationTitle;
        notification.Text = notificationBody;
        // Fires immediately. The check below relies on Start having read apiLevel; below 26 it
        // logs an error and sends nothing.
        notification.FireTime = System.DateTime.Now;
        notification.SmallIcon = "icon_0";

        if (apiLevel < 26)
        {
            Debug.LogError("Android 8.0 이상의 디바이스에서만 푸시 알림이 정상적으로 표시됩니다.");
            return;
        }
        AndroidNotificationCenter.SendNotification(notification, CHANNEL_ID);
    }
}
