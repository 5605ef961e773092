/*
 * Stores one keyed variable in a private byte-keyed dictionary. The key is limited to byte, int,
 * string or short, and the value to a small set of types or a packaged NMData. SetVariable
 * enforces those types, while the dictionary constructor copies entries from a received dictionary
 * without checking them. Package hands back the internal dictionary itself.
 */
using System.Collections.Generic;
using FensaRo.Utils;

namespace FensaRo.Garrison.Data
{
    public class RPVariable
    {
        private class IDs
        {
            public const byte Key = (byte)0;
            public const byte Value = (byte)1;
            public const byte Private = (byte)2;
            public const byte Hidden = (byte)3;
            public const byte MasterID = (byte)4;
        }
        private Dictionary<byte, object> Data;

        public RPVariable(Dictionary<byte, object> src)
        {
            Data = new Dictionary<byte, object>();

            // Key and Value are always copied, and MasterID and Hidden only when present. Private
            // is always written, as false when absent.
            Key = src.GetValue<object>((byte)IDs.Key);
            Value = src.GetValue<object>((byte)IDs.Value);
            if (src.ContainsKey((byte)IDs.MasterID))
                MasterID = src.GetValue<int>((byte)IDs.MasterID);
            if (src.ContainsKey((byte)IDs.Hidden))
                IsHidden = src.GetValue<bool>((byte)IDs.Hidden);
            IsPrivate = src.ContainsKey((byte)IDs.Private) ? src.GetValue<bool>((byte)IDs.Private) : false;
        }

        public RPVariable(object k, object v)
        {
            Data = new Dictionary<byte, object>();
            // The result of SetVariable is ignored, so unsupported arguments leave the variable
            // without the rejected key or value.
            SetVariable(k, v);
        }

        public RPVariable()
        {
            Data = new Dictionary<byte, object>();
        }

        /// <summary>
        /// Both helpers go through the dictionary extension methods GetValue and SetKey. The type
        /// argument of SetValue is not used.
        /// </summary>
        T GetValue<T>(byte key)
        {
            return Data.GetValue<T>(key);
        }

        void SetValue<T>(byte key, object val)
        {
            Data.SetKey(key, val);
        }

        /// <summary>
        /// [Optional] Storing ID of sender
        /// </summary>
        public int MasterID
        {
            get { return GetValue<int>((byte)IDs.MasterID); }
            set { SetValue<int>((byte)IDs.MasterID, value); }
        }

        public bool IsPrivate
        {
            get { return GetValue<bool>((byte)IDs.Private); }
            set { SetValue<bool>((byte)IDs.Private, value); }
        }

        public bool IsHidden
        {
            get { return GetValue<bool>( (byte)IDs.Hidden ); }
            set { SetValue<bool>( (byte)IDs.Hidden, value ); }
        }

        public object Key
        {
            get { return GetValue<object>((byte)IDs.Key); }
            set { SetValue<object>((byte)IDs.Key, value); }
        }

        public object Value
        {
            get { return GetValue<object>((byte)IDs.Value); }
            set { SetValue<object>((byte)IDs.Value, value); }
        }

        public bool IsByteKey()
        {
            // These checks compare exact runtime types, so a long key answers false to all four.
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

        public bool IsShortKey()
        {
            return (Key != null && Key.GetType() == typeof(short));
        }

        /// <summary>
        /// For a null key, or a key that is not byte, int, string or short, this returns false and
        /// stores nothing.
        /// </summary>
        public bool SetVariable(object key, object val)
        {
            if (key == null)
                return false;

            // The key is stored before the value is checked, so SetVariable(5, 2.5f) keeps Key 5,
            // leaves Value as it was and returns false.
            if (key.GetType() == typeof(byte) || key.GetType() == typeof(int) || key.GetType() == typeof(string) || key.GetType() == typeof(short))
                Key = key;
            else
                return false;

            // An NMData value is replaced by its Package dictionary, which then passes the
            // Dictionary<byte, object> check.
            if (val != null && typeof(NMData).IsAssignableFrom(val.GetType()))
            {
                val = (val as NMData).Package();
            }

            // null is an accepted value and is stored as such.
            if (val == null ||
                val.GetType() == typeof(Dictionary<byte, object>) || val.GetType() == typeof(byte) || val.GetType() == typeof(bool) || val.GetType() == typeof(int) || val.GetType() == typeof(string) || val.GetType() == typeof(short))
            {
                Value = val;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the live dictionary, so changes the caller makes to it change this variable.
        /// </summary>
        public Dictionary<byte, object> Package() { return Data; }
    }
}
