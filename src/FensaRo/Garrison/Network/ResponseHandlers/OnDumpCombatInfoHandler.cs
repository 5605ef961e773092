/*
 * Brings the client's combat state in line with a server snapshot of combat units. HandleEvent
 * saves the snapshot in SavedAction and empties both caches. If combat is past loading, it applies
 * the snapshot at once through PostProcess and moves combat on to GAMING. While a snapshot stays
 * saved, HandleTroopAttak and HandleTransformInfo record the latest HP and the latest transform
 * for each network ID. PostProcess then spawns missing troops, moves and re-commands existing
 * ones, and assigns owned resource points. It also removes stale or dead units, replays the cached
 * transforms and updates the combat timer. The static caches are shared by all of these methods
 * and are emptied only by HandleEvent.
 */
using System.Collections.Generic;
using FensaRo.Garrison.Combat;
using FensaRo.Garrison.Combat.Troop;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Data;
using FensaRo.Garrison.LanvoFen;
using FensaRo.Garrison.Utils;
using UnityEngine;

namespace FensaRo.Garrison.Network.ResponseHandlers
{
    public class OnDumpCombatInfoHandler
    {
        /// <summary>
        /// Latest HP for each network ID, taken from troop attacks that arrive while a snapshot is
        /// saved; PostProcess uses these values in place of the snapshot's HP.
        /// </summary>
        static Dictionary<int, float> hpCache = new Dictionary<int, float>();
        public static void HandleEvent(NMOperation.DumpCombatInfo evt)
        {
            // The snapshot is saved before the stage check, so it stays available in SavedAction
            // when it cannot be applied yet.
            SavedAction = evt;
            // Emptying the caches drops updates gathered for an earlier snapshot, so only those
            // received after this one get merged.
            hpCache.Clear();
            transformCache.Clear();
            // The snapshot is applied only during combat and outside loading; otherwise it stays
            // saved and the caches keep filling.
            if (GameFlow.Instance.CurrentStage == OverallStage.COMBAT
                && CombatManager.Instance.CurrentCombat != CombatStage.LOADING)
            {
                PostProcess(evt);
                // Setting this to null stops the attack and transform handlers from caching,
                // because the snapshot has now been applied.
                SavedAction = null;
                CombatManager.Instance.PushNext(CombatStage.GAMING, false);
            }
        }

        public static NMOperation.DumpCombatInfo SavedAction = null;

        public static void HandleTroopAttak(NMOperation.TroopAttack evt)
        {
            // Effects are cached only while a snapshot is saved. A later effect for the same ID
            // overwrites an earlier one: HP 40 and then 15 leaves 15.
            if (SavedAction != null)
            {
                var effs = evt.Response.GetEffectList();
                foreach(var eff in effs)
                {
                    if (hpCache.ContainsKey(eff.NetworkID))
                    {
                        hpCache[eff.NetworkID] = eff.HP;
                    }
                    else
                    {
                        hpCache.Add(eff.NetworkID, eff.HP);
                    }
                }
            }
        }

        /// <summary>
        /// Latest TransformInfo for each network ID, received while a snapshot is saved;
        /// PostProcess applies these after the snapshot itself.
        /// </summary>
        static Dictionary<int, TransformInfo> transformCache = new Dictionary<int, TransformInfo>();
        public static void HandleTransformInfo(TransformInfo info)
        {
            if (SavedAction != null)
            {
                if (transformCache.ContainsKey(info.NetworkID))
                {
                    transformCache[info.NetworkID] = info;
                }
                else
                {
                    transformCache.Add(info.NetworkID, info);
                }
            }
        }

