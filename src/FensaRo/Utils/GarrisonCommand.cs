/*
 * Defines byte-backed codes for commands and events, so each member converts to a single byte.
 * Command codes are grouped in bands: 100 to 127, 150 to 192 and 200 to 254. The comment above
 * each band names its direction.
 */
namespace FensaRo.Utils 
{
    public enum GarrisonCommand : byte
    {
        //Client to Master
        VerifySettings      = 100,
        LobbyAction         = 101,
        RoomAction          = 102,
        UpdatePlayerVariables  = 103,

        /// <summary>
        /// Values 104 to 106 are unassigned, and 111 is also skipped before StoreAction.
        /// </summary>
        ProfileUpdate       = 107,
        RewardAction        = 108,
        RuneAction          = 109,
        TimedAction         = 110,
        StoreAction         = 112,
        IAPAciton           = 113,
        FriendAction        = 114,
        GuildAction         = 115,
        CombineAction       = 116,
        ChatAction          = 117,
        CustomObject        = 118,
        MailAction          = 119,
        LeaderboardAction   = 120,
        HeroUpdate          = 121,
        GameModeAction      = 122,
        RewardsBoxAction    = 123,
        UserRankAction      = 124,
        DealAction          = 125,
        Promotion           = 126,
        IngameEventAction   = 127,

        //Command
        GetData             = 150,
        Ping                = 190,
        Notify              = 191,
        DebugAction         = 192,       

        //Client to Game server
        UpdateRoomVariables  = 200,
        UpdateRoomPlayerVariables = 201,
        CharTransform       = 202,
        TroopAttack         = 203,
        DumpCombatInfo      = 204,
        InGameAction        = 205,
        BattleDebugAction   = 254,
    } 

    /// <summary>
    /// Event values 100 and 101 equal VerifySettings and LobbyAction numerically, so a raw byte
    /// names a member only once its enum is known.
    /// </summary>
    public enum GarrisonEvent : byte
    {
        WealthUpdate = 1,
        CombatFinishedReward = 2,
        WeeklySiegeMatchUpdate = 3,
        BossModeUpdate = 4,
        KickFromServer = 5,
        TakeOver = 100,
        CollectCombatInfo = 101,
        GameModeUpdate = 240,
    }
}
