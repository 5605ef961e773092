using FensaRo.Garrison.Data;

namespace FensaRo.Garrison.Common
{
    /// <summary>
    /// Room-player variable keys the offline engine writes (VariableKeys.RoomPlayer).
    /// </summary>
    public enum RPInfoType : byte
    {
        Resource = VariableKeys.RoomPlayer.RESOURCE_POINT
    }
}
