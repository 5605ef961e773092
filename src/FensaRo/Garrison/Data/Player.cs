/*
 * Holds numeric variable keys grouped by scope, with one nested class each for player, room and
 * room-player variables.
 */
namespace FensaRo.Garrison.Data
{
    public static class VariableKeys
    {
        #region Player

        public static class Player
        {
            public const byte FORMATION = 1;
        }

        #endregion

        #region Room
        public static class Room
        {
            /// <summary>
            /// Team keys run 1 to 6 and room-state keys 20 to 27, so the two ranges stay apart.
            /// </summary>
            public const byte TEAM_1 = 1;
            public const byte TEAM_2 = 2;
            public const byte TEAM_3 = 3;
            public const byte TEAM_4 = 4;
            public const byte TEAM_5 = 5;
            public const byte TEAM_6 = 6;

            public const byte ROOM_READY = 20;
            public const byte READY_TO_PLAY = 21;
            public const byte ALLOW_TO_JOIN = 22;
            public const byte COMBAT_TIME = 23;
            public const byte GAME_OVER = 24;
            public const byte QUICKMATCH_PREPARE = 25;
            public const byte SURRENDER = 26;
            public const byte CANCEL_ROOM = 27;

            public const string RESOURCE_POINT_PREFIX = "rp";
        }

        public static class RoomPlayer
        {
            /// <summary>
            /// Values restart at zero here and overlap the other classes, so a key is unique only
            /// within its own class.
            /// </summary>
            public const byte SYNC_FINISHED = 0;
            public const byte ROOM_PLAYER_INFO = 1;
            public const byte RESOURCE_POINT = 2;
            public const byte AUTO_MOVE = 3;
        }
        #endregion

    }

}
