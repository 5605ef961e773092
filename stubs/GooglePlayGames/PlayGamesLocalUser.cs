// Stand-in for GooglePlayGames.PlayGamesLocalUser (Google Play Games plugin, a sign-in service): signs in the
// local user whose id is PlayGamesPlatform.SignInUserId, or fails as cancelled when none is set.
using System;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesLocalUser : ILocalUser
    {
        public string id { get; private set; } = "";
        public string userName { get; private set; } = "";
        public bool authenticated { get; private set; }

        public void Authenticate(Action<bool> callback)
        {
            string userId = PlayGamesPlatform.SignInUserId;
            authenticated = !string.IsNullOrEmpty(userId);
            id = authenticated ? userId : "";
            userName = authenticated ? "Player " + userId : "";
            if (PlayGamesPlatform.DebugLogEnabled)
            {
                UnityEngine.Debug.Log("[Play Games] sign-in " + (authenticated ? "as " + userId : "cancelled"));
            }
            callback?.Invoke(authenticated);
        }
    }
}
