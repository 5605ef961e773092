/*
 * Keeps one static table from string id to translated text, filled from info_languages.json in the
 * language chosen in GameSettings, and serves lookups through LocalizationManager.TXT or its short
 * form LOC.TXT. Create and Rebuild both read the file, decompressing it when UseEncryption is set,
 * and hand the text to LoadJson. LoadJson empties the table before refilling it. Because Data is
 * static, every load replaces the strings that all lookups see.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System;
using FensaRo;
using FensaRo.Garrison;
using FensaRo.Garrison.Common;

namespace FensaRo.Garrison.Manager
{
	public class LOC
	{
		public static string TXT( string id )
		{
			return LocalizationManager.TXT( id );
		}
	}

	public class LocalizationManager {
		// a singleton object that contains all of language string table.
		static LocalizationManager		Instance			= null;
		static Dictionary<string,string> Data				= new Dictionary<string,string>();

		LocalizationManager()
		{
		}

		// string contains the reference json file's content.
		public static LocalizationManager Create( string content )
		{	
			var newInstance = new LocalizationManager();
			try
			{
				// The file on disk takes priority; the content argument is used only when the file
				// is missing or reading it throws.
				string filePath = CONST.JSON.ROOT + "info_languages.json";
				if( File.Exists( filePath ) )
				{
					content = GameSettings.Instance.UseEncryption ? FensaRo.Utils.NMCompress.Decompress( File.ReadAllBytes(filePath) ) : File.ReadAllText( filePath );
				}
			} 
			catch ( Exception ) 
			{
				Debug.LogError( "failed to load language file" );
			}
				
			if( newInstance.LoadJson( content ) )
			{
			}
			else
			{
				Debug.LogError( "TODO: failed to start localization manager");						
			}

			// Instance is replaced even when LoadJson failed, so a later Rebuild can retry the
			// load.
			Instance = newInstance;

			return Instance;
		}

		public static void Rebuild()
		{
			string filePath = CONST.JSON.ROOT + "info_languages.json";
			if(File.Exists(filePath))
			{
				string text = GameSettings.Instance.UseEncryption ? FensaRo.Utils.NMCompress.Decompress(File.ReadAllBytes( filePath )) : File.ReadAllText( filePath );
				// Rebuild does nothing when the file is missing, and logs an error without loading
				// when Create has not run yet.
				if( Instance == null || !Instance.LoadJson( text ) )
				{
					Debug.LogError("Failed to rebuild Localization Manager");
				}
			}
		}

		/// <summary>
		/// Falls back to the id itself, so a missing entry such as "BTN_OK" is shown as "BTN_OK".
		/// </summary>
		public static string TXT(string id)
		{
			/// not available : return the id
			if (LocalizationManager.Data.ContainsKey(id) == true)
				return LocalizationManager.Data[id];
			else
				return id;
		}

		public static bool ContainKey(string id)
		{
			return LocalizationManager.Data.ContainsKey(id);
		}

		bool LoadJson( string content )
		{
			try
			{
				// Clearing first means a parse failure leaves the table empty or only partly
				// filled.
				Data.Clear();

				Utils.MySqlSerialization.Info_LanguageElement[] element = JsonHelper.FromJson<Utils.MySqlSerialization.Info_LanguageElement>(content);

				foreach(var one in element)
				{
					string idiom = string.Empty;
					// Only CHINESE selects the chinese column; every other setting uses english.
					switch( GameSettings.Instance.Language )
					{
						case Utils.MySqlSerialization.LanguageSetting.CHINESE: 
							idiom = one.chinese; 
							break;
							
						case Utils.MySqlSerialization.LanguageSetting.ENGLISH: 
						default: 
							idiom = one.english; 
							break;
					}

					// For a duplicate strid the first value read is kept, and later ones are only
					// logged.
					if (Data.ContainsKey(one.strid))
					{
						Debug.LogWarning("[LocalizationManager] Duplicate strid: " + one.strid + ", value: " + idiom);
					}
					else
					{
						Data.Add( one.strid, idiom );
					}			
				}

				return true;
			}
			catch ( Exception ) 
			{
				return false;
			}
		}
	}
}
