/*
 * A key and value pair with four flags that converts to and from a byte-keyed dictionary. Package
 * builds that dictionary, and the dictionary constructor reads one back through InitVars. The copy
 * constructor also goes through Package. Owner is never part of the dictionary.
 */
using FensaRo.Utils;
using System.Collections.Generic;

namespace FensaRo.Garrison.Data
{
    public class RoomVariable
    {
        private class IDs
        {
            public const byte Private = 0;
            public const byte Persistent = 1;
            public const byte Global = 2;
            public const byte Hidden = 3;

            public const byte KeyID = 4;
            public const byte ValueID = 5;
        }

        public bool IsPrivate;
        public bool IsPersistent;
        public bool IsGlobal;
        public bool IsHidden;
        public object Key { get; protected set; }
        public object Value { get; protected set; }
        public object Owner;

        /// <summary>
        /// Copies through Package: the flags, Key and Value carry over, and Owner stays null. Key
        /// and Value refer to the same objects as in the source.
        /// </summary>
        public RoomVariable(RoomVariable v)
        {
            InitVars(v.Package);
        }

        public RoomVariable(Dictionary<byte, object> src)
        {
            InitVars(src);
        }

        /// <summary>
        /// Flags stay false and Owner stays null.
        /// </summary>
        public RoomVariable(object k, object v)
        {
            this.Key = k;
            this.Value = v;
        }

        private void InitVars(Dictionary<byte, object> src)
        {
            IsPrivate = src.GetValue<bool>(IDs.Private);
            IsPersistent = src.GetValue<bool>(IDs.Persistent);
            IsGlobal = src.GetValue<bool>(IDs.Global);
            IsHidden = src.GetValue<bool>(IDs.Hidden);
            Key = src.GetValue<object>(IDs.KeyID);
            Value = src.GetValue<object>(IDs.ValueID);
        }

        public void UpdateValue(object val)
        {
            this.Value = val;
        }

        /// <summary>
        /// Checks the exact runtime type. A key boxed as short gives false from IsIntKey and true
        /// only from IsShortKey.
        /// </summary>
        public bool IsByteKey()
        {
            return Key != null && Key.GetType() == typeof(byte);
        }

        public bool IsIntKey()
        {
            return Key != null && Key.GetType() == typeof(int);
        }

        public bool IsStringKey()
        {
            return Key != null && Key.GetType() == typeof(string);
        }

        public bool IsShortKey()
        {
            return Key != null && Key.GetType() == typeof(short);
        }

        public bool IsByteValue()
        {
            return Value != null && Value.GetType() == typeof(byte);
        }

        public bool IsIntValue()
        {
            return Value != null && Value.GetType() == typeof(int);
        }

        public bool IsStringValue()
        {
            return Value != null && Value.GetType() == typeof(string);
        }

        /// <summary>
        /// This is an unboxing cast. For value types, T must be the stored type, so a byte value
        /// read with GetValue&lt;int&gt;() throws InvalidCastException.
        /// </summary>
        public T GetValue<T>()
        {
            return (T)Value;
        }

        public Dictionary<byte, object> Package
        {
            // Returns a new dictionary each time, so editing it leaves this object unchanged.
            get
            {
                return new Dictionary<byte, object>()
                {
                    {IDs.Private, IsPrivate},
                    {IDs.Persistent, IsPersistent},
                    {IDs.Global, IsGlobal},
                    {IDs.Hidden, IsHidden},
                    {IDs.KeyID, Key},
                    {IDs.ValueID, Value}
                };
            }
        }
    }
}
