/*
 * Applies a server reply to a guild action. The screen block is lifted first, then the first
 * matching response field picks one branch, which updates GuildManager and the guild and world
 * views. Branches cover another member joining or leaving, the local player leaving or joining,
 * rank changes, and suggestion or search lists, which go to the view alone. A failed return code
 * is only logged.
 */
using UnityEngine;
using FensaRo.Utils;
using FensaRo.Garrison.LanvoFen;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Utils;
using FensaRo.Garrison.World;
using FensaRo.Garrison.Manager;

namespace FensaRo.Garrison.Network.ResponseHandlers
{
    public class OnGuildActionHandler
    {
        public static void HandleEvent(NMOperation.GuildAction evt) {
			
			//force unblock messageview
			UIMessageView.ToggleBlockScreen(false);

			// The block is lifted before this check, so the screen is freed even when the action
			// failed.
			if (evt.ReturnCode == ReturnCode.OK)
			{
				//Should Receive
				if (evt.Response.OneJoinedGuild != null)
				{
					GuildManager.Instance.AddMember(evt.Response.OneJoinedGuild);
					WorldManager.Instance._UI._GuildView.Guild_AcceptJoinRequest (evt.Response.OneJoinedGuild);
					WorldManager.Instance._UI._GuildView.NewMemberJoinNotification (evt.Response.OneJoinedGuild);
					WorldManager.Instance._UI._WorldView.UpdateNotifications ();
				}
				else if (evt.Response.Exist(EventResponseFields.LeftGuild))//Should Receive
				{
                    // The member is removed from the manager before the view drops them and clears
                    // their chat notification and chat tag.
                    GuildManager.Instance.RemoveMember(evt.Response.OneLeftGuild);
					WorldManager.Instance._UI._GuildView.Guild_LeaveGuild (evt.Response.OneLeftGuild);
					WorldManager.Instance._UI._GuildView.DeleteChatNotification (evt.Response.OneLeftGuild);
					WorldManager.Instance._UI._GuildView.GuildChat.ClearChatTag (evt.Response.OneLeftGuild);
					WorldManager.Instance._UI._WorldView.UpdateNotifications ();
				}
				else if (evt.Response.Exist(EventResponseFields.MeLeftGuild))//Should Not Receive
				{
					// The field can exist with a false value; that case is logged as an error and
					// nothing is changed.
					if (evt.Response.MeLeftGuild) {
						// Local guild chat is wiped before GuildManager leaves; DeleteGuild only
						// decides which message the view shows.
						WorldManager.Instance._UI._GuildView.GuildChat.CleanGuildChatLocalSave ();
                        GuildManager.Instance.LeaveGuild();
						WorldManager.Instance._UI._WorldView.UpdateNotifications ();

                        if (evt.Response.DeleteGuild)
                        {
                            WorldManager.Instance._UI._GuildView.Player_GuildDeleted();
                        }
                        else
                        {
                            WorldManager.Instance._UI._GuildView.Player_LeaveGuild();
                        }
					} else {
						Debug.LogError ("Can not leave guild!");
					}
				}
				else if (evt.Response.MeJoinedGuild != null)//Should Not Receive
				{
					// A joined guild with exactly one member counts as newly created:
					// Members.Count 1 shows the create response and logs create_guild_success,
					// while a count of 5 logs join_guild.
					if (evt.Response.MeJoinedGuild.Members.Count == 1) {
						WorldManager.Instance._UI._GuildView.CreateGuildResponse ();
						SDKManager.Instance.UnityAnalyticsSDK.EngagementAnalytics(UnityAnalyticsHelper.Analytics_Engagement.create_guild_success);
					} else {
						SDKManager.Instance.UnityAnalyticsSDK.EngagementAnalytics(UnityAnalyticsHelper.Analytics_Engagement.join_guild);
					}

                    // Guild info is loaded into the manager before the view accepts the join.
                    GuildManager.Instance.LoadGuildInfo(evt.Response.MeJoinedGuild);
					WorldManager.Instance._UI._GuildView.Player_AcceptGuildRequest (evt.Response.MeJoinedGuild);

				}
				else if (evt.Response.OnChangeRank != null)
				{
                    GuildManager.Instance.UpdateGuildRank(evt.Response.OnChangeRank);
					WorldManager.Instance._UI._GuildView.Guild_UpdatePlayerRank (evt.Response.OnChangeRank);
				}
				else if (evt.Response.OnSuggestList != null)
				{
					// Suggestion and search lists go straight to the view without touching
					// GuildManager.
					WorldManager.Instance._UI._GuildView.ServerSuggestGuild (evt.Response.OnSuggestList);
				}
				else if (evt.Response.OnSearchResult != null)
				{
					WorldManager.Instance._UI._GuildView.ServerSearchGuild (evt.Response.OnSearchResult);
				}
				else
				{
					Debug.LogError("<color=maroon>RESPONSE: </color>unknown guild action");
				}
			}
			else
			{
				Debug.LogErrorFormat("<color=maroon>RESPONSE: </color>failed GuildAction: {0}", evt.ReturnCode);
			}
        }
    }
}
