/*
 * Three reward chest sizes, SMALL to LARGE, with values 0 to 2.
 */
namespace FensaRo.Garrison.Common
{
    public enum RewardChestSize
    {
        SMALL,
        MEDIUM,
        LARGE
    }
}
