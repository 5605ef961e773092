/*
 * Handles the reply to a profile update in four branches chosen by return code. Success needs
 * field 0 with a nonzero player ID, then applies each present field to the friend and guild
 * records and views, with the Facebook account switch limited to the local player. A plain update
 * failure for the local player restores the shown profile, a Facebook binding failure offers a
 * switch to that account with a game restart, and any other code is only logged.
 */
using UnityEngine;

using FensaRo.Utils;
using FensaRo.Garrison.LanvoFen;

using System.Collections.Generic;

using FensaRo.Garrison.Manager;
using FensaRo.Garrison.World;
using FensaRo.Garrison.Common;
using static FensaRo.Garrison.Utils.MySqlSerialization;
using UnityEngine.Events;

namespace FensaRo.Garrison.Network.ResponseHandlers {
    /// <summary>
    /// Applies profile changes for the named player; each field present updates both the
    /// friends and guild data and their views.
    /// </summary>
    class OnProfileUpdateHandler {

        public static void HandleEvent(NMOperation.ProfileUpdate evt) {
            if (evt.ReturnCode == 0) {
                // Without a player ID, or with ID zero below, the reply is dropped before any
                // manager or view is touched.
                if (!evt.Response.Exist(0)) {
                    Debug.LogError("server error, no player id at response");
                    return;
                }
                int myID = evt.Response.PlayerID;
                if (myID == 0) {
                    Debug.LogError("server error, invalid player id");
                    return;
                }
                // Replies may name any player; only the Facebook account switch below is limited
                // to the local player's own ID.
                bool isLocalPlayer = myID == NetworkManager.Instance.Client.MasterID;

                if (evt.Response.Exist(1)) {
                    GarrisonSingleton<FriendsManager>.Instance.UpdateFriendNickname(myID, evt.Response.Nickname);
                    WorldManager.Instance._UI._FriendView.UpdateFriendNickname(myID, evt.Response.Nickname);

                    GarrisonSingleton<GuildManager>.Instance.UpdateMemberNickname(myID, evt.Response.Nickname);
                    WorldManager.Instance._UI._GuildView.UpdateMemberNickname(myID, evt.Response.Nickname);
                }
                // Field 7 carries online status and is the only field that also reaches the
                // notification view, with the same ID and flag.
                if (evt.Response.Exist(7)) {
                    GarrisonSingleton<FriendsManager>.Instance.UpdateFriendOnline(myID, evt.Response.IsOnline);
                    WorldManager.Instance._UI._FriendView.UpdateFriendOnlineStatus(myID, evt.Response.IsOnline);

                    GarrisonSingleton<GuildManager>.Instance.UpdateMemberOnline(myID, evt.Response.IsOnline);
                    WorldManager.Instance._UI._GuildView.UpdateMemberOnlineStatus(myID, evt.Response.IsOnline);

                    WorldManager.Instance._UI._NotificationView.InitOnOfflineNotification(myID, evt.Response.IsOnline);
                }
                if (evt.Response.Exist(8)) {
                    GarrisonSingleton<FriendsManager>.Instance.UpdateFriendAvatar(myID, evt.Response.Avatar);
                    WorldManager.Instance._UI._FriendView.UpdateFriendAvatar(myID, evt.Response.Avatar);
                    GarrisonSingleton<GuildManager>.Instance.UpdateMemberAvatar(myID, evt.Response.Avatar);
                    WorldManager.Instance._UI._GuildView.UpdateMemberAvatar(myID, evt.Response.Avatar);
                }
                // Tutorial completion is only logged; nothing is stored or displayed.
                if (evt.Response.Exist(9)) {
                    Debug.Log(evt.Response.TutorialComplete);
                }
                // Field 12 from a reply about another player is ignored; for the local player the
                // account switch happens before the profile view refreshes its Facebook display.
                if (isLocalPlayer && evt.Response.Exist(12)) {
                    Debug.Log("Facebook ID is " + evt.Response.Facebook);
                    UnitySingleton<SDKManager>.Instance.SwitchToFacebookAccount(evt.Response.Facebook);
                    WorldManager.Instance._UI._ProfileView.UpdateFacebookUI();
                }
            } else if (evt.ReturnCode == NMOperation.ProfileUpdate.ReturnCodes.UPDATE_FAILED) {
                // A failure reply lacking field 0 changes nothing and logs nothing.
                if (evt.Response.Exist(0)) {
                    int myID = evt.Response.PlayerID;
                    if (myID == 0) {
                        Debug.LogError("server error, invalid player id");
                        return;
                    }

                    // Failures naming another player leave local data untouched; only the local
                    // player's profile is rolled back, manager first, then view.
                    if (myID == NetworkManager.Instance.Client.MasterID) {
                        // Need to perform restore procedures
                        // to revert currently displayed information
                        GarrisonSingleton<ProfileManager>.Instance.RestoreProfileInfo();
                        WorldManager.Instance._UI._ProfileView.RestoreProfileViewStats();
                    }
                }
            } else if (evt.ReturnCode == NMOperation.ProfileUpdate.ReturnCodes.UPDATE_FAILED_FACEBOOK) {
                Debug.LogError("Failed Facebook Binding: " + evt.Response.Facebook);
                //Facebook ID already binded to another account 

                string title = LOC.TXT("__WARNING");
                string text = LOC.TXT("__SWITCHACCOUNT");
                UIMessageView.IconType icon = UIMessageView.IconType.Warning;

                // The first callback switches to the Facebook account from the reply and restarts
                // the game; the second is empty.
                List<UnityAction> callback = new List<UnityAction>();

                callback.Add(() => {
                    // The lambda captures evt, so the Facebook ID is read when the callback runs,
                    // not when the message is built.
                    UnitySingleton<SDKManager>.Instance.SwitchToFacebookAccount(evt.Response.Facebook);
                    GameFlow.RestartGame();
                });

                callback.Add(() => {
                    // do nothing. just close window
                });

                UIMessageView.Show(title, text, icon, false, callback);
            } else {
                // Any other return code is only logged, with no restore or message shown.
                Debug.LogErrorFormat("<color=maroon>RESPONSE: </color>failed update profile: {0}", evt.ReturnCode);
            }
        }
    }
}
