/*
 * Holds the client's shared names and numbers: game id, file roots, scene names, PlayerPrefs keys,
 * auth type values, JSON file name patterns, asset and prefab paths, sound roots, input indices
 * and small gameplay defaults. All members are static, so they are read as CONST.X or CONST.JSON.X
 * with no instance. The run-time roots are computed by static initialisers, and the nested classes
 * that build on FILE_ROOT read it when they are first used.
 */
using UnityEngine;
using static FensaRo.Garrison.Utils.MySqlSerialization;

namespace FensaRo.Garrison.Common
{
    /// <summary>
    /// Game-wide constants. Path roots are static fields rather than const because they are built
    /// at run time.
    /// </summary>
    public class CONST {

        #region GAME

        /// <summary>
        /// Const values are copied into the code that uses them at compile time, so changing one
        /// requires that code to be rebuilt. The static string fields are read at run time instead.
        /// </summary>
        public const int GARRISON_GAME_ID = 1;

        /// <summary>
        /// Built when the class is first used. Static initialisers run in declaration order, so the
        /// chat roots below must stay after FILE_ROOT.
        /// </summary>
        public static string FILE_ROOT = ClientUtils.GetApplicationDataFolder() + "nmfiles/";
        /// <summary>
        /// Gives FILE_ROOT + "ChatHistory/". The friends root repeats that text rather than
        /// building on CHAT_HISTORY_ROOT, so changing one does not change the other.
        /// </summary>
        public static string CHAT_HISTORY_ROOT = FILE_ROOT + "ChatHistory/";
        public static string CHAT_HISTORY_FRIENDS_ROOT = FILE_ROOT + "ChatHistory/Friends/";
        public static string CHAT_HISTORY_GUILD_ROOT = FILE_ROOT + "ChatHistory/Guild";
        /// <summary>
        /// A bare file name with no folder.
        /// </summary>
        public const string SaveDataFilename = "SaveData.bin";
        /// <summary>
        /// Both timeouts use the same unit; the general one is five times the combat one (600
        /// against 120).
        /// </summary>
        public const float LOADING_TIMEOUT = 600f;
        public const float COMBAT_LOADING_TIMEOUT = 120f;

        #endregion

        #region SCENES NAMES

        /// <summary>
        /// Scene names as plain strings; code that uses a constant follows any change made here.
        /// </summary>
        public const string SCENE_LOGIN = "Login";
        public const string SCENE_LOADING = "Loading";
        public const string SCENE_WORLD = "World";
        public const string SCENE_COMBAT = "Combat";
        public const string SCENE_QUICKMATCH = "QuickMatch";
        public const string SCENE_CAMPAIGN = "Campaign";

        #endregion

        #region SAVE NAMES

        /// <summary>
        /// Saved PlayerPrefs value names
        /// </summary>
        public const string SAVE_USERNAME = "PlayerName";
        public const string SAVE_PASSWORD = "PlayerPassword";
        /// <summary>
        /// Renaming a key here leaves any value saved under the old name unread.
        /// </summary>
        public const string SAVE_LANGUAGE = "Language";
        /// <summary>
        /// Each of these keys names one saved on/off setting, stored as a separate PlayerPrefs
        /// entry.
        /// </summary>
        public const string SAVE_AUTOMOVEON = "AutoMoveOn";
        public const string SAVE_AUTOCASTON = "AutoCastOn";
        public const string SAVE_MUSICON = "MusicOn";
        public const string SAVE_SOUNDON = "SoundOn";
        public const string SAVE_GOOGLEON = "GoogleOn";
        public const string SAVE_APPLEON = "AppleOn";
        public const string SAVE_FACEBOOKON = "FacebookOn";
        public const string SAVE_FRIENDON = "FriendOn";
        public const string SAVE_GUILDON = "GuildOn";
        public const string SAVE_CHATON = "ChatOn";
        /// <summary>
        /// Separate keys keep the PvP and quick-match selections stored apart.
        /// </summary>
        public const string SAVE_LASTSELECTEDITEMS_PVP = "LastSelectedItemsPvP";
        public const string SAVE_LASTSELECTEDITEMS_QUICKMATCH = "LastSelectedItemsQuickMatch";
        public const string SAVE_FACEBOOKID = "FacebookID";
        public const string SAVE_AUTHTYPE = "AuthType";
        /// <summary>
        /// The volume levels have their own keys, apart from the MusicOn and SoundOn toggles.
        /// </summary>
        public const string SAVE_MUSICVOLUME = "MusicVolume";
        public const string SAVE_SOUNDVOLUME = "SoundVolume";
        public const string SAVE_SOUNDVERSION = "SoundVersion";
        public const string SAVE_INTROSOUNDVERSION = "IntroSoundVersion";
        public const string SAVE_FBSHARE = "FBShare";

