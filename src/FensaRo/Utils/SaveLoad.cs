using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using FensaRo.Garrison.Common;
using UnityEngine;

namespace FensaRo.Utils
{
    /// <summary>
    /// Reads and writes the save file (CONST.SaveDataFilename under persistentDataPath), a JSON
    /// object of string values by key.
    /// </summary>
    public static class SaveLoad
    {
        public static string GetSavePath()
        {
            return Path.Combine(Application.persistentDataPath, CONST.SaveDataFilename);
        }

        /// <summary>
        /// Null when there is no save file or it cannot be read.
        /// </summary>
        public static SaveData Load()
        {
            string path = GetSavePath();
            if (!File.Exists(path))
            {
                return null;
            }
            try
            {
                Dictionary<string, string> values = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path));
                if (values == null)
                {
                    return null;
                }
                SaveData data = new SaveData();
                data.Values = values;
                return data;
            }
            catch (Exception e)
            {
                Debug.LogErrorFormat("corrupted save file {0}: {1}", path, e.Message);
                return null;
            }
        }

        public static void Save(SaveData data)
        {
            string path = GetSavePath();
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonSerializer.Serialize(data.Values));
        }
    }
}
