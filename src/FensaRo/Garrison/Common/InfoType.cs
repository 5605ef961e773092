using FensaRo.Garrison.Data;

namespace FensaRo.Garrison.Common
{
    /// <summary>
    /// Room variable keys the offline engine reads (VariableKeys.Room): Winner is the key a player
    /// gives the match up with (PauseMenu's surrender), which the engine ends as that player's loss.
    /// </summary>
    public enum InfoType : byte
    {
        Winner = VariableKeys.Room.SURRENDER
    }
}
