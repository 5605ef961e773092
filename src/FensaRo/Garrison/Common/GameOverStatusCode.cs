using FensaRo.Garrison.Data;

namespace FensaRo.Garrison.Common
{
    /// <summary>
    /// Game-over statuses the client tests for by name: a match the other side abandoned is
    /// reported as cancelled.
    /// </summary>
    public static class GameOverStatusCode
    {
        public const byte OPPONENT_LEFT = (byte)GameOverInfo.GameOverStatus.Cancel;
    }
}
