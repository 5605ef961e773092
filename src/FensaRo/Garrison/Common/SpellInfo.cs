/*
 * Serializable type with no fields, held by SpellItem as its spell data.
 */
using UnityEngine;
using System;
using static FensaRo.Garrison.Utils.MySqlSerialization;

namespace FensaRo.Garrison.Common
{
        [Serializable]
        public class SpellInfo
        {

        }
}
