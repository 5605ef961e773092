/*
 * Exposes one combat unit's fields as typed properties over the NMData byte-keyed store. Each
 * property reads and writes the entry whose key is given in IDs, and the class holds no state
 * beyond what NMData keeps.
 */
using System.Collections.Generic;
using FensaRo.Utils;

namespace FensaRo.Garrison.Data
{
    public class CombatUnitData : NMData
    {
        public CombatUnitData(Dictionary<byte, object> data)
            : base(data)
        {
        }

        public CombatUnitData()
            : base()
        {
        }

        public int ItemID
        {
            get { return GetValue<int>((byte) IDs.ItemID); }
            set { SetValue<int>((byte) IDs.ItemID, value); }
        }

        public int TeamID
        {
            get { return GetValue<int>((byte)IDs.TeamID); }
            set { SetValue<int>((byte)IDs.TeamID, value); }
        }

        public int Target
        {
            get { return GetValue<int>((byte)IDs.Target); }
            set { SetValue<int>((byte)IDs.Target, value); }
        }

        public int NetworkID
        {
            get { return GetValue<int>((byte)IDs.NetworkID); }
            set { SetValue<int>((byte)IDs.NetworkID, value); }
        }

        /// <summary>
        /// Position and Destination are kept as float arrays, and nothing here fixes their length.
        /// </summary>
        public float[] Position
        {
            get { return GetValue<float[]>((byte) IDs.Position); }
            set { SetValue<float>((byte) IDs.Position, value); }
        }

        public float[] Destination
        {
            get { return GetValue<float[]>((byte) IDs.Destination); }
            set { SetValue<float>((byte) IDs.Destination, value); }
        }

        public float HP
        {
            get { return GetValue<float>((byte)IDs.HP); }
            set { SetValue<float>((byte)IDs.HP, value); }
        }
        

        /// <summary>
        /// These byte codes are the dictionary keys, so each must stay unique. Renumbering one
        /// makes data stored under the old code appear on a different property.
        /// </summary>
        private static class IDs
        {
            public const byte ItemID = (byte) 0;
            public const byte Position = (byte) 1;
            public const byte Destination = (byte) 2;
            public const byte TeamID = (byte)3;
            public const byte Target = (byte)4;
            public const byte NetworkID = (byte)5;
            public const byte HP = (byte)6; // The total HP
        }
    }
}
