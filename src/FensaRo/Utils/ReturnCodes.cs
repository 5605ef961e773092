namespace FensaRo.Utils
{
    /// <summary>
    /// Return codes below 100 that any operation may answer with; each operation's own codes start
    /// at 100.
    /// </summary>
    public class ReturnCodes : BaseReturnCodes
    {
        public const byte FAILED = 1;
        public const byte NOT_IN_ROOM = 2;
        public const byte INVALID_PARAMETER = 3;
    }
}
