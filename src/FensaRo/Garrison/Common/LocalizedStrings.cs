using static FensaRo.Garrison.Utils.MySqlSerialization;

namespace FensaRo.Garrison.Common
{
    public static class LocalizedStrings
    {
        /// <summary>
        /// Localization key of a currency's name, e.g. "__GOLD".
        /// </summary>
        public static string GetCurrencyLOC(CurrencyType type)
        {
            return "__" + type.ToString().ToUpperInvariant();
        }
    }
}
