using System.Collections.Generic;

namespace FensaRo.Garrison.Combat
{
    /// <summary>
    /// A team's battle totals, one TroopStat per troop item id.
    /// </summary>
    public class TeamStat
    {
        public Dictionary<int, TroopStat> AllTroopStats;

        /// <summary>
        /// Units whose item id has no entry (foot soldiers, buildings) are not counted.
        /// </summary>
        public void UpdateTeamStat(UnitBaseInfo troop, TroopStatType type, float value)
        {
            TroopStat stat;
            if (troop == null || AllTroopStats == null || !AllTroopStats.TryGetValue(troop.ItemID, out stat))
                return;
            stat.Add(type, value);
        }
    }
}
