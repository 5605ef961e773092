/*
 * Answers a CollectCombatInfo event by snapshotting every unit in CombatUnitManager.clientUnitDic
 * into one DumpCombatInfo request and sending it. Each unit gets its position, item ID, team and
 * network ID. Troops add their AI destination and target. Defense towers add their attack target
 * and use their own position as destination, and any other unit uses its own position as
 * destination. If the event marks a takeover, the opponent-rejoin hook runs before the request is
 * queued.
 */
using System.Collections.Generic;
using UnityEngine;
using FensaRo.Garrison.NMEvents;
using FensaRo.Garrison.LanvoFen;
using FensaRo.Garrison.Combat;
using FensaRo.Garrison.Combat.Troop;
using FensaRo.Garrison.Data;
using FensaRo.Garrison.Common;
using static FensaRo.Garrison.Utils.MySqlSerialization;

/// <summary>
/// This is responding to when servers house collector requests combat units info.
/// </summary>
public class OnCollectCombatInfo
{
	public OnCollectCombatInfo ()
	{
	}

	public static void HandleEvent (CollectCombatInfo evt)
	{
		// The command is created before the loop so every unit is added to the same request, keyed
		// by its network ID.
		var operation = FensaRo.Utils.NMServerCommand<NMOperation.DumpCombatInfo.EventRequest, NMOperation.DumpCombatInfo.EventResponse>.CreateCommand<NMOperation.DumpCombatInfo>();

		foreach (KeyValuePair<int, UnitBase> kvPair in CombatUnitManager.Instance.clientUnitDic)
		{
			if (IsTroopUnit(kvPair.Value.ItemID, true))
			{
				CombatUnitData unitData = new CombatUnitData();
				unitData.Position = kvPair.Value.transform.position.toFloatArray();
				unitData.ItemID = kvPair.Value.ItemID;
				unitData.TeamID = kvPair.Value.TeamID;
				unitData.NetworkID = kvPair.Value.NetworkID;
				// A unit with a troop item ID may still not be a TroopUnit; in that case
				// Destination and Target are left unset.
				if (typeof(TroopUnit).IsAssignableFrom(kvPair.Value.GetType()))
				{
					Vector3 vec = ( kvPair.Value as TroopUnit ).TroopAI.TargetDest;
					unitData.Destination = vec.toFloatArray();

						// Target is sent as the network ID of the UnitBase on the AI's target
						// object, and is left unset when there is no target.
						GameObject tg = ( kvPair.Value as TroopUnit ).TroopAI.TargetUnit;
						if (tg != null)
						{
							unitData.Target = tg.GetComponent<UnitBase>().NetworkID;
						}

				}
				operation.Request.AddCombatUnit(kvPair.Value.NetworkID, unitData);
			}
			else if (kvPair.Value.ItemID == ItemIDRef.DEFENSETOWER.GetHashCode())
			{
				CombatUnitData unitData = new CombatUnitData();
				unitData.Position = kvPair.Value.transform.position.toFloatArray();
				unitData.ItemID = kvPair.Value.ItemID;
				unitData.TeamID = kvPair.Value.TeamID;
				unitData.NetworkID = kvPair.Value.NetworkID;
				unitData.Destination = kvPair.Value.transform.position.toFloatArray();
				var tw = kvPair.Value as DefenseTowerUnit;
				UnitBase unit = tw.TroopAttack.Target;
				if (unit != null)
				{
					unitData.Target = unit.GetComponent<UnitBase>().NetworkID;
				}

				operation.Request.AddCombatUnit(kvPair.Value.NetworkID, unitData);
			}
			else
			{
				CombatUnitData unitData = new CombatUnitData();
				unitData.Position = kvPair.Value.transform.position.toFloatArray();
				unitData.ItemID = kvPair.Value.ItemID;
				unitData.TeamID = kvPair.Value.TeamID;
				unitData.NetworkID = kvPair.Value.NetworkID;
				unitData.Destination = kvPair.Value.transform.position.toFloatArray();

				operation.Request.AddCombatUnit(kvPair.Value.NetworkID, unitData);
			}
		}
		if (evt.IsTakeOver)
		{
			CombatManager.Instance.OnOpponentRejoinRoom();
		}
		UnitySingleton<NetworkManager>.Instance.QueryServerEvent(operation, false);
	}
}
