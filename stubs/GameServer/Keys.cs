namespace GarrisonGameServer
{
    /// <summary>
    /// The operation codes and parameter keys the stand-in reads or writes, written out here
    /// because the server does not use the game's assembly.
    /// </summary>
    public static class Keys
    {
        public const byte OpWorldLogin = 2;
        public const byte OpVerifySettings = 100;
        public const byte OpRoomAction = 102;
        public const byte OpProfileUpdate = 107;
        public const byte OpPing = 190;
        public const byte OpUpdateRoomVariables = 200;
        public const byte OpUpdateRoomPlayerVariables = 201;
        public const byte OpCharTransform = 202;
        public const byte OpTroopAttack = 203;
        public const byte OpDumpCombatInfo = 204;

        // events: WealthUpdate (1 gold), CombatFinishedReward, KickFromServer (0 reason: 2 another device)
        public const byte EventWealthUpdate = 1;
        public const byte EventCombatFinishedReward = 2;
        public const byte EventKickFromServer = 5;
        public const int KickAnotherDeviceLogin = 2;
        public const int GoldItemID = 2;
        public const int LockboxPvP = 200;

        public const short ReturnOk = 0;
        public const short ReturnNotInRoom = 2;
        public const short ReturnInvalidCredential = 100;

        // WorldLogin
        public const byte LoginMasterID = 0;
        public const byte LoginToken = 1;
        public const byte LoginInProgressRoom = 3;
        public const byte LoginServerGuid = 4;

        // VerifySettings (the table flags are in GameServer.Tables)
        public const byte VerifyProfile = 20;
        public const byte VerifyTroops = 21;
        public const byte VerifyContinuousLogin = 25;
        public const byte VerifyTimedStatus = 26;
        public const byte VerifyServerTime = 29;

        // RoomAction
        public const byte RoomNewRoomType = 1;
        public const byte RoomNewMatchType = 2;
        public const byte RoomQuit = 3;
        public const byte RoomJoined = 4;
        public const byte RoomTroopList = 5;
        public const byte RoomMasterID = 6;
        public const byte RoomLevel = 7;
        public const byte RoomRejoin = 8;
        public const short ReturnNoTroops = 100;
        public const short ReturnInvalidCombatType = 101;
        public const short ReturnJoinFailed = 103;

        // variable lists of ops 200 and 201: key 1; RoomVariable: 4 key, 5 value; RPVariable: 0 key, 1 value, 4 MasterID
        public const byte VariableList = 1;
        public const byte RoomVarKey = 4;
        public const byte RoomVarValue = 5;
        public const byte RPVarKey = 0;
        public const byte RPVarValue = 1;
        public const byte RPVarMasterID = 4;
        public const byte RoomReady = 20;
        public const byte ReadyToPlay = 21;
        public const byte CombatTime = 23;
        public const byte GameOver = 24;
        public const byte Surrender = 26;
        public const byte CancelRoom = 27;
        public const byte RPSyncFinished = 0;
        public const byte RPPlayerInfo = 1;
        public const byte RPResource = 2;

        // RoomPlayerInfo
        public const byte PlayerMasterID = 0;
        public const byte PlayerNickName = 1;
        public const byte PlayerTeamID = 2;
        public const byte PlayerXP = 3;
        public const byte PlayerAvatar = 4;
        public const byte PlayerItemIDs = 10;
        public const byte PlayerHitPoints = 11;
        public const byte PlayerRunes = 12;
        public const byte PlayerSkills = 13;
        public const byte PlayerLevels = 14;
        public const byte PlayerFrags = 15;
        public const byte PlayerFormations = 16;
        public const byte PlayerRunewords = 17;

        // ProfileUpdate: Google 10, Apple 11, Facebook 12 link an outside id ("__cancel__" unlinks)
        public const byte ProfileGoogle = 10;
        public const byte ProfileApple = 11;
        public const byte ProfileFacebook = 12;
        public const string ProfileUnlink = "__cancel__";
    }
}
