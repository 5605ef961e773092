using System;
using FensaRo.Utils;
using static FensaRo.Garrison.Utils.MySqlSerialization;

namespace FensaRo.Garrison.Common
{
    /// <summary>
    /// Client settings: the server addresses and the player's saved preferences. Every HTTP
    /// address is built from one base URL (GARRISON_SERVER_HTTP, default http://127.0.0.1:8080) and
    /// the game server host is GARRISON_SERVER_PHOTON (default 127.0.0.1); GARRISON_ENABLE_ROBOT=true
    /// turns on the robot troops of a fight against a robot (off by default). The preferences are read
    /// from the save file when the settings are first used; callers write them back themselves.
    /// </summary>
    public class GameSettings
    {
        public const string DefaultHttpServer = "http://127.0.0.1:8080";
        public const string DefaultPhotonServer = "127.0.0.1";

        private static GameSettings _instance;

        public static GameSettings Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new GameSettings();
                    _instance.LoadSaved(SaveLoad.Load());
                }
                return _instance;
            }
        }

        public GameSettings()
        {
            string http = Environment.GetEnvironmentVariable("GARRISON_SERVER_HTTP");
            string photon = Environment.GetEnvironmentVariable("GARRISON_SERVER_PHOTON");
            APIServerAddress = (string.IsNullOrEmpty(http) ? DefaultHttpServer : http).TrimEnd('/');
            GameServerIP = string.IsNullOrEmpty(photon) ? DefaultPhotonServer : photon;
            AssetBundleIP = APIServerAddress + "/res/{0}/";
            bool.TryParse(Environment.GetEnvironmentVariable("GARRISON_ENABLE_ROBOT"), out EnableRobot);
        }

        public string APIServerAddress { get; private set; }

        public string GameServerIP { get; private set; }

        /// <summary>{0} user, {1} password, {2} numeric auth type, {3} game id.</summary>
        public string URL_Login { get { return APIServerAddress + "/auth/login?user={0}&pwd={1}&authtype={2}&gid={3}"; } }

        public string URL_Regeister { get { return APIServerAddress + "/auth/register"; } }

        public string URL_ValidateVersion { get { return APIServerAddress + "/game/version"; } }

        public string URL_UpdateUrl { get { return APIServerAddress + "/game/get/updateurl"; } }

        public string URL_Events { get { return APIServerAddress + "/game/get/events"; } }

        /// <summary>Prefix of the data-table URLs (CONST.JSON formats).</summary>
        public string JsonDownloadAddress { get { return APIServerAddress + "/json/"; } }

        /// <summary>Asset bundle and sound bank folder; {0} is the platform (android, ios, pc).</summary>
        public string AssetBundleIP { get; set; }

        /// <summary>When false the data tables are read as plain JSON, not NMCompress'ed.</summary>
        public bool UseEncryption = false;

        public LanguageSetting Language = LanguageSetting.ENGLISH;
        public bool AutoMoveON = false;
        public bool AutoCastON = true;
        public bool MusicON = true;
        public bool SoundON = true;
        public int MusicVolume = 100;
        public int SoundVolume = 100;
        public bool FriendNotiON = true;
        public bool GuildNotiON = true;
        public bool ChatNotiON = true;
        /// <summary>Play Games sign-in exists on Android only (GoogleLoginManager); a saved choice overrides.</summary>
        public bool GoogleLoginEnabled = UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android;
        public bool AppleLoginEnabled = false;

        public bool DailyRewardEnabled = true;
        public bool EnableRobot = false;
        public bool EnableEditorLog = false;

        private void LoadSaved(SaveData data)
        {
            if (data == null)
            {
                return;
            }
            LanguageSetting language;
            if (Enum.TryParse(data.GetValue(CONST.SAVE_LANGUAGE), true, out language))
            {
                Language = language;
            }
            AutoMoveON = ReadBool(data, CONST.SAVE_AUTOMOVEON, AutoMoveON);
            AutoCastON = ReadBool(data, CONST.SAVE_AUTOCASTON, AutoCastON);
            MusicON = ReadBool(data, CONST.SAVE_MUSICON, MusicON);
            SoundON = ReadBool(data, CONST.SAVE_SOUNDON, SoundON);
            FriendNotiON = ReadBool(data, CONST.SAVE_FRIENDON, FriendNotiON);
            GuildNotiON = ReadBool(data, CONST.SAVE_GUILDON, GuildNotiON);
            ChatNotiON = ReadBool(data, CONST.SAVE_CHATON, ChatNotiON);
            GoogleLoginEnabled = ReadBool(data, CONST.SAVE_GOOGLEON, GoogleLoginEnabled);
            AppleLoginEnabled = ReadBool(data, CONST.SAVE_APPLEON, AppleLoginEnabled);
            int volume;
            if (int.TryParse(data.GetValue(CONST.SAVE_MUSICVOLUME), out volume))
            {
                MusicVolume = volume;
            }
            if (int.TryParse(data.GetValue(CONST.SAVE_SOUNDVOLUME), out volume))
            {
                SoundVolume = volume;
            }
        }

        private static bool ReadBool(SaveData data, string key, bool fallback)
        {
            bool value;
            return bool.TryParse(data.GetValue(key), out value) ? value : fallback;
        }
    }
}
