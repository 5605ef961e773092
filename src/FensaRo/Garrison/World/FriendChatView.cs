using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Data;
using FensaRo.Garrison.Manager;

namespace FensaRo.Garrison.World
{
    /// <summary>
    /// The friend view's chat panel: one private channel per friend, keyed by the friend's player
    /// id and saved under the friends' chat history folder. A friend request arrives as a line
    /// holding only REQUEST_TAG.
    /// </summary>
    public class FriendChatView : ChatView
    {
        [Header("Chat Partner")]
        public Image ChatPlayerAvatar;
        public AvatarImageObject AvatarArt;

        PlayerInfo _chatPlayer;

        protected override string SaveFolder
        {
            get { return CONST.CHAT_HISTORY_FRIENDS_ROOT; }
        }

        public void SetChatPlayer(PlayerInfo player)
        {
            _chatPlayer = player;
            ShowChannel(player.PlayerID, player.Nickname);
            UpdateAvatar(player.PlayerID, player.Avatar);
        }

        public void UpdateAvatar(int playerID, int avatar)
        {
            if (_chatPlayer != null && _chatPlayer.PlayerID == playerID)
                ChatPlayerAvatar.sprite = AvatarArt.FindSpriteByID(avatar);
        }

        /// <summary>
        /// A message from a friend (or a request from a player). When it is not on screen, the
        /// friend view shows its unread badge.
        /// </summary>
        public void SendChatMessageResponse(PlayerInfo friend, string text)
        {
            string line = text == REQUEST_TAG.ToString()
                ? REQUEST_TAG + friend.Nickname + ": " + LOC.TXT("__RECEIVEDFRIENDREQUEST")
                : friend.Nickname + ": " + text;

            if (!AddLine(friend.PlayerID, line))
                WorldManager.Instance._UI._FriendView.ShowChatNotificationUI(friend);
        }

        /// <summary>
        /// The server's echo of a message this player sent to the friend on screen.
        /// </summary>
        public void SendChatMessageResponseSelf(string text)
        {
            if (_chatPlayer == null)
                return;
            AddLine(_chatPlayer.PlayerID, GarrisonSingleton<ProfileManager>.Instance.Info.data.nickname + ": " + text);
        }

        public void WriteFriendChatReadPointerIntoLocalSave(PlayerInfo friend)
        {
            MarkRead(friend.PlayerID);
        }

        public void ClearFriendChatFile(PlayerInfo friend)
        {
            ClearChatTag(friend.PlayerID);
        }

        /// <summary>
        /// The ids of the friends whose saved chats hold unread lines.
        /// </summary>
        public List<int> LoadUnreadFriendChat()
        {
            return LoadUnreadChannels();
        }

        public void RemoveAllFriendRequestsFromChatLogs()
        {
            RemoveLines(line => line.Length > 0 && line[0] == REQUEST_TAG);
        }
    }
}
