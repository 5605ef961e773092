/*
 * Reads lock box loot tables from one JSON file when the singleton is created, and loot sets from
 * a second file on a separate call, wrapping each row and keeping the rows in lists in file order.
 * Lookups scan these lists in order and return the first row whose id matches, or null. A table's
 * setid string points to loot sets, so LoadLootSet must run before GetAllLootSetFromLootTable;
 * until then every entry it returns is null. The siege query also depends on the RewardManager
 * singleton.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.IO;
using FensaRo;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Manager;
using FensaRo.Garrison.Data;
using static FensaRo.Garrison.Utils.MySqlSerialization;

namespace FensaRo.Garrison.Manager
{
	public class LootTableManager : GarrisonSingleton<LootTableManager> 
	{
		/// <summary>
		/// Filled once by Load; lookups by lockboxid see only the first row when ids repeat.
		/// </summary>
		List<LootTableInfo> m_lootTables = new List<LootTableInfo>();
		/// <summary>
		/// Empty until LoadLootSet is called; set lookups return null before then.
		/// </summary>
		List<LootSetInfo> m_lootSet = new List<LootSetInfo>();

		/// <summary>
		/// The singleton is assigned before loading. If Load fails it is reset to null and null is
		/// returned, so callers must check the result.
		/// </summary>
		public static LootTableManager Create( string path )
		{
			_this = new LootTableManager();
			if( !_this.Load( path ))
			{
				Debug.LogError( "Failed to initialize LootTableManager" );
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

				Info_LootTable[] lootTable = JsonHelper.FromJson<Info_LootTable>( text );

				foreach( var loot in lootTable )
				{
					var newLootTable = new LootTableInfo()
					{ 
						element = loot
					};

					m_lootTables.Add( newLootTable );
				}
			}
			catch( Exception e ) 
			{ 
				Debug.LogError( "Failed to load info_lootTable.json: " + e.Message );
				return false;
			}

			return true;
		}

		/// <summary>
		/// Each call appends to m_lootSet, so loading twice duplicates sets; Find then returns the
		/// earlier copy.
		/// </summary>
		public  bool LoadLootSet( string path )
		{
			if( !File.Exists( path ) )
			{
				Debug.LogErrorFormat( "Can't find data. Path '{0}'", path );
				return false;
			}
			try	
			{
				string text = GameSettings.Instance.UseEncryption ? FensaRo.Utils.NMCompress.Decompress( File.ReadAllBytes(path) ) : File.ReadAllText( path );

				Info_LootSet[] loot = JsonHelper.FromJson<Info_LootSet>( text );

				foreach( var loots in loot )
				{
					var newLootTable = new LootSetInfo()
					{ 
						element = loots
					};

					m_lootSet.Add( newLootTable );
				}
			}
			catch( Exception e ) 
			{ 
				Debug.LogError( "Failed to load info_lootTable.json: " + e.Message );
				return false;
			}
			return true;
		}

		/// <summary>
		/// Returns the first table whose lockboxid equals the argument, or null when none matches.
		/// </summary>
		public LootTableInfo GetLootTableFromID( int lockBoxID )
		{
			return m_lootTables.Find( x => x.element.lockboxid == lockBoxID );
		}

		public LootSetInfo GetLootSetFromID( int setID )
		{
			return m_lootSet.Find( x => x.element.setid == setID );
		}


		public List<LootSetInfo> GetAllLootSetFromLootTable( LootTableInfo lootTable )
		{
			 List<LootSetInfo> lootSetInfo = new List<LootSetInfo>();

			// setid is a ';'-separated list, e.g. "3;7" gives sets 3 and 7. An empty or
			// non-numeric part, such as after a trailing ';', makes int.Parse throw.
			string[] setIDs = lootTable.element.setid.Split( ';' );

			for( int i = 0; i < setIDs.Length; i++ )
			{
				LootSetInfo lootSet = GetLootSetFromID( int.Parse( setIDs[i] ) );
				// An id with no matching set adds null to the result.
				lootSetInfo.Add( lootSet );
			}
			return lootSetInfo;
		}

		/// <summary>
		/// Builds a new list on each call, so sorting it leaves m_lootTables in file order.
		/// </summary>
		public List<LootTableInfo> GetSortedSiegeModeLootTables()
		{
			var siegeLootTables = new List<LootTableInfo>();
			// The RewardManager singleton must exist before this call.
			siegeLootTables = m_lootTables.FindAll( x => GarrisonSingleton<RewardManager>.Instance.IsLootFromSiegeMode( x.element.lockboxid )  );
			// Ascending by lockboxid.
			siegeLootTables.Sort( ( x, y ) => x.element.lockboxid.CompareTo( y.element.lockboxid ) );

			return siegeLootTables;
		}
	}
}
