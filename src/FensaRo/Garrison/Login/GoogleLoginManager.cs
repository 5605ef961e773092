/*
 * Signs the user into Google Play Games on Android only, and on success copies the platform user's
 * name and id into the GameFlow and NetworkManager singletons. Authenticate configures and
 * activates the Play Games platform before it starts sign-in. The result arrives later in
 * SignInCallback, which sets CallBackReceived so callers can poll for completion.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using FensaRo.Garrison.Common;
using Facebook.Unity;

namespace FensaRo.Garrison.Login
{
    public class GoogleLoginManager
    {
        /// <summary>
        /// Set on both success and failure, and nothing here resets it to false.
        /// </summary>
        public bool CallBackReceived = false;

        public void Authenticate()
        {
            // On other platforms no sign-in starts, so CallBackReceived stays false.
            if(Application.platform != RuntimePlatform.Android)
                return;

            PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().Build();
            PlayGamesPlatform.DebugLogEnabled = true;
            PlayGamesPlatform.InitializeInstance(config);
            PlayGamesPlatform.Activate();
            Social.localUser.Authenticate(SignInCallback);
        }

        private void SignInCallback(bool success)
        {
            if (success)
            {
                Debug.Log("Login succeed!");
                UnitySingleton<GameFlow>.Instance.CurrentUserName = Social.localUser.userName;
                UnitySingleton<GameFlow>.Instance.CurrentUserID = Social.localUser.id;
                UnitySingleton<NetworkManager>.Instance.GoogleID = Social.localUser.id;
            }
            else
            {
                Debug.LogError("Login failed!");
            }
            CallBackReceived = true;
        }
    }
}
