/*
 * Serializable player profile snapshot: the profile data element plus a gender and integer energy
 * and cash values.
 */
using UnityEngine;
using System;
using static FensaRo.Garrison.Utils.MySqlSerialization;

namespace FensaRo.Garrison.Common
{
        [Serializable]
        public class ProfileInfo
        {
            public ProfileData data;
            public Gender gender;
            public int energy;
            public int cash;
        }
}
