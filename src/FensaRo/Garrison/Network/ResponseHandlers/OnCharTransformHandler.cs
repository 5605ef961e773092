/*
 * Applies a server CharTransform response to the combat scene, one TransformInfo entry at a time.
 * A non-zero return code only logs. A null or empty unit list logs and stops before any entry is
 * touched. Entries marked as new are sorted by item ID: castles, resource points and defense
 * towers are registered with GameRoom, and troops are created. Existing entries become either
 * input syncs or passive unit syncs. While NetworkManager reports a reconnect, both paths hand
 * entries to OnDumpCombatInfoHandler.HandleTransformInfo instead, and existing entries only once
 * its SavedAction is set.
 */
using System.Collections.Generic;
using UnityEngine;
using FensaRo.Garrison.LanvoFen;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Manager;
using FensaRo.Garrison.Combat;
using FensaRo.Garrison.World;
using FensaRo.Garrison.Data;
using static FensaRo.Garrison.Utils.MySqlSerialization;

namespace FensaRo.Garrison.Network.ResponseHandlers
{
	public class OnCharTransformHandler
	{
		public OnCharTransformHandler()
		{
		}

		public static void HandleEvent ( NMOperation.CharTransform evt )
		{
			if (evt.ReturnCode == 0)
			{
				List<TransformInfo> transformList = evt.Response.GetUnitList();

				if (transformList == null)
				{
					Debug.LogError ("invalid CharTransform response, units error");
					return;
				}

				if (transformList.Count == 0)
				{
					Debug.LogError ("invalid CharTransform response, units not found");
					return;
				}

				foreach (var obj in transformList)
				{
					// Fields are read into locals up front, with position and scale converted to
					// Vector3 for troop creation and for the sync test below.
					bool isMine = obj.IsMine;
					int netID = obj.NetworkID;
					Vector3 position = obj.Position.toVector3();
					float yRotation = obj.YRotation;
					Vector3 scale = obj.Scale.toVector3();
					int teamID = obj.TeamID;
					int itemID = obj.ItemID;
					if (obj.IsCreateNew())
					{
						if ( itemID == ItemIDRef.CASTLE.GetHashCode() )
						{
							GameRoom.Instance.AddCastleInfo(obj);
						}
						else if( itemID == ItemIDRef.RESOURCEPOINT.GetHashCode() )
						{
							GameRoom.Instance.AddResourcePointInfo(obj);
						}
						else if( itemID == ItemIDRef.DEFENSETOWER.GetHashCode() )
						{
							GameRoom.Instance.AddDefenseTowerInfo(obj);
						}
						else if( IsTroopUnit(itemID, true) )
						{
							// On reconnect, new troops are not spawned directly; the dump handler
							// takes the entry instead.
							if (UnitySingleton<NetworkManager>.Instance.IsReconnect)
							{
								OnDumpCombatInfoHandler.HandleTransformInfo(obj);
							}
							else
							{
								CombatManager.Instance.CreateTroopInstance(isMine, netID, teamID, position, yRotation, scale, itemID);
							}
						}
						else
						{
							Debug.LogError( "invalid create object" );
						}

					}
					else
					{
						if (UnitySingleton<NetworkManager>.Instance.IsReconnect)
						{
							if (OnDumpCombatInfoHandler.SavedAction != null)
							{
								OnDumpCombatInfoHandler.HandleTransformInfo(obj);
							}
						}
						else
						{
							// A zero scale together with a zero Y rotation marks the entry as
							// player input rather than a full transform. For example, an entry
							// with scale (0,0,0) and rotation 0 goes to OnPlayerInputSync whatever
							// its item ID.
							if (scale == Vector3.zero && yRotation == 0)
							{
								CombatUnitManager.Instance.OnPlayerInputSync(obj);
							}
							else
							{
								if ( itemID == ItemIDRef.CASTLE.GetHashCode() )
								{
									// Castle and resource updates are skipped; later entries go on.
									continue;
								}
								else if ( itemID == ItemIDRef.RESOURCEPOINT.GetHashCode() )
								{
									continue;
								}
								else
								{
									// Passive sync for other existing units waits until
									// OnDumpCombatInfoHandler.SavedAction is set; until then such
									// entries are dropped.
									if ( OnDumpCombatInfoHandler.SavedAction != null )
									{
										CombatUnitManager.Instance.OnUnitPassivSync(obj);
									}
								}
							}
						}
					}
				}
			}
			else
			{
				Debug.LogErrorFormat("<color=maroon>RESPONSE: </color>failed to send char transform information: {0}", evt.ReturnCode);
			}
		}
	}
}
