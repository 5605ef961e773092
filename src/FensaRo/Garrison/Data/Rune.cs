/*
 * Declares two payload types. GameOverInfo keeps five arrays in the NMData store under keys 0 to
 * 4, named MasterIDs, GameOverStatusCode, Gather, Spent and Score, and nothing here ties their
 * lengths or order together. PlayerVariable is a plain object holding a key, a value and two
 * flags, read from and packaged into its own byte-keyed dictionary layout.
 */
using System.Collections.Generic;
using FensaRo.Utils;

namespace FensaRo.Garrison.Data
{
    public class GameOverInfo : NMData
    {
        /// <summary>
        /// The enum is not referenced in this class, and status codes are stored as raw shorts. 0,
        /// the default of a new short array element, matches no member.
        /// </summary>
        public enum GameOverStatus
        {
            NA = 1,
            Win = 2,
            Lose = 3,
            Surrender = 4,
            Cancel = 5
        }

        public static class IDs
        {
            public const byte MasterID = (byte)0;
            public const byte GameOverStatusCode = (byte)1;
            public const byte Gather = (byte)2;
            public const byte Spent = (byte)3;
            public const byte Score = (byte)4;
        }

        public GameOverInfo(Dictionary<byte, object> data)
            : base(data) { }

        public GameOverInfo()
            : base() { }

        public int[] MasterIDs
        {
            get
            {
                return GetValue<int[]>((byte)IDs.MasterID);
            }
            set
            {
                SetValue<int[]>((byte)IDs.MasterID, value);
            }
        }

        /// <summary>
        /// Because this is stored as short[], callers must cast enum members to short when filling
        /// it.
        /// </summary>
        public short[] GameOverStatusCode
        {
            get
            {
                return GetValue<short[]>((byte)IDs.GameOverStatusCode);
            }
            set
            {
                SetValue<short[]>((byte)IDs.GameOverStatusCode, value);
            }
        }

        public int[] Gather
        {
            get
            {
                return GetValue<int[]>((byte)IDs.Gather);
            }
            set
            {
                SetValue<int[]>((byte)IDs.Gather, value);
            }
        }

        public int[] Spent
        {
            get
            {
                return GetValue<int[]>((byte)IDs.Spent);
            }
            set
            {
                SetValue<int[]>((byte)IDs.Spent, value);
            }
        }

        public int[] Score
        {
            get
            {
                return GetValue<int[]>((byte)IDs.Score);
            }
            set
            {
                SetValue<int[]>((byte)IDs.Score, value);
            }
        }
    }

    public class PlayerVariable
    {
        public bool IsPrivate = false;
        public bool IsHidden = false;
        /// <summary>
        /// Owner is neither read from the source dictionary nor included in Package.
        /// </summary>
        public object Owner;

        public object Key { get; protected set; }
        public object Value { get; protected set; }

        /// <summary>
        /// Reads a layout where Private is key 0 and Key is key 2, unlike RPVariable's layout, so a
        /// dictionary of one type cannot be read as the other.
        /// </summary>
        public PlayerVariable(Dictionary<byte, object> src)
        {
            IsPrivate = src.GetValue<bool>((byte)IDs.Private);
            IsHidden = src.GetValue<bool>((byte)IDs.Hidden);
            Key = src.GetValue<object>((byte)IDs.KeyID);
            Value = src.GetValue<object>((byte)IDs.ValueID);
        }

        /// <summary>
        /// The flags keep their false defaults here.
        /// </summary>
        public PlayerVariable(object k, object v)
        {
            Key = k;
            Value = v;
        }

        /// <summary>
        /// Key and value checks compare exact runtime types, so a short key, for example, is none
        /// of byte, int or string.
        /// </summary>
        public bool IsByteKey()
        {
            return (Key != null && Key.GetType() == typeof(byte));
        }

        public bool IsIntKey()
        {
            return (Key != null && Key.GetType() == typeof(int));
        }

        public bool IsStringKey()
        {
            return (Key != null && Key.GetType() == typeof(string));
        }

        public bool IsByteValue()
        {
            return (Value != null && Value.GetType() == typeof(byte));
        }

        public bool IsIntValue()
        {
            return (Value != null && Value.GetType() == typeof(int));
        }

        public bool IsStringValue()
        {
            return (Value != null && Value.GetType() == typeof(string));
        }

        private class IDs
        {
            public const byte Private = (byte)0;
            public const byte Hidden = (byte)1;
            public const byte KeyID = (byte)2;
            public const byte ValueID = (byte)3;
        }

        /// <summary>
        /// Each read builds a new dictionary, so editing the result does not change this object.
        /// </summary>
        public Dictionary<byte, object> Package
        {
            get
            {
                return new Dictionary<byte, object>()
            {
                {(byte)IDs.Private, IsPrivate},
                {(byte)IDs.Hidden, IsHidden},
                {(byte)IDs.KeyID, Key},
                {(byte)IDs.ValueID, Value}
            };
            }
        }
    }
}
