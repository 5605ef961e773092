/*
 * Holds the current player's guild as one GuildInfo and answers queries and applies edits against
 * its member list. Create stores a new manager in _this and loads the guild. Later calls read or
 * change that same Members list in place, so changes are visible through every reference to it. A
 * null guild means no guild: queries return zero, null or an empty list, and member edits log a
 * warning and change nothing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using FensaRo.Garrison.Data;
using FensaRo.Garrison.Common;

namespace FensaRo.Garrison.Manager
{
	public class GuildManager : GarrisonSingleton<GuildManager>
	{
		GuildInfo m_guild;

		public GuildManager() : base() { }

		public static GuildManager Create(GuildInfo guildInfo)
		{
			_this = new GuildManager();
			_this.LoadGuildInfo(guildInfo);
			return _this;
		}

		public void LoadGuildInfo(GuildInfo guildInfo)
		{
			this.m_guild = guildInfo;

			// A missing own entry only logs a warning, and the guild is kept either way;
			// ProfileManager.Instance must be ready before a non-null guild is loaded.
			if( m_guild != null )
			{
				int myId = ProfileManager.Instance.MasterId;
				PlayerInfo myInfo = this.m_guild.Members.Find( o => o.PlayerID == myId );

				if( myInfo == null )
					Debug.LogWarning("My PlayerInfo is NOT in my guild's members list!");
			}
		}

		public GuildInfo GetGuildInfo()
		{
			return this.m_guild;
		}

		public int GetMemberCount()
		{
			return this.m_guild == null ? 0 : this.m_guild.Members.Count;
		}

		public PlayerInfo GetMaster()
		{
			// The master is the first member whose GuildRank is 1, or null if none has it.
			return this.m_guild == null ? null : this.m_guild.Members.Find( o => o.GuildRank == 1 );
		}

		public PlayerInfo GetMember(int id)
		{
			return this.m_guild == null ? null : this.m_guild.Members.Find( o => o.PlayerID == id );
		}

		public List<PlayerInfo> GetMembers()
		{
			// With no guild, a fresh empty list is returned, so adding to it changes nothing;
			// otherwise the guild's own list is returned.
			return this.m_guild == null ? new List<PlayerInfo>() : this.m_guild.Members;
		}

		public void AddMember(PlayerInfo player)
		{
			// With no guild, GetMember returns null, so the guild check below reports that case
			// instead of a duplicate.
			PlayerInfo info = GetMember( player.PlayerID );

			if( info != null )
			{
				Debug.LogWarning("[AddMember] Player id: " + player.PlayerID + " already exists in the guild.");
				return;
			}

			if( m_guild == null )
			{
				Debug.LogWarning("[AddMember] Guild does NOT exist.");
				return;
			}

			
			this.m_guild.Members.Add( player );
		}

		public void RemoveMember(int playerId)
		{
			PlayerInfo info = GetMember( playerId );

			if( info == null )
			{
				Debug.LogWarning("[RemoveMember] Player id: " + playerId + " does NOT exist in the guild.");
				return;
			}

			this.m_guild.Members.Remove( info );
		}

		public void LeaveGuild()
		{
			this.m_guild = null;
		}

		public bool IsInGuild()
		{
			return this.m_guild != null;
		}

		/// <summary>
		/// Values are flat id and rank pairs, e.g. {7, 2, 9, 3} sets player 7 to rank 2 and player
		/// 9 to rank 3.
		/// </summary>
		public void UpdateGuildRank(int[] values)
		{
			for( int i = 0; i < values.Length; i = i + 2 )
			{
				// An odd length stops at the last id, after earlier pairs were applied: {7, 2, 9}
				// updates 7, then warns about 9.
				if( i == values.Length - 1 )
				{
					// Invalid since they come in a group of 2.
					Debug.LogWarning("Missing guild rank for player id: " + values[i]);
					return;
				}

				int playerId = values[i];
				int newRank = values[i+1];

				PlayerInfo info = GetMember( playerId );

				if( info == null )
				{
					Debug.LogWarning("[UpdateGuildRank] Player id: " + playerId + " does NOT exist in the guild.");

					continue;
				}

				// An unknown player or undefined rank skips only that pair.
				if( !Enum.IsDefined( typeof(Utils.MySqlSerialization.GuildRank), newRank ) )
				{
					Debug.LogWarning("[UpdateGuildRank] GuildRank: " + newRank + " is NOT defined in MySqlSerialization.GuildRank.");

					continue;
				}

				// NOTE: Modifying List directly since PlayerInfo is a reference.
				info.GuildRank = newRank;
			}
		}

		public void UpdateMemberNickname(int playerId, string nickname)
		{
			PlayerInfo info = GetMember( playerId );

			if( info == null )
				Debug.LogWarning("[UpdateMemberNickname] Player id: " + playerId + " does NOT exist in the guild.");
			else
			{
				// NOTE: Modifying List directly since PlayerInfo is a reference.
				info.Nickname = nickname;
			}
		}

		public void UpdateMemberOnline(int playerId, bool isOnline)
		{
			PlayerInfo info = GetMember( playerId );
			if( info == null )
				Debug.LogWarning("[UpdateMemberOnline] Player id: " + playerId + " does NOT exist in the guild.");
			else
			{
				// NOTE: Modifying List directly since PlayerInfo is a reference.
				info.Online = isOnline;
			}
		}

		public void UpdateMemberAvatar(int playerId, int avatar)
		{
			PlayerInfo info = GetMember( playerId );
			if( info == null )
				Debug.LogWarning("[UpdateMemberAvatar] Player id: " + playerId + " does NOT exist in the guild.");
			else
			{
				// NOTE: Modifying List directly since PlayerInfo is a reference.
				info.Avatar = avatar;
			}
		}
	}
}
