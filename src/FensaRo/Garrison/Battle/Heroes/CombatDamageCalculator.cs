/*
 * Turns a defense formula string into a single damage multiplier and applies it when one unit hits
 * another. init puts numeric values in place of named placeholders in the formula, passes the
 * string to NMFormula.BuildFromString and stores the numeric result in DefenseMultiplier.
 * AttackObject then reads the target's stored multiplier to scale a skill's damage. Until init
 * runs, the multiplier keeps its default of 1.0.
 */
using System.Globalization;
using FensaRo.Garrison.Data.Skills;
using NMUtils;

namespace FensaRo.Garrison.Battle.Heroes
{
    public class CombatDamageCalculator
    {
        /// <summary>
        /// With the default of 1.0, a calculator built with the parameterless constructor leaves
        /// damage against it unscaled.
        /// </summary>
        internal float DefenseMultiplier = 1.0f;

        public CombatDamageCalculator()
        {
        }

        public CombatDamageCalculator(string formula, float deffactor, float def, float rune_defpct, float rune_def, float healing, float rune_healingpct, float rune_healing)
        {
            init(formula, deffactor, def, rune_defpct, rune_def, healing, rune_healingpct, rune_healing);
        }

        public void init(string formula, float deffactor, float def, float rune_defpct, float rune_def, float healing, float rune_healingpct, float rune_healing)
        {
            // The buff terms are fixed at zero here, so any buff_ placeholder in the formula
            // always contributes 0.
            float buff_healingpct = 0;
            float buff_atkpct = 0;
            float buff_critdmgpct = 0;
            float buff_defpct = 0;

            // Longer names are replaced before the names they contain, such as rune_healingpct
            // before rune_healing before healing, and deffactor before def. If "def" were replaced
            // first, "deffactor" would become a number followed by "factor". formula must not be
            // null, since Replace is called on it.
            formula = formula.Replace("buff_healingpct", buff_healingpct.ToString("F2", CultureInfo.InvariantCulture));
            formula = formula.Replace("rune_healingpct", rune_healingpct.ToString("F2", CultureInfo.InvariantCulture));
            formula = formula.Replace("rune_healing", rune_healing.ToString("F2", CultureInfo.InvariantCulture));
            formula = formula.Replace("healing", healing.ToString("F2", CultureInfo.InvariantCulture));
            formula = formula.Replace("buff_atkpct", buff_atkpct.ToString("F2", CultureInfo.InvariantCulture));
            formula = formula.Replace("buff_critdmgpct", buff_critdmgpct.ToString("F2", CultureInfo.InvariantCulture));
            // Values are written with two decimals and a point as decimal mark, e.g. 0.125 becomes
            // "0.13", which rounds the inputs before the formula is evaluated.
            formula = formula.Replace("buff_defpct", buff_defpct.ToString("F2", CultureInfo.InvariantCulture));
            formula = formula.Replace("rune_defpct", rune_defpct.ToString("F2", CultureInfo.InvariantCulture));
            formula = formula.Replace("rune_def", rune_def.ToString("F2", CultureInfo.InvariantCulture));
            formula = formula.Replace("deffactor", deffactor.ToString("F2", CultureInfo.InvariantCulture));
            formula = formula.Replace("def", def.ToString("F2", CultureInfo.InvariantCulture));

			DefenseMultiplier = (float)NMUtils.NMFormula.BuildFromString(formula);
        }

        private float GetDefenseMultiplier()
        {
            return DefenseMultiplier;
        }

        public float AttackObject(CombatDamageCalculator target, Skill skill, out bool isCritical)
        {
            isCritical = false;

            // skill.GetDamage supplies both the raw damage and the critical flag that is handed
            // back to the caller.
            float totalDamage = skill.GetDamage(out isCritical);
            float defMultiplier = target.GetDefenseMultiplier();

            // dmg_total
            totalDamage = totalDamage > 0? totalDamage * defMultiplier : totalDamage;
            return totalDamage;
        }

    }
}
