// Stand-in for Unity.Notifications.Android.AndroidNotificationCenter (the device's notification service):
// keeps the registered channels and the scheduled notifications by id; nothing is shown.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Unity.Notifications.Android
{
    public static class AndroidNotificationCenter
    {
        private static readonly Dictionary<string, AndroidNotificationChannel> channels = new Dictionary<string, AndroidNotificationChannel>();
        /// <summary>
        /// Entries stay until CancelAllNotifications, even past FireTime; the real center delivers
        /// them on the device.
        /// </summary>
        private static readonly SortedDictionary<int, AndroidNotification> scheduled = new SortedDictionary<int, AndroidNotification>();
        private static int lastId;

        // What is scheduled now, by id.
        public static IReadOnlyDictionary<int, AndroidNotification> Scheduled
        {
            get { return scheduled; }
        }

        public static void RegisterNotificationChannel(AndroidNotificationChannel channel)
        {
            channels[channel.Id] = channel;
        }

        public static int SendNotification(AndroidNotification notification, string channelId)
        {
            if (!channels.ContainsKey(channelId))
            {
                throw new ArgumentException("No notification channel with id " + channelId);
            }
            int id = ++lastId;
            scheduled[id] = notification;
            Debug.Log("[Notification] #" + id + " at " + notification.FireTime.ToString("u") + ": " + notification.Title + " - " + notification.Text);
            return id;
        }

        public static void CancelAllNotifications()
        {
            scheduled.Clear();
        }
    }
}
