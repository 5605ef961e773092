using System.IO;
using UnityEngine;
using static FensaRo.Garrison.Utils.MySqlSerialization;
using FensaRo.Utils;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Login;

namespace FensaRo.Garrison.Manager
{
    /// <summary>
    /// Holds the single settings row and enforces lower limits on the connection timing values.
    /// </summary>
    public class GameSettingsManager : GarrisonSingleton<GameSettingsManager>
    {
        public Info_GameSettings Settings { get;  private set; }
        public GameSettingsManager()
        {
            
        }

        /// <summary>
        /// Factory method creates a new GameSettingManager and loads all necessary data
        /// </summary>
        /// <returns>Returns the new instance of GameSettingsManager or NULL if Initialization was not successful</returns>
        public static GameSettingsManager Create(string path)
        {
            _this = new GameSettingsManager();
            if (!_this.Load(path))
            {
                Debug.LogError("Failed to initialize GameSettingsManager");
                _this = null;
                return null;
            }
            return _this;
        }

        /// <summary>
        /// Load a Json Array in Squip format containing all the game settings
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
                
                var json = JsonHelper.FromJson<Info_GameSettings>(data);

                // Only the first row is used. An empty array throws here, and Load then returns
                // false.
                Settings = json[0];
                // Values below these floors are raised: LostConnection to at least 4 and
                // HeartBeatInterval to at least 3. So 2.5 becomes 4, while 6 stays 6.
                const float minimumLostConnecTime = 4f;
                if (Settings.LostConnection < minimumLostConnecTime)
                {
                    Settings.LostConnection = minimumLostConnecTime;
                }

                const float minimumHBInterval = 3f;
                if (Settings.HeartBeatInterval < minimumHBInterval)
                {
                    Settings.HeartBeatInterval = minimumHBInterval;
                }

            }
            catch (System.Exception e)
            {
                Debug.LogError("Failed to load info_gamesettings.json: " + e.Message);
                return false;
            }
            return true;
        }
    }
}
