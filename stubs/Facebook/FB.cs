// Stand-in for Facebook.Unity.FB (Facebook SDK, a sign-in service): login signs in the local user whose id
// is SignInUserId (from GARRISON_FB_USER_ID), or is cancelled when none is set; shares need that user;
// app events are written to the console. Nothing reaches Facebook.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Facebook.Unity
{
    public static class FB
    {
        public static string SignInUserId { get; set; } = Environment.GetEnvironmentVariable("GARRISON_FB_USER_ID");

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            IsInitialized = true;
            onInitComplete?.Invoke();
        }

        public static void ActivateApp()
        {
            LogAppEvent("fb_mobile_activate_app");
        }

        /// <summary>
        /// This stub ignores the permissions, unlike the Facebook SDK, which asks the user to grant
        /// them.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            RequireInit();
            bool signedIn = !string.IsNullOrEmpty(SignInUserId);
            AccessToken.CurrentAccessToken = signedIn ? new AccessToken(SignInUserId) : null;
            callback?.Invoke(new FacebookResult { Cancelled = !signedIn });
        }

        /// <summary>
        /// This stub shows no share dialog and ignores the description and photo, unlike the
        /// Facebook SDK, which opens its share dialog.
        /// </summary>
        public static void ShareLink(Uri contentURL = null, string contentTitle = "", string contentDescription = "", Uri photoURL = null,
            FacebookDelegate<IShareResult> callback = null)
        {
            RequireInit();
            bool signedIn = !string.IsNullOrEmpty(SignInUserId);
            if (signedIn)
            {
                Debug.Log("[Facebook] " + SignInUserId + " shared " + contentURL + " \"" + contentTitle + "\"");
            }
            callback?.Invoke(new FacebookResult { Cancelled = !signedIn });
        }

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            StringBuilder line = new StringBuilder("[Facebook event] ").Append(logEvent);
            if (valueToSum.HasValue)
            {
                line.Append(' ').Append(valueToSum.Value);
            }
            if (parameters != null)
            {
                foreach (KeyValuePair<string, object> p in parameters)
                {
                    line.Append(' ').Append(p.Key).Append('=').Append(p.Value);
                }
            }
            Debug.Log(line.ToString());
        }

        private static void RequireInit()
        {
            if (!IsInitialized)
            {
                throw new InvalidOperationException("FB.Init() has not been called");
            }
        }
    }
}
