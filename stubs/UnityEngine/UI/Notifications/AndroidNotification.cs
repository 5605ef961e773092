// Stand-in for Unity.Notifications.Android.AndroidNotification (mobile notifications package): a notification's title, text, fire time and icon.
using System;

namespace Unity.Notifications.Android
{
    public struct AndroidNotification
    {
        public string Title { get; set; }
        public string Text { get; set; }
        public DateTime FireTime { get; set; }
        public string SmallIcon { get; set; }
    }
}
