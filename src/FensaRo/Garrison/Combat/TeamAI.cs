using UnityEngine;

namespace FensaRo.Garrison.Combat
{
    /// <summary>
    /// Picks the goal of a computer-driven team whenever the battlefield changes: defend the own
    /// castle when it is below half HP, otherwise take resource points until the team holds at
    /// least as many as any other team, otherwise attack the nearest enemy tower, then the castle.
    /// </summary>
    public class TeamAI
    {
        private readonly TeamManager team;

        /// <summary>
        /// The skill the team is casting now; no other hero starts one while it runs.
        /// </summary>
        public Skill.Skill CurrentSkill { get; set; }

        public TeamAI(TeamManager team)
        {
            this.team = team;
        }

        public void Init()
        {
            CurrentSkill = null;
            Evaluate();
        }

        public void Evaluate()
        {
            UnitBase target = ChooseTarget();
            if (target != null)
                team.SetTeamTarget(target.gameObject);
        }

        private UnitBase ChooseTarget()
        {
            CombatManager combat = CombatManager.Instance;
            if (combat == null || combat.Teams == null)
                return null;
            if (team.Castle != null && !team.Castle.UnitStats.IsDead
                && team.Castle.UnitStats.CurHp < team.Castle.UnitStats.MaxHp * 0.5f)
                return team.Castle;

            Vector3 center = team.GetTeamCenter();
            int mostPointsHeld = 0;
            foreach (TeamManager other in combat.Teams)
            {
                if (other != null && other != team && other.ResourcePointNum > mostPointsHeld)
                    mostPointsHeld = other.ResourcePointNum;
            }
            if (team.ResourcePointNum < mostPointsHeld || team.ResourcePointNum == 0)
            {
                UnitBase point = Nearest(center, combat.GetResourcePoints().ConvertAll(r => (UnitBase)r), u => u.TeamID != team.TeamId);
                if (point != null)
                    return point;
            }

            UnitBase best = null;
            for (int i = 1; i < combat.Teams.Length; i++)
            {
                TeamManager enemy = combat.Teams[i];
                if (enemy == null || enemy == team)
                    continue;
                UnitBase tower = Nearest(center, enemy.towers, u => true);
                UnitBase candidate = tower != null ? tower : (enemy.Castle != null && !enemy.Castle.UnitStats.IsDead ? enemy.Castle : null);
                if (candidate != null && (best == null
                    || Vector3.Distance(center, candidate.transform.position) < Vector3.Distance(center, best.transform.position)))
                    best = candidate;
            }
            return best;
        }

        private static UnitBase Nearest(Vector3 center, System.Collections.Generic.List<UnitBase> units, System.Predicate<UnitBase> accept)
        {
            UnitBase best = null;
            float bestDistance = float.PositiveInfinity;
            foreach (UnitBase unit in units)
            {
                if (unit == null || unit.UnitStats.IsDead || !accept(unit))
                    continue;
                float distance = Vector3.Distance(center, unit.transform.position);
                if (distance < bestDistance)
                {
                    best = unit;
                    bestDistance = distance;
                }
            }
            return best;
        }
    }
}
