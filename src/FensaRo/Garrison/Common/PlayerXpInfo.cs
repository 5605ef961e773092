/*
 * Serializable wrapper holding a single player XP table element, with no other fields.
 */
using UnityEngine;
using System;
using static FensaRo.Garrison.Utils.MySqlSerialization;

namespace FensaRo.Garrison.Common
{
        [Serializable]
        public class PlayerXpInfo
        {
            public Info_PlayerXP element;
        }
}
