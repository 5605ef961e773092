namespace FensaRo.Garrison.Common
{
    /// <summary>
    /// A reward's progress: LOCKED until its goal is reached, PENDING while it can be claimed,
    /// FINISHED once claimed. INITIAL marks a quest not started yet.
    /// </summary>
    public enum RewardStatus
    {
        INITIAL,
        LOCKED,
        PENDING,
        FINISHED
    }
}
