/*
 * Adds up per-troop battle figures; Add routes one value by its type, and AddUpStat adds another
 * record into this one.
 */
namespace FensaRo.Garrison.Combat
{
    /// <summary>
    /// One troop's battle totals for the stats screen.
    /// </summary>
    public class TroopStat
    {
        public int Kills;
        public int Death;
        public float Damage;
        public float Heal;

        public void AddUpStat(TroopStat other)
        {
            Kills += other.Kills;
            Death += other.Death;
            Damage += other.Damage;
            Heal += other.Heal;
        }

        public void Add(TroopStatType type, float value)
        {
            // Types not listed here are ignored.
            switch (type)
            {
                case TroopStatType.TROOPKILL:
                    // Kill and death values are truncated, so 1.9 adds 1.
                    Kills += (int)value;
                    break;
                case TroopStatType.TROOPDEATH:
                    Death += (int)value;
                    break;
                case TroopStatType.TROOPDAMAGE:
                    Damage += value;
                    break;
                case TroopStatType.TROOPHEAL:
                    Heal += value;
                    break;
            }
        }
    }
}
