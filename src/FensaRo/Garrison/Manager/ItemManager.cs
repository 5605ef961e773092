/*
 * Loads the item table from a JSON file, decompressing it first when UseEncryption is set, into an
 * in-memory list and answers lookups on it by id, name, type and skill id. Create sets the shared
 * _this only when Load succeeds and otherwise sets it to null. Every query is a linear scan of the
 * list Load filled.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using FensaRo;
using FensaRo.Garrison;
using FensaRo.Garrison.Common;

namespace FensaRo.Garrison.Manager
{
	public class ItemManager : GarrisonSingleton<ItemManager>
	{
		List<ItemInfo> m_items = new List<ItemInfo>();

		public static ItemManager Create( string path )
		{
			_this = new ItemManager();
			// A failed load discards the new object, so callers must check the returned value for
			// null.
			if( !_this.Load( path ) )
			{
				Debug.LogError( "Failed to initialize ItemManager" );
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

				Utils.MySqlSerialization.Info_ItemTableElement[] item_lists = JsonHelper.FromJson<Utils.MySqlSerialization.Info_ItemTableElement>( text );

				foreach (var item in item_lists)
				{
					// itemType holds the numeric itemtype field cast to the ItemType enum, so
					// GetItemsByType compares enums directly.
					var new_item = new ItemInfo() 
					{
						element = item,
						itemType = (Utils.MySqlSerialization.ItemType)item.itemtype
					};

					m_items.Add( new_item );
				}
			}
			catch( Exception e ) 
			{ 
				// Items added before the exception stay in m_items, but Create still discards the
				// instance.
				Debug.LogError( "Failed to load info_itemtable.json: " + e.Message );
				return false;
			}

			return true;
		}

		/// <summary>
		/// Gets all items
		/// </summary>
		public List<ItemInfo> GetItems()
		{
			// Returns the manager's own list rather than a copy, so a caller that edits it changes
			// what every lookup sees.
			return m_items;	
		}

		/// <summary>
		/// Gets a specific item from the id
		/// </summary>
		public ItemInfo GetItemById( int id )
		{
			// Find returns the first match in file order, or null when no item has this id.
			return m_items.Find( o => o.element.itemid == id );
		}

		public ItemInfo GetItemByName( string name )
		{
			return m_items.Find( o => o.element.name == name );
		}

		/// <summary>
		/// Gets a list of all items of a specific type 
		/// </summary>
		public List<ItemInfo> GetItemsByType( Utils.MySqlSerialization.ItemType itemType )
		{
			return m_items.FindAll( o => o.itemType == itemType );
		}

		public ItemInfo GetItemBySkillID( int skillID )
		{
			// Matches on the string form of the id, so 42 matches only an iteminfo of exactly
			// "42".
			return m_items.Find( x => x.element.iteminfo == skillID.ToString() );
		}

		/// <summary>
		/// Gets the item type of an item
		/// </summary>
		public Utils.MySqlSerialization.ItemType GetItemTypeById( int id )
		{
			var theInfo = GetItemById( id );
			// An unknown id yields ItemType.NA rather than null.
			return ( theInfo == null ) ? Utils.MySqlSerialization.ItemType.NA : theInfo.itemType;
		}
	}
}
