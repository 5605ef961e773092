using System;

namespace FensaRo.Garrison.Common
{
    /// <summary>
    /// Reply of the guest registration URL: Result is "ok" on success.
    /// </summary>
    [Serializable]
    public class RegisterResponse
    {
        public string Result;
        public int MasterID;
        public string Password;
    }
}
