// Stand-in for Unity's Android mobile notifications package (not available here): channels and notifications are recorded, none is shown.
using System;
using System.Collections.Generic;

namespace Unity.Notifications.Android
{
    public enum Importance
    {
        None = 0,
        Low = 2,
        Default = 3,
        High = 4
    }

    public struct AndroidNotificationChannel
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public Importance Importance { get; set; }
        public string Description { get; set; }
    }

    public struct AndroidNotification
    {
        public string Title { get; set; }
        public string Text { get; set; }
        public string SmallIcon { get; set; }
        public DateTime FireTime { get; set; }
    }

    public static class AndroidNotificationCenter
    {
        private static int s_NextId = 1;

        public static readonly Dictionary<string, AndroidNotificationChannel> Channels = new Dictionary<string, AndroidNotificationChannel>();
        public static readonly List<AndroidNotification> SentNotifications = new List<AndroidNotification>();

        public static void RegisterNotificationChannel(AndroidNotificationChannel channel)
        {
            Channels[channel.Id] = channel;
        }

        /// <summary>
        /// Only records the notification and counts ids up from 1; channelId is ignored and nothing
        /// is posted to Android.
        /// </summary>
        public static int SendNotification(AndroidNotification notification, string channelId)
        {
            SentNotifications.Add(notification);
            return s_NextId++;
        }
    }
}
