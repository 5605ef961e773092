namespace FensaRo.Garrison.World
{
    /// <summary>
    /// The friend view's panels; the value is the panel's and its tab's index.
    /// </summary>
    public enum FriendsPanels
    {
        LIST = 0,
        REQUEST = 1,
        SEARCH = 2,
        CHAT = 3
    }
}
