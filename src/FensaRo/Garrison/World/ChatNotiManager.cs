using System;
using System.Collections.Generic;
using FensaRo.Garrison.Data;
using FensaRo.Garrison.Manager;
using static FensaRo.Garrison.Utils.MySqlSerialization;

namespace FensaRo.Garrison.World
{
    /// <summary>
    /// Keeps which chats hold unread messages: friend chats by the friend's id, guild chats by
    /// channel (GENERAL_CHANNEL for the guild's general chat, otherwise the member's id). Each
    /// change calls the bound notification handler so badges can refresh; reading a friend chat
    /// also calls the read handler with the friend's id.
    /// </summary>
    public class ChatNotiManager
    {
        public const int GENERAL_CHANNEL = 0;

        readonly HashSet<int> _unreadFriendChats = new HashSet<int>();
        readonly HashSet<int> _unreadGuildChannels = new HashSet<int>();

        Action _friendNotiHandler;
        Action<int> _friendChatReadHandler;
        Action _guildNotiHandler;

        #region Friend chats
        public void BindFriendNotiHandler(Action handler)
        {
            _friendNotiHandler = handler;
        }

        public void BindFriendChatReadHandler(Action<int> handler)
        {
            _friendChatReadHandler = handler;
        }

        public void FriendWantsToChat(int friendPlayerID)
        {
            _unreadFriendChats.Add(friendPlayerID);
            _friendNotiHandler?.Invoke();
        }

        public void IReadFriendChat(int friendPlayerID)
        {
            _unreadFriendChats.Remove(friendPlayerID);
            _friendChatReadHandler?.Invoke(friendPlayerID);
            _friendNotiHandler?.Invoke();
        }

        public bool IsFriendChatUnread(int friendPlayerID)
        {
            return _unreadFriendChats.Contains(friendPlayerID);
        }

        public bool IsAnyFriendChatUnread()
        {
            return _unreadFriendChats.Count > 0;
        }

        /// <summary>
        /// True when an unread chat comes from a player who is not (yet) a friend, which is how
        /// a friend request shows up in the chat logs.
        /// </summary>
        public bool IsAnyFriendRequestUnread()
        {
            foreach (int id in _unreadFriendChats)
            {
                if (IsFriendRequest(id))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Marks the friends whose saved chats hold unread messages. Requests are left out once
        /// the player has seen the request panel.
        /// </summary>
        public void LoadFriendUnreadMsg(bool seenFriendRequests, List<int> unreadFriendIDs)
        {
            foreach (int id in unreadFriendIDs)
            {
                if (seenFriendRequests && IsFriendRequest(id))
                    continue;
                _unreadFriendChats.Add(id);
            }
            _friendNotiHandler?.Invoke();
        }

        static bool IsFriendRequest(int playerID)
        {
            PlayerInfo player = FriendsManager.Instance.GetFriendByPlayerID(playerID);
            return player != null && player.FriendType != (int)FriendTypes.Friend;
        }
        #endregion

        #region Guild chats
        public void BindGuildNotiHandler(Action handler)
        {
            _guildNotiHandler = handler;
        }

        public void GuildWantsToChat(int channel)
        {
            _unreadGuildChannels.Add(channel);
            _guildNotiHandler?.Invoke();
        }

        public void IReadGuildChat(int channel)
        {
            _unreadGuildChannels.Remove(channel);
            _guildNotiHandler?.Invoke();
        }

        public bool IsGuildChatUnread(int channel)
        {
            return _unreadGuildChannels.Contains(channel);
        }

        public bool IsGuildGeneralChatUnread()
        {
            return _unreadGuildChannels.Contains(GENERAL_CHANNEL);
        }

        public bool IsAnyGuildMemberChatUnread()
        {
            foreach (int channel in _unreadGuildChannels)
            {
                if (channel != GENERAL_CHANNEL)
                    return true;
            }
            return false;
        }

        public void LoadGuildUnreadMsg(List<int> unreadChannels)
        {
            foreach (int channel in unreadChannels)
                _unreadGuildChannels.Add(channel);
            _guildNotiHandler?.Invoke();
        }

        public void ClearGuildChats()
        {
            _unreadGuildChannels.Clear();
            _guildNotiHandler?.Invoke();
        }
        #endregion
    }
}
