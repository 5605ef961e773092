namespace FensaRo.Garrison.World
{
    /// <summary>
    /// The quest view's tabs; the value is the tab's index.
    /// </summary>
    public enum QuestViewTab
    {
        DAILY,
        WEEKLY,
        ACHIEVEMENT,
        PROGRESSION
    }
}
