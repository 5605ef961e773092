/*
 * Keeps the friend list received from the server and lets callers query and update entries by
 * player id. Create replaces the singleton and stores the given list, or an empty list when the
 * server sent null. The list is kept by reference, so the caller's list and this manager share the
 * same entries. Each update method changes the first entry with the id in place, and logs a
 * warning and changes nothing when the id is absent.
 */
using FensaRo.Garrison.Data;
using FensaRo.Garrison.Common;
using System.Collections.Generic;
using static FensaRo.Garrison.Utils.MySqlSerialization;
using System;
using FensaRo.Garrison.Login;
using UnityEngine;

namespace FensaRo.Garrison.Manager
{
    public class FriendsManager : GarrisonSingleton<FriendsManager>
    {
        /// <summary>
        /// Set only by Load, to the server list or to a new empty list.
        /// </summary>
        private List<PlayerInfo> m_friends;

        public FriendsManager()
        {
           
        }

        /// <summary>
        /// Factory method creates a new FriendsManager and loads all necessary data
        /// </summary>
        /// <returns>Returns the new instance of FriendsManager</returns>
        public static FriendsManager Create(List<PlayerInfo> friendsInfo)
        {
            _this = new FriendsManager();
            // Unlike the file-based managers, Create cannot report failure and always returns the
            // new instance.
            _this.Load(friendsInfo);
            return _this;
        }

        /// <summary>
        /// Load a List of Friend Info sent from the server and store locally in this manager
        /// </summary>
        /// <param name="friendsInfo">Friend info sent from the server</param>
        private void Load(List<PlayerInfo> friendsInfo)
        {
            if (friendsInfo == null)
            {
                Debug.LogWarning("Recieved NULL friend info from server");
                m_friends = new List<PlayerInfo>();
            }
            else
            {
                Debug.Log("Server Friends List");
                // Each entry's id and friend type are logged before the list is stored.
                foreach (var f in friendsInfo)
                {
                    Debug.Log("ID: " + f.PlayerID.ToString() + " FriendType: " + f.FriendType);
                }
                m_friends = friendsInfo;
            }
        }

        public List<PlayerInfo> GetFriends()
        {
            return m_friends;
        }

        public PlayerInfo GetFriendByPlayerID(int id)
        {
            // Returns the first entry with that id, or null.
            return m_friends.Find(o => o.PlayerID == id);
        }

        public List<PlayerInfo> GetFriendsByType(FriendTypes friendType)
        {
            // FriendType is stored as an int, so the enum is cast for the comparison.
            return m_friends.FindAll(o => o.FriendType == (int)friendType);
        }

        public List<PlayerInfo> GetFriendsByGuildRank(int guildRank)
        {
            return m_friends.FindAll(o => o.GuildRank == guildRank);
        }

        public List<PlayerInfo> GetFriendsByOnlineStatus(bool online)
        {
            return m_friends.FindAll(o => o.Online == online);
        }

        public List<PlayerInfo> GetFriendsByGender(Gender gender)
        {
            // Gender.Male matches entries with Male true, and any other Gender value matches
            // entries with Male false.
            return m_friends.FindAll(o => o.Male == ((int)gender == (int)Gender.Male ? true : false));
        }

        public DateTime ConvertToDateTime(long actionDate)
        {
            // Reads actionDate as a value produced by DateTime.ToBinary, which packs ticks and
            // kind into one long.
            return DateTime.FromBinary(actionDate);
        }

        public void AddFriend(PlayerInfo playerInfo)
        {
            // Duplicate ids are refused with a warning, so additions through this method keep each
            // player id at most once.
            if(GetFriendByPlayerID(playerInfo.PlayerID) != null)
            {
                Debug.LogWarning("[AddFriend] Friend's player id: " + playerInfo.PlayerID + " already exists in FriendsManager!");
            }
            else {
                m_friends.Add(playerInfo);
            }
        }

        public void ChangeFriendType(PlayerInfo playerInfo)
        {
            PlayerInfo friend = GetFriendByPlayerID(playerInfo.PlayerID);
            if (friend == null)
            {
                Debug.LogWarning("[ChangeFriendType] Friend's player id: " + playerInfo.PlayerID + " does NOT exist in FriendsManager!");
            }
            else
            {
                // Only FriendType is copied from the incoming object, and its other fields are
                // ignored.
                friend.FriendType = playerInfo.FriendType;
            }
        }

        public void UpdateFriendNickname(int playerId, string nickname)
        {
            PlayerInfo friend = GetFriendByPlayerID(playerId);
            if (friend == null)
            {
                Debug.LogWarning("[UpdateFriendNickname] Friend's player id: " + playerId + " does NOT exist in FriendsManager!");
            }
            else
            {
                friend.Nickname = nickname;
            }
        }

        public void UpdateFriendOnline(int playerId, bool isOnline)
        {
            PlayerInfo friend = GetFriendByPlayerID(playerId);
            if (friend == null)
            {
                Debug.LogWarning("[UpdateFriendOnline] Friend's player id: " + playerId + " does NOT exist in FriendsManager!");
            }
            else
            {
                friend.Online = isOnline;
            }
        }

        public void UpdateFriendAvatar(int playerId, int avatar)
        {
            PlayerInfo friend = GetFriendByPlayerID(playerId);
            if (friend == null)
            {
                Debug.LogWarning("[UpdateFriendAvatar] Friend's player id: " + playerId + " does NOT exist in FriendsManager!");
            }
            else
            {
                friend.Avatar = avatar;
            }
        }

        public bool IsPlayerRealFriend(int playerId)
        {
            PlayerInfo friend = GetFriendByPlayerID(playerId);
            if (friend == null)
            {
                return false;
            }
            // An entry that exists but has any other friend type also returns false.
            return friend.FriendType == (int)FriendTypes.Friend;
        }
    }
}
