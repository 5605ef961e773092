/*
 * Two in-game intensity levels: LOW at 0, HIGH at 1.
 */
namespace FensaRo.Garrison.Common
{
    public enum InGameIntensity
    {
        LOW,
        HIGH
    }
}
