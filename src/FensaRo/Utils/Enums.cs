/*
 * Holds the byte codes that identify server commands and internal events, and the stages a
 * connection moves through.
 */
namespace FensaRo.Utils
{
    public enum NMConnectionStats
    {
        NA = 0,
        NotAuthorized = 1,
        Authenticating = 2,
        Gaming = 3,
    }

    /// <summary>
    /// Each command class's Code casts one of these to byte; Undefined is 255, the largest byte
    /// value.
    /// </summary>
    internal enum InternalCommand : byte
    {
        AuthLogin = 1,
        WorldLogin = 2,
        BattleLogin = 4,
        ExecuteCommand = 10,
        ConnectToServer = 50,
        RequestToken = 51,
        GameEvent = 80,

        Undefined = 255,
    }

    /// <summary>
    /// Event codes start at 200, above every InternalCommand value except Undefined.
    /// </summary>
    internal enum InternalEvent : byte
    {
        CombatFinished = 200,
        RoomChanged = 201,
        UpdateUserCount = 202,
    }
}
