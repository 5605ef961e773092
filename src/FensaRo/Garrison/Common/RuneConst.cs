/*
 * Declares the byte-sized keys a rune reply uses to name its action; each key takes the value of
 * the matching RuneAction id, so those ids must be constants that fit in a byte.
 */
using FensaRo.Garrison.LanvoFen;

namespace FensaRo.Garrison.Common
{
    public static class RuneConst
    {
        /// <summary>
        /// RuneAction response keys that mark which action a reply carries.
        /// </summary>
        public enum ResponseKey : byte
        {
            idenitified_runes = NMOperation.RuneAction.IDs.Identify,
            combined_raw_run = NMOperation.RuneAction.IDs.Combine,
            sell_runeword = NMOperation.RuneAction.IDs.SellRune,
            sell_raw_runes = NMOperation.RuneAction.IDs.SellRawRune,
            equip_runeword = NMOperation.RuneAction.IDs.EquipSet,
            upgrade_runeword = NMOperation.RuneAction.IDs.UpgradeRuneword
        }
    }
}
