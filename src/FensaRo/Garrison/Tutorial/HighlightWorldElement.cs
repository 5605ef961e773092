/*
 * Gathers one or more world positions and hands them to the tutorial UI manager found under the
 * animator. TargetWorldGOType picks the source: a castle, defense towers, resource points, a fixed
 * point, or a hero of that type. IsEnemyGO switches to the first remote team, and ApplyToAllGO
 * takes every matching object instead of the one nearest TargetPos. Every collected point is
 * shifted by WorldPosOffset, and the list is rebuilt on each state entry.
 */
using System.Collections.Generic;
using UnityEngine;
using FensaRo.Garrison.Combat;
using FensaRo.Garrison.Combat.Troop;

namespace FensaRo.Garrison.Tutorial
{

    public class HighlightWorldElement : TutorialHighlightAction
    {
        public Utils.MySqlSerialization.ItemIDRef TargetWorldGOType;
        /// <summary>
        /// When false, only the object closest to TargetPos is used. Ties keep the first one found,
        /// because the comparison is strict.
        /// </summary>
        public bool ApplyToAllGO;
        public bool IsEnemyGO;
        /// <summary>
        /// Reference point for the nearest-object search, and the highlighted point itself when the
        /// type is NA.
        /// </summary>
        public Vector3 TargetPos;
        /// <summary>
        /// Added to every collected position before it is handed to the UI manager.
        /// </summary>
        public Vector3 WorldPosOffset;
        /// <summary>
        /// Passed straight to the UI manager alongside the positions.
        /// </summary>
        public Vector2[] HighlightScreenSizes;
        public int AdditionalPointerIndex = -1;

        /// <summary>
        /// Shared across entries, so it is cleared before filling; otherwise points from an earlier
        /// entry would remain.
        /// </summary>
        private List<Vector3> _TargetWorldUnits = new List<Vector3>();

