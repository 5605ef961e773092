using Facebook.Unity;
using Google2u;
using Google2u.InGame;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Data;
using FensaRo.Garrison.Login;
using FensaRo.Garrison.Hero;
using FensaRo.Garrison.Utils.MySqlSerialization;
using FensaRo.Garrison.Localization;
using FensaRo.Utils;
using Stores;
using UnityEngine;
using UnityEngine.Experimental.UIElements;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;
using FensaRo.Garrison.Utils.MySqlSerialization.In_Game_Events;
#if !UNITY_WSA
using Photon.LoadBalancing;
#endif
using FensaRo.Garrison.Menu;
using FensaRo.Garrison.UI;
using FensaRo.Garrison.Audio;

namespace FensaRo.Garrison.Login
{
    public class LoginManager : GameController
    {
        public LoginUIManager _UI
        {
            get
            {
                return(LoginUIManager)ud;
            }
        }

        void  Awake()
        {
        }
    }
}
