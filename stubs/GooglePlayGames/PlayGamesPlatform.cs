// Stand-in for GooglePlayGames.PlayGamesPlatform (Google Play Games plugin, a sign-in service): once
// activated it is the platform behind Social.localUser. The user id comes from SignInUserId
// (GARRISON_GOOGLE_USER_ID).
using System;
using GooglePlayGames.BasicApi;
using UnityEngine;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        public static string SignInUserId { get; set; } = Environment.GetEnvironmentVariable("GARRISON_GOOGLE_USER_ID");

        public static bool DebugLogEnabled { get; set; }

        public static PlayGamesPlatform Instance { get; private set; }

        public PlayGamesLocalUser localUser { get; } = new PlayGamesLocalUser();

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            Instance = new PlayGamesPlatform();
        }

        public static PlayGamesPlatform Activate()
        {
            if (Instance == null)
            {
                InitializeInstance(new PlayGamesClientConfiguration());
            }
            Social.localUser = Instance.localUser;
            return Instance;
        }
    }
}
