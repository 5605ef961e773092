/*
 * Extends GameController with a typed _UI accessor that casts the inherited ud to LoginUIManager.
 * Awake is declared but does nothing.
 */
using Facebook.Unity;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Data;
using FensaRo.Garrison.Login;
using static FensaRo.Garrison.Utils.MySqlSerialization;
using FensaRo.Utils;
using UnityEngine;
using UnityEngine.UI;
using FensaRo.Garrison.UI;

namespace FensaRo.Garrison.Login
{
    public class LoginManager : GameController
    {
        public LoginUIManager _UI
        {
            get
            {
                // The cast runs on every read and throws InvalidCastException if ud holds a
                // different type.
                return(LoginUIManager)ud;
            }
        }

        void  Awake()
        {
        }
    }
}
