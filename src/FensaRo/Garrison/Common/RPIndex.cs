using FensaRo.Garrison.Data;

namespace FensaRo.Garrison.Common
{
    /// <summary>
    /// Room-player variable keys (VariableKeys.RoomPlayer).
    /// </summary>
    public enum RPIndex : byte
    {
        READY_START = VariableKeys.RoomPlayer.SYNC_FINISHED
    }
}
