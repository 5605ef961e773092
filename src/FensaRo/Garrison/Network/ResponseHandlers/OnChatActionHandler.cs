/*
 * Routes a successful ChatAction response to the world UI by message type. For private, guild and
 * guild-private messages, a sender ID equal to the local MasterId is treated as the player's own
 * message and echoed with ChatResponseSelf. Any other sender must first be found among friends or
 * guild members. Every UI update requires the current stage to be WORLD, so chat that arrives in
 * another stage is shown nowhere. Lobby messages need no lookup and are prefixed with the sender's
 * name; unknown types reach the default case and are ignored.
 */
using UnityEngine;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.LanvoFen;
using FensaRo.Garrison.Manager;
using FensaRo.Garrison.World;
using FensaRo.Garrison.Data;
using static FensaRo.Garrison.Utils.MySqlSerialization;

namespace FensaRo.Garrison.Network.ResponseHandlers
{
	public class OnChatActionHandler
	{
		public OnChatActionHandler()
		{
		}

		public static void HandleEvent ( NMOperation.ChatAction evt )
		{
			if (evt.ReturnCode == 0)
			{
				switch (evt.Response.MessageType)
				{
				case NMOperation.ChatAction.MessageType.Private:
					if (evt.Response.From == ProfileManager.Instance.MasterId)
					{
						if(GameFlow.Instance.CurrentStage == OverallStage.WORLD)
							WorldManager.Instance._UI._FriendView.ChatResponseSelf( evt.Response.Message );
					}
					else
					{
						PlayerInfo player = FriendsManager.Instance.GetFriendByPlayerID(evt.Response.From);
						// A private message from someone else is shown only if the sender is in
						// the friends list with FriendType equal to Friend. Another friend type, a
						// missing entry or a stage other than WORLD all end in the warning and
						// return.
						if(player != null && player.FriendType == (int)FriendTypes.Friend && GameFlow.Instance.CurrentStage == OverallStage.WORLD)
						{
							WorldManager.Instance._UI._FriendView.ChatResponse(player, evt.Response.Message);
							// After a message from someone else is added, the world view's
							// notifications are refreshed; self echoes skip this step.
							WorldManager.Instance._UI._WorldView.UpdateNotifications();
						}
						else
						{
							Debug.LogWarning("No friend and guild chat found!");
							return ;
						}
					}
					break;
					
				case NMOperation.ChatAction.MessageType.Guild:
					if (evt.Response.From == ProfileManager.Instance.MasterId)
					{
						if(GameFlow.Instance.CurrentStage == OverallStage.WORLD)
							WorldManager.Instance._UI._GuildView.ChatResponseSelf( false, evt.Response.Message );
					}
					else
					{
						// Guild chat senders are looked up by player ID among guild members; no
						// friend-type check applies here.
						PlayerInfo player = GuildManager.Instance.GetMember(evt.Response.From);
						if(player != null && GameFlow.Instance.CurrentStage == OverallStage.WORLD)
						{
							WorldManager.Instance._UI._GuildView.ChatResponse(false, player, evt.Response.Message);
							WorldManager.Instance._UI._WorldView.UpdateNotifications();
						}
						else
						{
							Debug.LogError("No friend and guild chat found!");
							return ;
						}
					}
					break;
				// A guild chat request passes true as the first argument; the echo of your own
				// message goes to the member's channel on screen.
				case NMOperation.ChatAction.MessageType.GuildPrivate:
					if (evt.Response.From == ProfileManager.Instance.MasterId)
					{
						if (GameFlow.Instance.CurrentStage == OverallStage.WORLD)
							WorldManager.Instance._UI._GuildView.ChatResponseSelf(true, evt.Response.Message);
						// The self case leaves the switch here, so the member lookup below runs
						// only for other senders.
						break;
					}
					PlayerInfo player2 = GuildManager.Instance.GetMember(evt.Response.From);
					if(player2 != null&& GameFlow.Instance.CurrentStage == OverallStage.WORLD)
					{
						WorldManager.Instance._UI._GuildView.ChatResponse(true, player2, evt.Response.Message);
						WorldManager.Instance._UI._WorldView.UpdateNotifications();
					}
					else
					{
						Debug.LogError("Can not find guild member!");
						return ;
					}
					break;
				// The world chat: everyone online, shown with the sender's name.
				case NMOperation.ChatAction.MessageType.Lobby:
					if (GameFlow.Instance.CurrentStage == OverallStage.WORLD)
						WorldManager.Instance._UI._WorldView.ChatView.AddLine(ChatView.GENERAL_CHANNEL, evt.Response.Name + ": " + evt.Response.Message);
					break;
				default:
					break;
				}
			}
			else
			{
				Debug.LogErrorFormat("<color=maroon>RESPONSE: </color>failed ChatAction: {0}", evt.ReturnCode);
			}
		}
	}
}