        /// <summary>
        /// Values for the auth type, as opposed to the SAVE_ names above, which are keys;
        /// SAVE_AUTHTYPE is the key among them.
        /// </summary>
        public const string AUTHTYPE_MASTERID = "MasterID";
        public const string AUTHTYPE_PHONE = "Phone";
        public const string AUTHTYPE_EMAIL = "Email";
        public const string AUTHTYPE_GOOGLE = "Google";
        public const string AUTHTYPE_APPLE = "Apple";
        public const string AUTHTYPE_WECHAT = "Wechat";
        public const string AUTHTYPE_FACEBOOK = "Facebook";

        #endregion
        #region PATHS

        /// <summary>
        /// A suffix appended to a name, for example "SWORD" becomes "SWORD_DESC".
        /// </summary>
        public const string DESCRIPTION_EXT = "_DESC";

        public static class EVENTPATH
        {
            /// <summary>
            /// Built from FILE_ROOT when EVENTPATH is first used, giving FILE_ROOT + "events/".
            /// </summary>
            public static string ROOT = FILE_ROOT + "events/";
            /// <summary>
            /// A bare file name; for example ROOT + events gives FILE_ROOT +
            /// "events/events_all.json".
            /// </summary>
            public const string events = "events_all.json";
        }

        /// <summary>
        /// The names below are format patterns rather than finished paths, so any folder can be put
        /// in for {0}.
        /// </summary>
        public static class JSON
        {
            /// <summary>
            /// {0} in the names below is a format placeholder. string.Format(ITEMTABLE, ROOT) gives
            /// FILE_ROOT + "json/info_itemtable.json".
            /// </summary>
            public static string ROOT = FILE_ROOT + "json/";
            public static string ITEMTABLE = "{0}info_itemtable.json";
            public static string TROOPS = "{0}info_troops.json";
            public static string STORE = "{0}info_store.json";
            public static string LANGUAGE = "{0}info_languages.json";
            public static string REWARDS = "{0}info_rewards.json";
            public static string COMBINE = "{0}info_combine.json";
            public static string ATTRLIST = "{0}info_attrlist.json";
            public static string RUNEUPGRADE = "{0}info_runeupgrade.json";
            /// <summary>
            /// COMBATSETTINGS points to info_gamesettings.json.
            /// </summary>
            public static string COMBATSETTINGS = "{0}info_gamesettings.json";
            public static string TIMEDTABLE = "{0}info_timed.json";
            public static string PLAYERXP = "{0}info_playerxp.json";
            public static string BUFLIST = "{0}info_bufflist.json";
            public static string SKILLLIST = "{0}info_skill.json";
            public static string RUNEWORDS = "{0}info_runewords.json";
            public static string RUNEATTR = "{0}info_runeattr.json";
            public static string LOOTTABLE = "{0}info_loottable.json";
            public static string LOOTSET = "{0}info_lootset.json";
            public static string BOSSTATS = "{0}info_bossstats.json";
            public static string BOSSREWARDS = "{0}info_bossrewards.json";
            public static string PRODUCT = "{0}info_product.json";
            public static string RANKUPGRADE = "{0}info_rankupgrade.json";
        }

        #endregion

        #region AssetsDef

        /// <summary>
        /// Names of asset bookkeeping files, not built from any root here.
        /// </summary>
        public static class AssetsDef
        {
            public const string ASSET_MAP_FILE = "assets_manifest";
            /// <summary>
            /// CHECKSUM_FILE has a .txt extension, while ASSET_MAP_FILE has none.
            /// </summary>
            public const string CHECKSUM_FILE = "bundle_info.txt";
        }

        #endregion

        #region Combat Info

        /// <summary>
        /// Room variable keys as exact strings.
        /// </summary>
        public static class GameRoomVariable
        {
            public const string isRobotEnemy = "isRobotEnemy";
            public const string castSkill = "castSkill";
        }

        #endregion

        #region Prefabs

