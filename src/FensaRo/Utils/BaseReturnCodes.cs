namespace FensaRo.Utils
{
    /// <summary>
    /// Return codes every command shares; each command's ReturnCodes adds its own from 100 up.
    /// </summary>
    public class BaseReturnCodes
    {
        public const byte OK = 0;

        public BaseReturnCodes()
        {
        }
    }
}
