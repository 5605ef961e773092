using System;
using UnityEngine;

namespace FensaRo.Garrison.Common
{
    /// <summary>
    /// Reads a JSON array of rows (the data tables and the server's lists). The text is either a
    /// bare array or an object holding it as "Items".
    /// </summary>
    public static class JsonHelper
    {
        [Serializable]
        private class Wrapper<T>
        {
            public T[] Items;
        }

        public static T[] FromJson<T>(string json)
        {
            string text = json.Trim();
            if (text.StartsWith("["))
            {
                text = "{\"Items\":" + text + "}";
            }
            Wrapper<T> wrapper = JsonUtility.FromJson<Wrapper<T>>(text);
            return wrapper == null || wrapper.Items == null ? new T[0] : wrapper.Items;
        }
    }
}
