using FensaRo.Garrison.Data;

namespace FensaRo.Garrison.Common
{
    /// <summary>
    /// Room variable keys (VariableKeys.Room).
    /// </summary>
    public enum RoomVariableIndex : byte
    {
        REMOVE_ROOM = VariableKeys.Room.CANCEL_ROOM
    }
}
