/*
 * Applies a server reply to a friend action. The first populated field of the response picks one
 * branch, which updates the FriendsManager cache and then the friend, notification and world
 * views. In each branch the manager is updated before the views, so views that read from it see
 * the new state. Search and suggestion results only reach the friend view, and a non-OK return
 * code is only logged.
 */
using UnityEngine;
using FensaRo.Utils;
using FensaRo.Garrison.LanvoFen;
using FensaRo.Garrison.Common;
using System.Collections.Generic;
using FensaRo.Garrison.Utils;
using FensaRo.Garrison.World;
using FensaRo.Garrison.Manager;

namespace FensaRo.Garrison.Network.ResponseHandlers
{
    public class OnFriendActionHandler
    {
        public static void HandleEvent(NMOperation.FriendAction evt) {
			
			if (evt.ReturnCode == ReturnCode.OK)
			{
				// The branches form an else-if chain, so if a reply filled several fields only the
				// first in this order is applied: add, being added, remove, accept, being
				// accepted, ignore, then search or suggest.
				if (evt.Response.AddFriend != null)
				{
					Debug.Log ("Server: Friend added! ID: " + evt.Response.AddFriend.PlayerID.ToString () + " FriendType: " + evt.Response.AddFriend.FriendType.ToString ());
                    // ServerAddFriend gets true here and false in the BeingAddedBy branch; that
                    // flag is the only difference in how the two branches add the entry.
                    FriendsManager.Instance.AddFriend(evt.Response.AddFriend);
                    WorldManager.Instance._UI._FriendView.ServerAddFriend (evt.Response.AddFriend, true);
				}
				else if (evt.Response.BeingAddedBy != null)
				{
					// An incoming request also raises a request notification, marks the friend's
					// chat with a one-character tag and refreshes the world view's notifications.
					Debug.Log ("Server: Being Added by Friend! ID: " + evt.Response.BeingAddedBy.PlayerID.ToString () + " FriendType: " + evt.Response.BeingAddedBy.FriendType.ToString ());
                    FriendsManager.Instance.AddFriend(evt.Response.BeingAddedBy);
                    WorldManager.Instance._UI._FriendView.ServerAddFriend (evt.Response.BeingAddedBy, false);
                    WorldManager.Instance._UI._NotificationView.InitRequestNotification(evt.Response.BeingAddedBy);
                    WorldManager.Instance._UI._FriendView.ChatResponse(evt.Response.BeingAddedBy, '\x05'.ToString());//Show New Request Tag
                    WorldManager.Instance._UI._WorldView.UpdateNotifications();
				}
				else if (evt.Response.RemoveFriend != null)
				{
					Debug.Log ("Server: Friend Removed! ID: " + evt.Response.RemoveFriend.PlayerID.ToString () + " FriendType: " + evt.Response.RemoveFriend.FriendType.ToString ());
                    // Removal, like accept and ignore, updates the existing entry through
                    // ChangeFriendType with the type the server sent, rather than adding a new
                    // one.
                    FriendsManager.Instance.ChangeFriendType(evt.Response.RemoveFriend);
                    WorldManager.Instance._UI._FriendView.ServerRemoveFriend (evt.Response.RemoveFriend);
                    WorldManager.Instance._UI._FriendView.DeleteChatNotification(evt.Response.RemoveFriend);
                    WorldManager.Instance._UI._WorldView.UpdateNotifications();
				}
				else if (evt.Response.AcceptFriend != null)
				{
					Debug.Log ("Server: Friend Accepted! ID: " + evt.Response.AcceptFriend.PlayerID.ToString () + " FriendType: " + evt.Response.AcceptFriend.FriendType.ToString ());
                    FriendsManager.Instance.ChangeFriendType(evt.Response.AcceptFriend);
				    // The chat file is cleared before the view switches the entry to accepted.
				    WorldManager.Instance._UI._FriendView.ClearFriendChatFile(evt.Response.AcceptFriend);
                    WorldManager.Instance._UI._FriendView.ServerAcceptFriendRequest (evt.Response.AcceptFriend);
				    WorldManager.Instance._UI._WorldView.UpdateNotifications();
				}
				else if (evt.Response.BeingAcceptedBy != null)
				{
					// Unlike the AcceptFriend branch, this branch clears no chat file and does not
					// refresh world notifications.
					Debug.Log ("Server: Accepted by Friend! ID: " + evt.Response.BeingAcceptedBy.PlayerID.ToString () + " FriendType: " + evt.Response.BeingAcceptedBy.FriendType.ToString ());
                    FriendsManager.Instance.ChangeFriendType(evt.Response.BeingAcceptedBy);
                    WorldManager.Instance._UI._FriendView.ServerAcceptFriendRequest (evt.Response.BeingAcceptedBy);
				}
				else if (evt.Response.IgnoreFriend != null)
				{
					Debug.Log ("Server: Friend Ignored! ID: " + evt.Response.IgnoreFriend.PlayerID.ToString () + " FriendType: " + evt.Response.IgnoreFriend.FriendType.ToString ());
                    FriendsManager.Instance.ChangeFriendType(evt.Response.IgnoreFriend);
					// Here the view is updated before the chat file is cleared, the reverse of the
					// accept branch.
					WorldManager.Instance._UI._FriendView.ServerIgnoreFriendRequest (evt.Response.IgnoreFriend);
                    WorldManager.Instance._UI._FriendView.ClearFriendChatFile(evt.Response.IgnoreFriend);
                    WorldManager.Instance._UI._WorldView.UpdateNotifications();
				}
				else if (evt.Response.SearchResult != null || evt.Response.SuggestList != null)
				{
					// Search and suggestion can arrive in the same reply and both are shown; a
					// search result is passed on even when it is empty.
					if (evt.Response.SearchResult != null)
					{
						Debug.Log ("Server: Search Results!");
						WorldManager.Instance._UI._FriendView.ServerSearchFriend (evt.Response.SearchResult);
					}

					// An empty suggestion list is not passed to the view.
					if (evt.Response.SuggestList != null && evt.Response.SuggestList.Count > 0)
					{
						Debug.Log ("Server: Suggested List!");
						WorldManager.Instance._UI._FriendView.ServerSuggestFriend (evt.Response.SuggestList);
					}
				}
				else
				{
					// Reached when an OK reply has none of the known fields set.
					Debug.LogError("<color=maroon>RESPONSE: </color>invalid response");
				}
			}
			else
			{
				// Every return code, including FAILED and INVALID_PARAMETER, ends in break, so a
				// failure is only logged.
				Debug.LogErrorFormat("<color=maroon>RESPONSE: </color>failed FriendAction: {0}", evt.ReturnCode);
				switch (evt.ReturnCode) {
				case ReturnCode.FAILED:
					break;
				case ReturnCode.INVALID_PARAMETER:
					break;
				default:
					break;
				}
			}
        }
    }
}
