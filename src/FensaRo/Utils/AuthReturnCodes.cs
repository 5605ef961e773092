namespace FensaRo.Utils
{
    /// <summary>
    /// Sign-in failures, as the connector reports them and OnAuthFailed tells them apart.
    /// </summary>
    public class AuthReturnCodes : BaseReturnCodes
    {
        public AuthReturnCodes() : base()
        {
        }
    }
}
