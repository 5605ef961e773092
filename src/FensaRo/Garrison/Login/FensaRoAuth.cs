/*
 * Holds one authentication request: a register type fixed at construction plus a byte-keyed
 * parameter map that is created on the first added parameter.
 */
using System.Collections.Generic;
using static FensaRo.Garrison.Utils.MySqlSerialization;

namespace FensaRo.Garrison.Login
{
    public class FensaRoAuth
    {
        public FensaRoAuth(RegisterType type)
        {
            AuthType = type;
            
        }

        public RegisterType AuthType { get; private set; }
        /// <summary>
        /// Stays null until AddAuthParameter is first called, so readers must handle null.
        /// </summary>
        public Dictionary<byte, object> AuthData { get; private set; }
        
        public void AddAuthParameter(byte key, string val)
        {
            if (AuthData == null)
            {
                AuthData = new Dictionary<byte, object>();
            }
            // Dictionary.Add throws on a duplicate key, so each key can be added only once.
            AuthData.Add(key, val);
        }
    }
}
