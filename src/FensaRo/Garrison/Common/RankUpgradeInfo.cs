/*
 * Serializable wrapper holding a single rank upgrade table element and nothing else.
 */
using System;

using static FensaRo.Garrison.Utils.MySqlSerialization;

namespace FensaRo.Garrison.Common
{
        [Serializable]
        public class RankUpgradeInfo
        {
            public Info_Rankupgrade element;
        }
}
