/*
 * The two end-of-match music choices: VICTORY at 0, DEFEAT at 1.
 */
namespace FensaRo.Garrison.Common
{
    public enum EndGameMusic
    {
        VICTORY,
        DEFEAT
    }
}
