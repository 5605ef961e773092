using System.Collections.Generic;

namespace FensaRo.Utils
{
    /// <summary>
    /// A message payload: fields kept in a byte-keyed map, which Package hands over as it is.
    /// </summary>
    public class NMData
    {
        protected Dictionary<byte, object> _data;

        /// <summary>
        /// The same storage as _data, under the name most payloads use.
        /// </summary>
        protected Dictionary<byte, object> _Data { get { return _data; } set { _data = value; } }

        public NMData()
        {
            _data = new Dictionary<byte, object>();
        }

        public NMData(Dictionary<byte, object> data)
        {
            _data = data ?? new Dictionary<byte, object>();
        }

        public virtual Dictionary<byte, object> Package()
        {
            return _data;
        }

        public bool Exist(byte key)
        {
            return _data.ContainsKey(key);
        }

        protected T GetValue<T>(byte key)
        {
            return _data.GetValue<T>(key);
        }

        protected void SetValue(byte key, object value)
        {
            _data.SetKey(key, value);
        }

        /// <summary>
        /// The type argument only names what the caller means; the value is stored as given.
        /// </summary>
        protected void SetValue<T>(byte key, object value)
        {
            _data.SetKey(key, value);
        }

        /// <summary>
        /// Builds one T over each packaged map of the array under key; null when the key is absent.
        /// </summary>
        protected List<T> GetValueArray<T>(byte key) where T : NMData, new()
        {
            object[] list = GetValue<object[]>(key);
            if (list == null)
                return null;
            List<T> result = new List<T>(list.Length);
            foreach (object one in list)
            {
                T item = new T();
                item._data = one as Dictionary<byte, object> ?? new Dictionary<byte, object>();
                result.Add(item);
            }
            return result;
        }

        internal void Load(Dictionary<byte, object> data)
        {
            _data = data ?? new Dictionary<byte, object>();
        }
    }
}
