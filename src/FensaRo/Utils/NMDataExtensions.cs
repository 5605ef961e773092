using System;
using System.Collections;
using System.Collections.Generic;

namespace FensaRo.Utils
{
    /// <summary>
    /// Typed reads and writes on the byte-keyed maps that payloads travel in.
    /// </summary>
    public static class NMDataExtensions
    {
        /// <summary>
        /// The value under key as T, or T's default when the key is absent or null. Numbers are
        /// converted between widths, enums from their number, and arrays element by element, since
        /// a received map may carry a field in another type than the one it was set with.
        /// </summary>
        public static T GetValue<T>(this Dictionary<byte, object> data, byte key)
        {
            object value;
            if (data == null || !data.TryGetValue(key, out value) || value == null)
                return default(T);
            return (T)Convert(value, typeof(T));
        }

        public static void SetKey(this Dictionary<byte, object> data, byte key, object value)
        {
            data[key] = value;
        }

        static object Convert(object value, Type type)
        {
            if (type.IsInstanceOfType(value))
                return value;
            Type target = Nullable.GetUnderlyingType(type) ?? type;
            if (target.IsEnum)
                return Enum.ToObject(target, System.Convert.ChangeType(value, Enum.GetUnderlyingType(target)));
            if (target.IsArray && value is IList list)
            {
                Type element = target.GetElementType();
                Array array = Array.CreateInstance(element, list.Count);
                for (int i = 0; i < list.Count; i++)
                    array.SetValue(list[i] == null ? null : Convert(list[i], element), i);
                return array;
            }
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(target))
                return System.Convert.ChangeType(value, target, System.Globalization.CultureInfo.InvariantCulture);
            return value;
        }
    }
}
