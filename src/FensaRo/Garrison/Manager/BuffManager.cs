using System.IO;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using FensaRo.Garrison.Common;
using static FensaRo.Garrison.Utils.MySqlSerialization;
using FensaRo.Utils;

namespace FensaRo.Garrison.Manager
{
    /// <summary>
    /// Holds every buff row as BuffInfo in file order. Each lookup returns the first match, or null
    /// when nothing matches.
    /// </summary>
    public class BuffManager : GarrisonSingleton<BuffManager>
    {
        private List<BuffInfo> m_buffList;

        public BuffManager()
        {
            m_buffList = new List<BuffInfo>();
        }

        /// <summary>
        /// Factory method creates a new BuffManager and loads all necessary data
        /// </summary>
        /// <returns>Returns the new instance of BuffManager or NULL if Initialization was not successful</returns>
        public static BuffManager Create(string path)
        {
            _this = new BuffManager();
            if (!_this.Load(path))
            {
                Debug.LogError("Failed to initialize BuffManager");
                _this = null;
                return null;
            }
            return _this;
        }

        /// <summary>
        /// Loads a Json Array in Squip format containing all the BuffInfo elements
        /// </summary>
        /// <param name="path">Path to file</param>
        /// <returns>true if json file was loaded successfully, false otherwise</returns>
        private bool Load(string path)
        {
            if (!File.Exists(path))
            {
                Debug.LogErrorFormat("Can't find data. Path '{0}'", path);
                return false;
            }
            try
            {
                var data = GameSettings.Instance.UseEncryption ? 
                    NMCompress.Decompress(File.ReadAllBytes(path)) : File.ReadAllText(path);
                
                var json = JsonHelper.FromJson<Info_BuffElement>(data);

                // Rows added before an exception stay in m_buffList, but Create then discards this
                // manager.
                foreach (Info_BuffElement element in json)
                {
                    BuffInfo buff = new BuffInfo { element = element };
                    m_buffList.Add(buff);
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError("Failed to load info_bufflist.json: " + e.Message);
                return false;
            }
            return true;
        }

        public List<BuffInfo> GetBuffList()
        {
            // Returns the live list, so changes by callers affect every later lookup.
            return m_buffList;
        }

        public BuffInfo GetBuffByIdKey(int idKey)
        {
            return m_buffList.Find(o => o.element.id_key_buff == idKey);
        }

        public BuffInfo GetBuffById(int id)
        {
            // buff_id can repeat across levels. This returns whichever level is listed first, and
            // GetBuffByIdAndLevel picks an exact level.
            return m_buffList.Find(o => o.element.buff_id == id);
        }

        public BuffInfo GetBuffByIdAndLevel(int id, int level)
        {
            return m_buffList.Find(o => (o.element.buff_id == id && o.element.buff_lvl == level));
        }

        public BuffInfo GetBuffByName(string name)
        {
            return m_buffList.Find(o => o.element.buff_name == name);
        }
    }
}
