/*
 * Typed view over a byte-keyed dictionary for one hit or effect on a networked object: its network
 * ID, hit points, damage and whether it was critical. The dictionary constructor wraps received
 * data and the empty one starts fresh. Each property reads or writes its own entry through the
 * base GetValue and SetValue, with no logic between them.
 */
using FensaRo.Utils;
using System.Collections.Generic;

namespace FensaRo.Garrison.Data
{
    public class EffectInfo : NMData
    {
        public EffectInfo(Dictionary<byte, object> data) : base(data)
        {
        }

        public EffectInfo() : base()
        {
        }

        public int NetworkID
        {
            get
            {
                return GetValue<int>(IDs.NetworkID);
            }
            set
            {
                SetValue(IDs.NetworkID, value);
            }
        }

        public float HP
        {
            get
            {
                return GetValue<float>(IDs.HP);
            }
            set
            {
                SetValue(IDs.HP, value);
            }
        }

        public float Damage
        {
            get
            {
                return GetValue<float>(IDs.Damage);
            }
            set
            {
                SetValue(IDs.Damage, value);
            }
        }

        public bool IsCritical
        {
            get
            {
                return GetValue<bool>(IDs.IsCritical);
            }
            set
            {
                SetValue(IDs.IsCritical, value);
            }
        }

        /// <summary>
        /// Each constant picks the dictionary entry that its property uses. Renumbering one would
        /// make existing dictionaries read into the wrong property.
        /// </summary>
        private static class IDs
        {
            public const byte NetworkID = 0;
            public const byte HP = 1;
            public const byte Damage = 2;
            public const byte IsCritical = 3;
        }
    }
}