        /// <summary>
        /// The nesting follows the path text; for example PREFAB.World.UI.StoreView is
        /// "Prefabs/World/UI/StoreView".
        /// </summary>
        public static class PREFAB
        {
            public static class World
            {
                public const string WorldMap = "Prefabs/World/WorldMap";
                public static class Events
                {
                    /// <summary>
                    /// The hyphen in Event-Item is part of the path.
                    /// </summary>
                    public const string EventItem = "Prefabs/World/UI/Events/Event-Item";
                    public const string EventDetail0 = "Prefabs/World/UI/Events/Content0";
                }
                public static class UI
                {
                    public const string BannerView = "Prefabs/World/UI/BannerView";
                    public const string WorldView = "Prefabs/World/UI/WorldView";
                    public const string StoreView = "Prefabs/World/UI/StoreView";
                    public const string ProfileView = "Prefabs/World/UI/ProfileView";
                    public const string EventsView = "Prefabs/World/UI/EventsView";
                    public const string TavernView = "Prefabs/World/UI/TavernView";
                    public const string SettingsView = "Prefabs/World/UI/SettingsView";
                    public const string InboxView = "Prefabs/World/UI/InboxView";
                    public const string MailboxView = "Prefabs/World/UI/MailboxView";
                    public const string DailyRewardView = "Prefabs/World/UI/DailyRewardView";
                    public const string FriendView = "Prefabs/World/UI/FriendView";
                    public const string GuildView = "Prefabs/World/UI/GuildView";
                    public const string PreCombatView = "Prefabs/World/UI/PreCombatView";
                    public const string NotificationView = "Prefabs/World/UI/NotificationView";
                    public const string AchievementView = "Prefabs/World/UI/AchievementView";
                    public const string QuestView = "Prefabs/World/UI/QuestView";
                    /// <summary>
                    /// The constant is RuneView, but its path ends in RunesView.
                    /// </summary>
                    public const string RuneView = "Prefabs/World/UI/RunesView";
                    public const string RewardView = "Prefabs/World/UI/RewardView";
                    /// <summary>
                    /// Unlike its siblings, this path lies under Prefabs/Combat.
                    /// </summary>
                    public const string MatchMakingView = "Prefabs/Combat/UI/MatchMakingView";
                    public const string RewardCollectedView = "Prefabs/World/UI/RewardCollectedView";
                    public const string CampaignView = "Prefabs/World/UI/CampaignView";
                    public const string LeaderboardView = "Prefabs/World/UI/LeaderboardView";
                    public const string IntroView = "Prefabs/World/UI/IntroView";
                    public const string BossView = "Prefabs/World/UI/BossView";
                    public const string FooterView = "Prefabs/World/UI/FooterView";
                    public const string TutorialSelectionView = "Prefabs/World/UI/TutorialSelectionView";
                    public const string RankingView = "Prefabs/World/UI/RankingView";
                }
            }
        }

        #endregion

        #region Music & SFX

        /// <summary>
        /// Sound roots are relative and end in a slash, so a clip name can be added directly; for
        /// example SFX_ROOT + "hit" gives "Sound/SFX/hit".
        /// </summary>
        public static string MUSIC_ROOT = "Sound/Music/";
        public static string SFX_ROOT = "Sound/SFX/";
        public static string AUDIOMIXER_ROOT = "Sound/AudioMixer/";
        /// <summary>
        /// MOBILE_TOUCH_INDEX and MOUSE_TOUCH_INDEX share the value 0, so the two cannot be told
        /// apart by value.
        /// </summary>
        public const int MOBILE_TOUCH_INDEX = 0;
        /// <summary>
        /// STANDALONE_TOUCH_INDEX shares the value 1 with MOUSE_RELEASE_INDEX.
        /// </summary>
        public const int STANDALONE_TOUCH_INDEX = 1;
        public const int MOUSE_TOUCH_INDEX = 0;
        public const int MOUSE_RELEASE_INDEX = 1;
        #endregion

        #region Pixel Constant

        /// <summary>
        /// 100 pixels make one world unit, so 250 pixels is 2.5 units.
        /// </summary>
        public const float PIXELS_PER_UNIT = 100f;
        #endregion

        #region Common Static Values

        /// <summary>
        /// New troop items start at this level.
        /// </summary>
        public const int NEW_TROOP_ITEM_LEVEL = 1;
        
        /// <summary>
        /// New troop items start with a quantity of one.
        /// </summary>
        public const int NEW_TROOP_ITEM_QUANTITY = 1;

        /// <summary>
        /// Number of rune slots a troop has.
        /// </summary>
        public const int RUNE_SLOTS_ON_TROOP = 6;

        /// <summary>
        /// A const, so a new value reaches other code only when that code is rebuilt.
        /// </summary>
        public const int SOUND_VERSION = 1;

        #endregion
    }
}
