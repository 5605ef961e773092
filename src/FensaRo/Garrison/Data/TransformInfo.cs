/*
 * Typed view over a byte-keyed dictionary for a networked object's transform: item, position, Y
 * rotation, scale, network ID, ownership flag, team and target. The dictionary constructor assigns
 * the received dictionary to _data and passes the known entries back through the setters, adding a
 * default scale. IsCreateNew reports whether an ItemID entry came along.
 */
using FensaRo.Utils;
using System.Collections.Generic;

namespace FensaRo.Garrison.Data
{
    public class TransformInfo : NMData
    {

        /// <summary>
        /// Target (7) is not read by the dictionary constructor; it is reached only through its
        /// property.
        /// </summary>
        private class IDs
        {
            public const byte ItemID = 0;
            public const byte Position = 1;
            public const byte YRotation = 2;
            public const byte NetworkID = 3;
            public const byte IsMine = 4;
            public const byte TeamID = 5;
            public const byte Scale = 6;
            public const byte Target = 7;
        }

        public TransformInfo() : base()
        {
        }

        public TransformInfo(Dictionary<byte, object> src)
        {
            _data = src;

            // ItemID is copied only when present, because its presence is what IsCreateNew checks.
            // Writing it unconditionally would make every transform built from a dictionary report
            // true there.
            if (_data.ContainsKey(IDs.ItemID))
            {
                ItemID = GetValue<int>(IDs.ItemID);
            }
            // Position, NetworkID, IsMine and TeamID are read and written back unconditionally,
            // unlike ItemID, YRotation and Scale.
            Position = GetValue<float[]>(IDs.Position);
            NetworkID = GetValue<int>(IDs.NetworkID);
            IsMine = GetValue<bool>(IDs.IsMine);
            TeamID = GetValue<int>(IDs.TeamID);

            if (_data.ContainsKey(IDs.YRotation))
            {
                YRotation = GetValue<float>(IDs.YRotation);
            }

            // After this constructor Scale is always set, either to the sent value or to {1, 1, 1}
            // when key 6 is absent.
            if (_data.ContainsKey(IDs.Scale))
            {
                Scale = GetValue<float[]>(IDs.Scale);
            }
            else
            {
                Scale = new float[3] { 1, 1, 1};
            }
        }

        public float[] Position
        {
            get
            {
                return GetValue<float[]>(IDs.Position);
            }
            set
            {
                SetValue(IDs.Position, value);
            }
        }

        public float[] Scale
        {
            get
            {
                return GetValue<float[]>(IDs.Scale);
            }
            set
            {
                SetValue(IDs.Scale, value);
            }
        }

        public float YRotation
        {
            get
            {
                return GetValue<float>(IDs.YRotation);
            }
            set
            {
                SetValue(IDs.YRotation, value);
            }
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

        public int TeamID
        {
            get
            {
                return GetValue<int>(IDs.TeamID);
            }
            set
            {
                SetValue(IDs.TeamID, value);
            }
        }

        public int Target
        {
            get
            {
                return GetValue<int>(IDs.Target);
            }
            set
            {
                SetValue(IDs.Target, value);
            }
        }

        public int ItemID
        {
            get
            {
                return GetValue<int>(IDs.ItemID);
            }
            set
            {
                SetValue(IDs.ItemID, value);
            }
        }

        public bool IsMine
        {
            get
            {
                return GetValue<bool>(IDs.IsMine);
            }

            set
            {
                SetValue(IDs.IsMine, value);
            }
        }

        /// <summary>
        /// True only when an ItemID entry exists. An object built with the empty constructor
        /// becomes true once ItemID is assigned.
        /// </summary>
        public bool IsCreateNew()
        {
            return Exist(IDs.ItemID);
        }
    }
}
