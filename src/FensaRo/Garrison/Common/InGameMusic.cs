/*
 * In-match music chosen by mode: PvP, quick match or boss.
 */
namespace FensaRo.Garrison.Common
{
    public enum InGameMusic
    {
        PVP,
        QUICKMATCH,
        BOSS_MODE
    }
}
