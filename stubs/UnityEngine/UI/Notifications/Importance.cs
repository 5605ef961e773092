// Stand-in for Unity.Notifications.Android.Importance (mobile notifications package): how prominently a channel's notifications show.
namespace Unity.Notifications.Android
{
    public enum Importance
    {
        None = 0,
        Low = 2,
        Default = 3,
        High = 4
    }
}
