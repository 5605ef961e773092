/*
 * Wraps the Facebook SDK for the game: setup with app activation, a read-permission login that
 * links the Facebook user id to the player's server profile, link sharing, and unlinking. FBLogin
 * hands control to FBLoginCallback. On success it queues a ProfileUpdate command through
 * NetworkManager; on any failure it shows a localized warning dialog. Unbind sends the same
 * command type with a marker value instead of an id.
 */
using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;
using UnityEngine.Events;

using FensaRo.Utils;
using FensaRo.Garrison.LanvoFen;
using FensaRo.Garrison.Network;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Manager;

public class FBHelper : MonoBehaviour
{
    public void InitFB()
    {
        // FB.Init reports completion through InitCallback, which sends the activation event; an
        // SDK that is already initialized gets that event right away.
        if (!FB.IsInitialized)
        {
            // Initialize the Facebook SDK
            FB.Init(InitCallback, OnHideUnity);
        }
        else
        {
            // Already initialized, signal an app activation App Event
            FB.ActivateApp();
        }
    }

    private void InitCallback()
    {
        if (FB.IsInitialized)
        {
            // Signal an app activation App Event
            FB.ActivateApp();
        }
        else
        {
            Debug.Log("Failed to Initialize the Facebook SDK");
        }
    }

    private void OnHideUnity(bool isGameShown)
    {
        // Time.timeScale 0 freezes time-scaled updates while the Facebook UI covers the game;
        // afterwards it is set back to exactly 1.
        if (!isGameShown)
        {
            // Pause the game - we will need to hide
            Time.timeScale = 0;
        }
        else
        {
            // Resume the game - we're getting focus again
            Time.timeScale = 1;
        }
    }

    public void FBLogin()
    {
        var perms = new List<string>() { "public_profile, email" };
        FB.LogInWithReadPermissions(perms, FBLoginCallback);
    }

    private void FBLoginCallback(ILoginResult result)
    {
        // Starts true and is cleared only after the command is queued, so every failure branch
        // below ends at the warning dialog.
        bool bindFailed = true;
        if (FB.IsLoggedIn)
        {
            if (result != null)
            {
                AccessToken aT = AccessToken.CurrentAccessToken;
                if(aT != null)
                {                
                    if (!string.IsNullOrEmpty(aT.UserId))
                    {
                        var opDetail = NMOperation.ProfileUpdate.CreateCommand<NMOperation.ProfileUpdate>();
                        // Pairs the network client's MasterID with the access token's UserId in
                        // one server request.
                        opDetail.Request.PlayerID = NetworkManager.Instance.Client.MasterID;
                        opDetail.Request.Facebook = aT.UserId;
                        NetworkManager.Instance.QueryServerEvent(opDetail);
                        bindFailed = false;
                    }
                    else
                    {
                        Debug.LogError("No user id received!");
                    }
                }
                else
                {
                    Debug.LogError("No access token!");
                }
            }
            else
            {
                Debug.LogError("No login result!");
            }
        }
        else
        {
            Debug.LogError("User cancelled login");
        }

        if(bindFailed)
        {
            string title = LOC.TXT("__ERROR");
            string msg = LOC.TXT("__FACEBOOK_CONNECT_FAILED");
            UIMessageView.IconType ic = UIMessageView.IconType.Warning;
            bool close = false;

            // A single action whose body is empty, so choosing it triggers no further work here.
            List<UnityAction> action = new List<UnityAction>
                { () =>
                    {
                    },
                };

            UIMessageView.Show(title, msg, ic,close,action);
        }       
    }

    public void Share(string title, string content, FacebookDelegate<IShareResult> callback)
    {
        // The share link comes from the FBShare_android setting; System.Uri throws if that value
        // is null or not a valid absolute URI.
        string URL = GarrisonSingleton<GameSettingsManager>.Instance.Settings.FBShare_android;
        FB.ShareLink(new System.Uri(URL), title, content, callback: callback);
    } 

    public void Unbind()
    {
        var opDetail = NMOperation.ProfileUpdate.CreateCommand<NMOperation.ProfileUpdate>();
        opDetail.Request.PlayerID = NetworkManager.Instance.Client.MasterID;
        // "__cancel__" is the marker that SDKManager.SwitchToFacebookAccount treats as removing
        // the Facebook link.
        opDetail.Request.Facebook = "__cancel__";
        NetworkManager.Instance.QueryServerEvent(opDetail);
    }
}
