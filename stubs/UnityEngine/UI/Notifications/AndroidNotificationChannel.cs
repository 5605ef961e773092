// Stand-in for Unity.Notifications.Android.AndroidNotificationChannel (mobile notifications package): a channel's id, name, importance and description.
namespace Unity.Notifications.Android
{
    public struct AndroidNotificationChannel
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public Importance Importance { get; set; }
        public string Description { get; set; }
    }
}
