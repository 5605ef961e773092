using System.Collections.Generic;

namespace FensaRo.Utils
{
    /// <summary>
    /// The player's saved settings and credentials: string values by key. A key never set reads
    /// as null.
    /// </summary>
    public class SaveData
    {
        public Dictionary<string, string> Values = new Dictionary<string, string>();

        public string GetValue(string key)
        {
            string value;
            return Values.TryGetValue(key, out value) ? value : null;
        }

        public void SetValue(string key, string value)
        {
            Values[key] = value;
        }
    }
}