        public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
            _TargetWorldUnits.Clear();
            switch (TargetWorldGOType)
            {
                case Utils.MySqlSerialization.ItemIDRef.CASTLE:
                    if (IsEnemyGO)
                    {
                        // Enemy targets always come from RemoteTeams[0], here and in every other
                        // enemy branch.
                        _TargetWorldUnits.Add(CombatManager.Instance.RemoteTeams[0].Castle.transform.position + WorldPosOffset);
                    }
                    else
                    {
                        _TargetWorldUnits.Add(CombatManager.Instance.LocalTeam.Castle.transform.position + WorldPosOffset);
                    }
                    break;

                case Utils.MySqlSerialization.ItemIDRef.DEFENSETOWER:
                    if (IsEnemyGO)
                    {
                        if (ApplyToAllGO)
                        {
                            foreach (var unit in CombatManager.Instance.RemoteTeams[0].towers)
                            {
                                _TargetWorldUnits.Add(unit.transform.position + WorldPosOffset);
                            }
                        }
                        else
                        {
                            UnitBase closestUnit = null;
                            // Starting at infinity makes the first tower win the first comparison.
                            // With no towers, closestUnit stays null and nothing is added.
                            var minDistance = float.PositiveInfinity;
                            foreach (var unit in CombatManager.Instance.RemoteTeams[0].towers)
                            {
                                // Example: with TargetPos at the origin, towers at (3,0,4) and
                                // (0,0,2) are 5 and 2 away, so the second tower is chosen.
                                var thisDistance = Vector3.Distance(unit.transform.position, TargetPos);
                                if (thisDistance < minDistance)
                                {
                                    closestUnit = unit;
                                    minDistance = thisDistance;
                                }
                            }
                            // Unity's object truth test also treats a destroyed unit as missing.
                            if (closestUnit)
                            {
                                _TargetWorldUnits.Add(closestUnit.transform.position + WorldPosOffset);
                            }
                        }
                    }
                    else
                    {
                        if (ApplyToAllGO)
                        {
                            foreach (var unit in CombatManager.Instance.LocalTeam.towers)
                            {
                                _TargetWorldUnits.Add(unit.transform.position + WorldPosOffset);
                            }
                        }
                        else
                        {
                            UnitBase closestUnit = null;
                            var minDistance = float.PositiveInfinity;
                            foreach (var unit in CombatManager.Instance.LocalTeam.towers)
                            {
                                var thisDistance = Vector3.Distance(unit.transform.position, TargetPos);
                                if (thisDistance < minDistance)
                                {
                                    closestUnit = unit;
                                    minDistance = thisDistance;
                                }
                            }
                            if (closestUnit)
                            {
                                _TargetWorldUnits.Add(closestUnit.transform.position + WorldPosOffset);
                            }
                        }
                    }
                    break;

                case Utils.MySqlSerialization.ItemIDRef.RESOURCEPOINT:
                    // The all-points branch takes only the NPC team's resource points. The
                    // nearest-point search below also covers the local team and the first remote
                    // team.
                    if (ApplyToAllGO)
                    {
                        foreach (var resUnit in CombatManager.Instance.NPCTeam.TeamResPoints)
                        {
                            _TargetWorldUnits.Add(resUnit.transform.position + WorldPosOffset);
                        }
                    }
                    else
                    {
                        ResUnit closestUnit = null;
                        var minDistance = float.PositiveInfinity;
                        // The three loops share minDistance and closestUnit, so the result is the
                        // nearest point across all three teams, not the nearest per team.
                        foreach (var resUnit in CombatManager.Instance.LocalTeam.TeamResPoints)
                        {
                            var thisDistance = Vector3.Distance(resUnit.transform.position, TargetPos);
                            if (thisDistance < minDistance)
                            {
                                closestUnit = resUnit;
                                minDistance = thisDistance;
                            }
                        }
                        foreach (var resUnit in CombatManager.Instance.NPCTeam.TeamResPoints)
                        {
                            var thisDistance = Vector3.Distance(resUnit.transform.position, TargetPos);
                            if (thisDistance < minDistance)
                            {
                                closestUnit = resUnit;
                                minDistance = thisDistance;
                            }
                        }
                        foreach (var resUnit in CombatManager.Instance.RemoteTeams[0].TeamResPoints)
                        {
                            var thisDistance = Vector3.Distance(resUnit.transform.position, TargetPos);
                            if (thisDistance < minDistance)
                            {
                                closestUnit = resUnit;
                                minDistance = thisDistance;
                            }
                        }
                        if (closestUnit)
                        {
                            _TargetWorldUnits.Add(closestUnit.transform.position + WorldPosOffset);
                        }
                    }
                    break;

                case Utils.MySqlSerialization.ItemIDRef.NA:
                    // NA ignores the team flags and highlights TargetPos itself plus the offset.
                    _TargetWorldUnits.Add(TargetPos + WorldPosOffset);
                    break;

                // Any other type is looked up as a hero on the chosen team. If that team has no
                // such hero, nothing is added.
                default: // use type ID
                    if (IsEnemyGO)
                    {
                        var targetTroop = CombatManager.Instance.RemoteTeams[0].GetHeroByType(TargetWorldGOType);
                        if (targetTroop)
                        {
                            _TargetWorldUnits.Add(targetTroop.transform.position + WorldPosOffset);
                        }
                    }
                    else
                    {
                        var targetTroop = CombatManager.Instance.LocalTeam.GetHeroByType(TargetWorldGOType);
                        if (targetTroop)
                        {
                            _TargetWorldUnits.Add(targetTroop.transform.position + WorldPosOffset);
                        }
                    }
                    break;
            }

            _TutorialUIManager = animator.GetComponentInChildren<TutorialUIManager>(true);
            if (IsHighlighting)
            {
                // The list can reach the UI manager empty when no matching object was found.
                _TutorialUIManager.ToggleHighlightWorldElements(_TargetWorldUnits, HighlightScreenSizes, IsHand, PointerIndex, IsBlocking, IsPulsing, AdditionalPointerIndex);
            }
            else
            {
                // When highlighting is off, the collected points are not used; only the canvas
                // highlight toggle is called with false.
                _TutorialUIManager.ToggleHighlightCanvasElement(false);
            }
        }
    }
}
