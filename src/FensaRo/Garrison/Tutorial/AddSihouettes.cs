/*
 * Attaches or removes ModelOutline components on chosen combat units when the tutorial's animator
 * enters this state. MovingTroopType picks the group: foot soldiers, castle, resource points or
 * defense towers. IsAdding decides between attaching and removing. New outlines take OutlineColor
 * and OutlineWidth from this asset's fields. Units are reached through CombatManager.Instance: the
 * local, NPC and first remote team, plus the lane lists held by its TutorialManager. All the work
 * happens once, in OnStateEnter.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using BehaviorDesigner.Runtime;
using FensaRo.Garrison.UI;
using FensaRo.Garrison.Data;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Combat;
using FensaRo.Garrison.Combat.UI;
using static FensaRo.Garrison.Utils.MySqlSerialization;
using System.Linq;

namespace FensaRo.Garrison.Tutorial
{
    /// <summary>
    /// A tutorial step that outlines units so the player can spot them, or clears those outlines
    /// again in a later step that uses the same asset type with IsAdding off.
    /// </summary>
    public class AddSihouettes : TutorialAction
    {
        /// <summary>
        /// True attaches outlines and false destroys them; each branch below checks it separately.
        /// </summary>
        public bool IsAdding;
        /// <summary>
        /// Selects the switch case; types without a case fall to default and change nothing.
        /// </summary>
        public ItemIDRef MovingTroopType;

        /// <summary>
        /// Read only by the foot soldier, castle and defense tower cases, where false skips all
        /// work; the resource point case ignores it.
        /// </summary>
        public bool IsEnemy;
        public Color OutlineColor;
        public float OutlineWidth;

        public string[] CastleOutlineParts;

        /// <summary>
        /// A single renderer GameObject name, compared exactly, that resource points never receive
        /// an outline on.
        /// </summary>
        public string ResPointRendererExceptionName;

        /// <summary>
        /// Renderer GameObject names, matched exactly, that defense towers never receive an outline
        /// on; an empty list outlines every renderer.
        /// </summary>
        public List<string> DefTowerRendererExceptionNames = new List<string>();

        /// <summary>
        /// When true, only the one resource point nearest SpecificPosition is changed instead of
        /// whole teams.
        /// </summary>
        public bool IsSpecificOne;
        public Vector3 SpecificPosition;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
            switch (MovingTroopType)
            {
                case ItemIDRef.FOOTSOLDIER://3600
                    {
                        if (IsEnemy)
                        {
                            if (IsAdding)
                            {
                                // The lane follows the side of the local AEGIS hero: world z above
                                // 0 outlines the Lane0 soldiers, and z of 0 or below outlines
                                // Lane2, so the highlighted lane matches the hero's side.
                                if (CombatManager.Instance.LocalTeam.GetHeroByType(ItemIDRef.AEGIS).transform.position.z > 0)
                                {
                                    foreach (Combat.Troop.TroopUnit fs in CombatManager.Instance.TutorialManager.Lane0Fs)
                                    {
                                        // The outline goes on the soldier's root object, not on
                                        // each child renderer as in the resource point and tower
                                        // cases.
                                        ModelOutline outline = fs.gameObject.AddComponent<ModelOutline>();
                                        // Unity's implicit bool skips setup when no live component
                                        // came back from AddComponent.
                                        if (outline)
                                        {
                                            outline.OutlineColor = OutlineColor;
                                            outline.OutlineWidth = OutlineWidth;
                                        }
                                    }
                                }
                                else
                                {
                                    foreach (Combat.Troop.TroopUnit fs in CombatManager.Instance.TutorialManager.Lane2Fs)
                                    {
                                        ModelOutline outline = fs.gameObject.AddComponent<ModelOutline>();
                                        if (outline)
                                        {
                                            outline.OutlineColor = OutlineColor;
                                            outline.OutlineWidth = OutlineWidth;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Removal walks every soldier of the first remote team rather than
                                // the lane lists, so outlines are cleared wherever the soldiers
                                // stand; only a ModelOutline on each root object is found.
                                List<Combat.Troop.TroopUnit> fSs = CombatManager.Instance.RemoteTeams[0].TeamSoldiers;
                                foreach (Combat.Troop.TroopUnit fs in fSs)
                                {
                                    Destroy(fs.gameObject.GetComponent<ModelOutline>());
                                }
                            }
                        }

                        break;
                    }

                case ItemIDRef.CASTLE://1000
                    {
                        if (IsEnemy)
                        {
                            // Only the first remote team's castle is used.
                            UnitBase castle = CombatManager.Instance.RemoteTeams[0].Castle;
                            if (IsAdding)
                            {
                                ModelOutline outline = castle.gameObject.AddComponent<ModelOutline>();
                                if (outline)
                                {
                                    outline.OutlineColor = OutlineColor;
                                    outline.OutlineWidth = OutlineWidth;
                                }
                            }
                            else
                            {
                                // Includes inactive children, so outlines on hidden parts are
                                // removed too.
                                ModelOutline[] outlines = castle.gameObject.GetComponentsInChildren<ModelOutline>(true);
                                foreach (ModelOutline outline in outlines)
                                {
                                    Destroy(outline);
                                }
                            }
                        }
                        break;
                    }

                case ItemIDRef.RESOURCEPOINT://3500
                    {
                        // All three teams' lists are fetched because the nearest-point search
                        // below covers every owner.
                        List<ResUnit> npcResPoints = CombatManager.Instance.NPCTeam.TeamResPoints;
                        List<ResUnit> localResPoints = CombatManager.Instance.LocalTeam.TeamResPoints;
                        List<ResUnit> enemyResPoints = CombatManager.Instance.RemoteTeams[0].TeamResPoints;

                        if (IsSpecificOne)
                        {
                            // Starting at positive infinity lets the first point of any list win
                            // the first comparison.
                            float closestDistance = float.PositiveInfinity;
                            ResUnit closestResPoint = null;
                            foreach (ResUnit resPoint in npcResPoints)
                            {
                                float dis = Vector3.Distance(resPoint.transform.position, SpecificPosition);
                                // Strict less-than keeps the earlier point on a tie; lists are
                                // scanned NPC, then local, then enemy, so an NPC point wins a tie
                                // against an equally close local point.
                                if (dis < closestDistance)
                                {
                                    closestDistance = dis;
                                    closestResPoint = resPoint;
                                }
                            }
                            foreach (ResUnit resPoint in localResPoints)
                            {
                                float dis = Vector3.Distance(resPoint.transform.position, SpecificPosition);
                                if (dis < closestDistance)
                                {
                                    closestDistance = dis;
                                    closestResPoint = resPoint;
                                }
                            }
                            foreach (ResUnit resPoint in enemyResPoints)
                            {
                                float dis = Vector3.Distance(resPoint.transform.position, SpecificPosition);
                                if (dis < closestDistance)
                                {
                                    closestDistance = dis;
                                    closestResPoint = resPoint;
                                }
                            }

                            if (IsAdding)
                            {
                                // Passing true also finds renderers on inactive children, so parts
                                // shown later are outlined as well.
                                Renderer[] resPointRenderers = closestResPoint.gameObject.GetComponentsInChildren<Renderer>(true);
                                foreach (Renderer resPointRenderer in resPointRenderers)
                                {
                                    if (resPointRenderer.name != ResPointRendererExceptionName)
                                    {
                                        ModelOutline outline = resPointRenderer.gameObject.AddComponent<ModelOutline>();
                                        if (outline)
                                        {
                                            outline.OutlineColor = OutlineColor;
                                            outline.OutlineWidth = OutlineWidth;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                ModelOutline[] outlines = closestResPoint.gameObject.GetComponentsInChildren<ModelOutline>(true);
                                foreach (ModelOutline outline in outlines)
                                {
                                    Destroy(outline);
                                }
                            }
                        }
                        else
                        {
                            // Without a specific target, NPC and enemy points get the full add or
                            // remove.
                            foreach (ResUnit npcResPoint in npcResPoints)
                            {
                                if (IsAdding)
                                {
                                    Renderer[] resPointRenderers = npcResPoint.gameObject.GetComponentsInChildren<Renderer>(true);
                                    foreach (Renderer resPointRenderer in resPointRenderers)
                                    {
                                        if (resPointRenderer.name != ResPointRendererExceptionName)
                                        {
                                            ModelOutline outline = resPointRenderer.gameObject.AddComponent<ModelOutline>();
                                            if (outline)
                                            {
                                                outline.OutlineColor = OutlineColor;
                                                outline.OutlineWidth = OutlineWidth;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    ModelOutline[] outlines = npcResPoint.gameObject.GetComponentsInChildren<ModelOutline>(true);
                                    foreach (ModelOutline outline in outlines)
                                    {
                                        Destroy(outline);
                                    }
                                }
                            }
                            foreach (ResUnit enemyResPoint in enemyResPoints)
                            {
                                if (IsAdding)
                                {
                                    Renderer[] resPointRenderers = enemyResPoint.gameObject.GetComponentsInChildren<Renderer>(true);
                                    foreach (Renderer resPointRenderer in resPointRenderers)
                                    {
                                        if (resPointRenderer.name != ResPointRendererExceptionName)
                                        {
                                            ModelOutline outline = resPointRenderer.gameObject.AddComponent<ModelOutline>();
                                            if (outline)
                                            {
                                                outline.OutlineColor = OutlineColor;
                                                outline.OutlineWidth = OutlineWidth;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    ModelOutline[] outlines = enemyResPoint.gameObject.GetComponentsInChildren<ModelOutline>(true);
                                    foreach (ModelOutline outline in outlines)
                                    {
                                        Destroy(outline);
                                    }
                                }
                            }
                            // Local points are only ever cleared, never outlined, which removes
                            // outlines left from a specific-point step that picked a local point.
                            foreach (ResUnit localResPoint in localResPoints)
                            {
                                if (!IsAdding)
                                {
                                    ModelOutline[] outlines = localResPoint.gameObject.GetComponentsInChildren<ModelOutline>(true);
                                    foreach (ModelOutline outline in outlines)
                                    {
                                        Destroy(outline);
                                    }
                                }
                            }
                        }                        
                        break;
                    }

                case ItemIDRef.DEFENSETOWER://5000
                    {
                        if (IsEnemy)
                        {
                            if (IsAdding)
                            {
                                // Only the first remote team's towers are outlined; IsEnemy false
                                // does nothing here.
                                List<UnitBase> DefTowers = CombatManager.Instance.RemoteTeams[0].towers;
                                foreach (UnitBase tower in DefTowers)
                                {
                                    Renderer[] renderers = tower.gameObject.GetComponentsInChildren<Renderer>(true);
                                    foreach (Renderer renderer in renderers)
                                    {
                                        // Exact-name lookup in the list; each renderer not named
                                        // there gets its own outline component.
                                        if (!DefTowerRendererExceptionNames.Contains(renderer.name))
                                        {
                                            ModelOutline outline = renderer.gameObject.AddComponent<ModelOutline>();
                                            if (outline)
                                            {
                                                outline.OutlineColor = OutlineColor;
                                                outline.OutlineWidth = OutlineWidth;
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                List<UnitBase> DefTowers = CombatManager.Instance.RemoteTeams[0].towers;
                                foreach (UnitBase tower in DefTowers)
                                {
                                    // Removal ignores the exception names and destroys every
                                    // outline under the tower, inactive children included.
                                    ModelOutline[] outlines = tower.gameObject.GetComponentsInChildren<ModelOutline>(true);
                                    foreach (ModelOutline outline in outlines)
                                    {
                                        Destroy(outline);
                                    }
                                }
                            }
                        }
                        break;
                    }

                // Unlisted troop types leave all outlines untouched.
                default:
                    break;
            }
        }
    }
}