        public static void PostProcess(NMOperation.DumpCombatInfo evt)
        {
            if (evt == null)
                return;
            if (evt.ReturnCode == 0)
            {
                UnitySingleton<NetworkManager>.Instance.ReconnectRoomName = null;
                var data = evt.Response.GetCombatData();
                // A missing or empty snapshot returns here, which skips the removals and the timer
                // update at the end.
                if (data == null || data.Count == 0)
                    return;
                // Troops the client lacks are gathered into one built-up CharTransform package, so
                // they spawn through the same handler that processes transform responses.
                var troopPkg = NMOperation.CharTransform.CreateCommand<NMOperation.CharTransform>();
                troopPkg.ReturnCode = 0;
                var hasNewUnit = false;
                CombatUnitManager.Instance.ClearHitInfo();
                foreach (var u in data)
                {
                    if (MySqlSerialization.IsTroopUnit(u.Value.ItemID, true))
                    {
                        if (!CombatUnitManager.Instance.clientUnitDic.ContainsKey(u.Key))
                        {
                            if (u.Value.ItemID == 1000
                                 && u.Value.ItemID == 5000
                                 && u.Value.ItemID == 3500
                                 && hpCache.ContainsKey(u.Value.NetworkID)
                                 && hpCache[u.Value.NetworkID] == 0)
                                continue;
                            // Each new unit gets a scale of one, and IsMine is set when its team
                            // matches the local team.
                            troopPkg.Response.AddUnit(new TransformInfo
                            {
                                ItemID = u.Value.ItemID,
                                NetworkID = u.Value.NetworkID,
                                TeamID = u.Value.TeamID,
                                Target = u.Value.Target,
                                Scale = new float[] { 1, 1, 1 },
                                IsMine = (u.Value.TeamID == CombatManager.Instance.LocalTeam.TeamId)
                            });
                        }
                        hasNewUnit = true;
                    }
                }
                // The package is finished and passed to the handler before the next loop, which
                // looks up units in clientUnitDic by network ID.
                if (hasNewUnit)
                {
                    troopPkg.Response.Package();
                    troopPkg.ResponsePackage();
                    OnCharTransformHandler.HandleEvent(troopPkg);
                }
                foreach (var u in data)
                {
                    if (MySqlSerialization.IsTroopUnit(u.Value.ItemID, true))
                    {
                        // Each troop that is found is stopped, placed at the snapshot position and
                        // has its AI reset. It is then given the snapshot target if Target is
                        // non-zero, and otherwise a move to its destination.
                        UnitBase unit;
                        if (CombatUnitManager.Instance.clientUnitDic.TryGetValue(u.Value.NetworkID, out unit))
                        {
                            (unit as TroopUnit).TroopAI.Stop();
                            unit.transform.position = u.Value.Position.toVector3();
                            (unit as TroopUnit).TroopAI.ResetAI();
                            if (u.Value.Target != 0)
                            {
                                (unit as TroopUnit).TroopAI.OnPlayerCommandSetTarget(CombatUnitManager.Instance.GetTroopById(u.Value.Target));
                            }
                            else
                            {
                                (unit as TroopUnit).TroopAI.OnPlayerCommandMove(u.Value.Destination.toVector3());
                            }
                        }
                    }
                    else if (u.Value.ItemID == 3500 && u.Value.TeamID != 0)
                    {
                        // A resource point owned by a team (non-zero TeamID) is marked finished
                        // and given to the room player whose MasterID matches that team's master.
                        var mine = CombatUnitManager.Instance.clientUnitDic[u.Value.NetworkID];
                        var resInfo = new ResourcePointInfo();
                        resInfo.BuildingFinished = true;
                        resInfo.MasterID = CombatManager.Instance.GetTeamManagerById(u.Value.TeamID).MasterId;
                        (mine as ResUnit).Take(GameRoom.Instance.CurrentRoomPlayers.Find(o => o.MasterID == resInfo.MasterID));
                        (mine as ResUnit).UpdateInfo(resInfo);
                    }
                }
                // Removals are gathered first and carried out after the loop, because
                // clientUnitDic must not change while it is being enumerated.
                var toBeRemoved = new List<KeyValuePair<int, UnitBase>>();
                foreach (var kv in CombatUnitManager.Instance.clientUnitDic)
                {
                    // Units absent from the snapshot are removed unless their ItemID is 1000 or
                    // 3500.
                    if (!data.ContainsKey(kv.Key) && kv.Value.ItemID != 1000 && kv.Value.ItemID != 3500)
                    {
                        toBeRemoved.Add(kv);
                    }
                    if (data.ContainsKey(kv.Key))
                    {
                        // Cached HP wins over the snapshot. If the snapshot says 80 and a later
                        // attack cached 20, the unit is resynced to 20. At 0 the unit is also
                        // queued for removal.
                        var hp = hpCache.ContainsKey(kv.Key) ? hpCache[kv.Key] : data[kv.Key].HP;
                        CombatUnitManager.Instance.ResyncUnitHp(kv.Key, hp);
                        if (hp == 0)
                        {
                            toBeRemoved.Add(kv);
                        }
                    }
                }
                // For each unit removed, a defense tower is destroyed first; then OnTroopDead runs
                // and a destroy notification is posted with the unit's key and team.
                foreach (var remove in toBeRemoved)
                {
                    if (remove.Value is DefenseTowerUnit)
                    {
                        (remove.Value as DefenseTowerUnit).Destroy();
                    }
                    CombatManager.Instance.OnTroopDead(remove.Key);
                    Notification.PostEvent("CLIENT_TROOP_DESTROY", remove.Key, remove.Value.TeamID);
                }
                var tPkg = NMOperation.CharTransform.CreateCommand<NMOperation.CharTransform>();
                tPkg.ReturnCode = 0;
                var hasAnyNewUnit = false;
                // The cached transforms are replayed on top of the snapshot. Entries with ItemID
                // 1000, 5000 or 3500, and units whose cached HP is 0, are skipped.
                foreach (var transformInfo in transformCache)
                {
                    if (transformInfo.Value.ItemID == 1000
                                 || transformInfo.Value.ItemID == 5000
                                 || transformInfo.Value.ItemID == 3500
                                 || (hpCache.ContainsKey(transformInfo.Value.NetworkID) && hpCache[transformInfo.Value.NetworkID] == 0))
                        continue;
                    // A creation transform is added only when no troop with that ID exists, and
                    // any other transform only when one does, so a spawn is never repeated and a
                    // missing unit is never moved.
                    if (transformInfo.Value.IsCreateNew())
                    {
                        if (CombatUnitManager.Instance.GetTroopById(transformInfo.Value.NetworkID) == null)
                        {
                            tPkg.Response.AddUnit(transformInfo.Value);
                            hasAnyNewUnit = true;
                        }
                    }
                    else if (CombatUnitManager.Instance.GetTroopById(transformInfo.Value.NetworkID) != null)
                    {
                        tPkg.Response.AddUnit(transformInfo.Value);
                        hasAnyNewUnit = true;
                    }
                }
                if (hasAnyNewUnit)
                {
                    tPkg.Response.Package();
                    tPkg.ResponsePackage();
                    OnCharTransformHandler.HandleEvent(tPkg);
                }
            }
            else
            {
                Debug.LogErrorFormat("<color=maroon>RESPONSE: </color>failed DumpCombatInfo: {0}", evt.ReturnCode);
            }
            // The timer takes the snapshot's combat time on success and on failure alike, but not
            // after the early returns above.
            CombatManager.Instance.ServerUpdateTimer(evt.Response.CombatTime);
        }
    }
}
