/*
 * Spawns foot soldiers for a defense tower's team. Cast resolves the tower: the caster when it is
 * one, else the nearest DefenseTowerUnit up the hierarchy. It then checks the team and the soldier
 * limit, charges mana only when there is no caster, and asks the team to spawn at this skill's
 * position. Cost comes from the team's foot soldier troop item and is 0 when the team or the item
 * is missing.
 */
using FensaRo.Garrison.Combat.Troop;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Manager;
using UnityEngine;
using static FensaRo.Garrison.Utils.MySqlSerialization;

namespace FensaRo.Garrison.Combat.Skill
{
    /// <summary>
    /// A defense tower's foot soldier spawn. The timed spawn (the tower casts) is free; a manual
    /// spawn (no caster) costs the foot soldier's mana. Nothing spawns at the team's soldier limit.
    /// </summary>
    public class SpawnFootSoldier : Skill
    {
        private DefenseTowerUnit tower;

        private DefenseTowerUnit Tower
        {
            get
            {
                // The lookup is repeated on every access while no tower has been found.
                if (tower == null)
                    tower = GetComponentInParent<DefenseTowerUnit>();
                return tower;
            }
        }

        private TeamManager Team
        {
            get { return Tower != null ? Tower.team : null; }
        }

        private int Cost
        {
            get
            {
                TroopItem item = Team != null ? Team.GetTroopByItemID((int)ItemIDRef.FOOTSOLDIER) : null;
                return item != null ? item.troopInfo.element.mana : 0;
            }
        }

        public override void Cast(UnitBase caster, UnitBase target, Vector3 selectCenter, bool interruptAI = true, bool localCast = true)
        {
            // A tower given as caster replaces the cached one.
            if (caster is DefenseTowerUnit)
                tower = (DefenseTowerUnit)caster;
            TeamManager team = Team;
            if (team == null || IsReachLimit())
                return;
            if (caster == null)
            {
                if (!IsManaSufficient())
                    return;
                // Mana is spent before the spawn request is sent.
                team.SpendLocalResource(Cost);
            }
            team.ReqSpawnTowerFootSoldier(transform.position);
        }

        public bool IsReachLimit()
        {
            TeamManager team = Team;
            // No team counts as being at the limit. For example, with fslimit 5 and 5 soldiers
            // this returns true.
            return team == null || team.TeamSoldiers.Count >= GarrisonSingleton<GameSettingsManager>.Instance.Settings.fslimit;
        }

        public bool IsManaSufficient()
        {
            TeamManager team = Team;
            return team != null && team.Resource >= Cost;
        }
    }
}
