namespace FensaRo.Garrison.Common
{
    /// <summary>
    /// The reward table's grouptype. Daily rewards use 0 to 6 for the day of the week, every
    /// grouptype from 9 up is a badge group.
    /// </summary>
    public enum RewardGroupType
    {
        NA = 0,
        LOCKBOX = 7,
        SAVELOAD = 8,
        BADGEGROUP = 9
    }
}
