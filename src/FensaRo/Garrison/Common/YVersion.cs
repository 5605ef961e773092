namespace FensaRo.Garrison.Common
{
    public static class YVersion
    {
        /// <summary>
        /// How the client's version stands against the server's (GameFlow.ValidateVersion).
        /// </summary>
        public enum VERSION_RESULT
        {
            MATCH,
            UPDATE_AVAILABLE,
            UP_TO_DATE,
            UPDATE_REQUIRED,
            INVALID
        }
    }
}
