/*
 * Gives the room-state keys names in this namespace. Each is a byte const copied from
 * VariableKeys.Room at compile time, so it holds the same number as its source in that build.
 */
using FensaRo.Garrison.Data;

namespace FensaRo.Garrison.Common
{
    /// <summary>
    /// Byte keys of the room-state variables the server sets.
    /// </summary>
    public static class RoomVariableNames
    {
        public const byte ROOM_STATUS_ROOM_READY = VariableKeys.Room.ROOM_READY;
        public const byte ROOM_STATUS_ALL_READY = VariableKeys.Room.READY_TO_PLAY;
        public const byte ROOM_STATUS_SERVER_TIME = VariableKeys.Room.COMBAT_TIME;
        public const byte ROOM_STATUS_GAME_OVER_INFO = VariableKeys.Room.GAME_OVER;
        public const byte ROOM_STATUS_QUICK_MATCH_INFO = VariableKeys.Room.QUICKMATCH_PREPARE;
    }
}
