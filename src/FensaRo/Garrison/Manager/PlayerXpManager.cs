/*
 * Loads the player XP table from info_playerxp.json, decompressing it first when UseEncryption is
 * set. It derives the player's level and progress from the xp stored in ProfileManager's profile.
 * Each query sorts the rows by lvl and walks them, treating a row's xp as the total needed to
 * reach that level. Create keeps the instance only when Load succeeds.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using FensaRo;
using FensaRo.Garrison;
using static FensaRo.Garrison.Utils.MySqlSerialization;
using FensaRo.Garrison.Common;


namespace FensaRo.Garrison.Manager
{
	public class PlayerXpManager : GarrisonSingleton<PlayerXpManager>
	{
		List<PlayerXpInfo> m_xpLevels = new List<PlayerXpInfo>();

		public static PlayerXpManager Create( string path )
		{
			_this = new PlayerXpManager();
			if( !_this.Load( path ) )
			{
				Debug.LogError( "Failed to initialize PlayerXpManager" );
				_this = null;
			}
			return _this;
		}

		bool Load( string path )
		{
			if( !File.Exists( path ) )
			{
				Debug.LogErrorFormat( "Can't find data. Path '{0}'", path );
				return false;
			}
			try	
			{
				string text = GameSettings.Instance.UseEncryption ? FensaRo.Utils.NMCompress.Decompress( File.ReadAllBytes(path) ) : File.ReadAllText( path );

				Info_PlayerXP[] playerXp = JsonHelper.FromJson<Info_PlayerXP>( text );

				foreach( var xp in playerXp )
				{
					var newPlayerXpInfo = new PlayerXpInfo()
					{ 
						element = xp
					};

					m_xpLevels.Add( newPlayerXpInfo );
				}
			}
			catch( Exception e ) 
			{ 
				Debug.LogError( "Failed to load info_playerxp.json: " + e.Message );
				return false;
			}

			return true;
		}

		public int GetCurrentLevel()
		{
			int currentXp = GarrisonSingleton<ProfileManager>.Instance.Info.data.xp;
			return GetCurrentLevelFromXp( currentXp );
		}

		public int GetCurrentLevelFromXp( int currentXp )
		{
			// Starting at 1 means xp below every threshold, or an empty table, still gives level
			// 1. With thresholds of 0, 100 and 300 for levels 1, 2 and 3, xp 150 stops at the
			// third row and returns 2.
			int currentLevel = 1;
			var sortedPlayerXp = m_xpLevels.OrderBy( o => o.element.lvl ).ToList();
			for( int i = 0; i < sortedPlayerXp.Count; i++ )
			{
				if( currentXp < sortedPlayerXp[i].element.xp )
				{
					break;
				}
				currentLevel = sortedPlayerXp[i].element.lvl;
			}

			return currentLevel;
		}

		/// <summary>
		/// Returns the xp earned inside the current level. With the same table, 150 gives 150 - 100
		/// = 50. Past the last threshold, isMaxLevel stays true and the result is the width of the
		/// last level, so xp 400 gives 300 - 100 = 200.
		/// </summary>
		public int GetCurrentLevelXp()
		{
			int currentXp = GarrisonSingleton<ProfileManager>.Instance.Info.data.xp;
			bool isMaxLevel = true;
			int prevXP = 0;
			int nextXP = 0;
			var sortedPlayerXp = m_xpLevels.OrderBy( o => o.element.lvl ).ToList();
			for( int i = 0; i < sortedPlayerXp.Count; i++ )
			{
				if( currentXp < sortedPlayerXp[i].element.xp )
				{
					isMaxLevel = false;
					break;
				}
				prevXP = nextXP;
				nextXP = sortedPlayerXp[i].element.xp;

			}
			return isMaxLevel ? nextXP - prevXP : currentXp - nextXP;
		}

		/// <summary>
		/// Returns the width of the level the player is in, because the loop also records the
		/// threshold that stopped it. With the same table, xp 150 gives 300 - 100 = 200. At max
		/// level the last width is returned, and an empty table gives 0.
		/// </summary>
		public int GetNextLevelXp()
		{
			int currentXp = GarrisonSingleton<ProfileManager>.Instance.Info.data.xp;
			int prevXP = 0;
			int nextXP = 0;
			var sortedPlayerXp = m_xpLevels.OrderBy( o => o.element.lvl ).ToList();
			for( int i = 0; i < sortedPlayerXp.Count; i++ )
			{
				prevXP = nextXP;
				nextXP = sortedPlayerXp[i].element.xp;
				if( currentXp < sortedPlayerXp[i].element.xp )
				{
					break;
				}

			}
			return nextXP - prevXP;
		}
	}
}
