using FensaRo.Garrison.Data;

namespace FensaRo.Garrison.Common
{
    /// <summary>
    /// Room variable keys the offline engine reads (VariableKeys.Room).
    /// </summary>
    public enum InfoType : byte
    {
        Winner = VariableKeys.Room.GAME_OVER
    }
}
