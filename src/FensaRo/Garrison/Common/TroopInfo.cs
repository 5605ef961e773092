/*
 * Serializable troop record: the troops table element plus a float attack range and a troop type
 * reference.
 */
using UnityEngine;
using System;
using static FensaRo.Garrison.Utils.MySqlSerialization;

namespace FensaRo.Garrison.Common
{
        [Serializable]
        public class TroopInfo
        {
            public Info_TroopsElement element;
            public float attackRange;
            public ItemIDRef troopType;

        }
}
