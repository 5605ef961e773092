/*
 * Works out a skill's normal and critical damage. It substitutes the owner's stats, rune bonuses
 * and buff values into two formula strings and evaluates each with
 * NMUtils.NMFormula.BuildFromString. init stores the inputs, sets the crit chance to owner chance
 * plus rune chance, and calls Rebuild, which caches both results. GetDamage then rolls against the
 * crit chance and returns one of the cached numbers. Until init runs, both cached damages and the
 * crit chance are 0, so GetDamage returns 0 with isCritical false.
 */
using System;
using System.Globalization;
using FensaRo.Utils;

namespace FensaRo.Garrison.Data.Skills
{

    public class Skill
    {

#region [Fields / Members]

        /// <summary>
        /// A fraction compared in IsCrit against a roll from 0.00 to 0.99. So 0.15 means 15
        /// percent, while 15 would crit every time.
        /// </summary>
        float CritChance;
        /// <summary>
        /// Cached formula results, refreshed only by Rebuild. Changing an input field without
        /// calling Rebuild leaves them stale.
        /// </summary>
        float skillDamage;
        float critDamage;

        // Attributes
        int SkillID;

        /// <summary>
        /// Formula texts holding token names that Rebuild replaces with numbers.
        /// </summary>
        string DamageFormula;
        string CritFormula;

        float pplDamageCoefficient; // players E will have a percentage of the owner damage
        float pplEDamageCoefficient; // players E will have a percentage of the owner damage

        // Attrib_hero & items
        // Attrib_hero
        float pplAttack;
        float pplHealing;
        float pplCritChance;
        float pplCritDmgPct;

        // Attrib_Items
        float runeCritChance;
        float runeAttackPct;
        float runeAttack;
        float runeCritDmgPct;
        float runeCritDmgExtra;
        float runeHealingPct;
        float runeHealing;
        float runeClassesPct;
        float runeClassesExtra;

        // Attrib_buffs (2 lvls)
        // Heal
        float buff_healingpct;
        // Atk
        float buff_atkpct;
        // Critdmg
        float buff_critdmgpct;
        // Def
        float buff_defpct;

        /// <summary>
        /// Set from init's cd argument. Its internal access lets other code in the assembly read
        /// it.
        /// </summary>
        internal float skillCooldown;
        internal long lastSkillTime;

        #endregion

#region Constructors

        /// <summary>
        /// Leaves both formulas null, so Rebuild fails on Replace until init has supplied them.
        /// </summary>
        public Skill()
        {
        }

        public Skill(int id, string dmg_formula, string crit_formula, float damage_coefficient, float e_damage_coefficient,
                     float ppl_attack, float ppl_healing, float ppl_critdmgpct, float ppl_critchance,
                     float rune_critchance, float rune_atkpct, float rune_atk, float rune_critpctdmg, float rune_critdmgextra,
                     float rune_healingpct, float rune_healing, float rune_classespct, float rune_classesextra, float cd)
        {
            init(id, dmg_formula, crit_formula, damage_coefficient, e_damage_coefficient,
                    ppl_attack, ppl_healing, ppl_critdmgpct, ppl_critchance,
                    rune_critchance, rune_atkpct, rune_atk, rune_critpctdmg, rune_critdmgextra,
                    rune_healingpct, rune_healing, rune_classespct, rune_classesextra, cd);
        }

#endregion

#region [Knobs / Getters from External]

        /// <summary>
        /// Can be called again to reconfigure an existing skill. It overwrites every input and
        /// recomputes the crit chance and both damages.
        /// </summary>
        public void init(int id, string dmg_formula, string crit_formula, float damage_coefficient, float e_damage_coefficient,
            float ppl_attack, float ppl_healing, float ppl_critdmgpct, float ppl_critchance,
            float rune_critchance, float rune_atkpct, float rune_atk, float rune_critpctdmg, float rune_critdmgextra,
            float rune_healingpct, float rune_healing, float rune_classespct, float rune_classesextra, float cd)
        {

            // Attributes
            SkillID = id;
            DamageFormula = dmg_formula;
            CritFormula = crit_formula;

            pplAttack = ppl_attack;
            pplHealing = ppl_healing;
            pplCritChance = ppl_critchance;
            pplCritDmgPct = ppl_critdmgpct;
            pplDamageCoefficient = damage_coefficient;
            pplEDamageCoefficient = e_damage_coefficient;

            // Attrib_Items
            runeCritChance = rune_critchance;
            runeAttackPct = rune_atkpct;
            runeAttack = rune_atk;
            runeCritDmgPct = rune_critpctdmg;
            runeCritDmgExtra = rune_critdmgextra;
            runeHealingPct = rune_healingpct;
            runeHealing = rune_healing;
            runeClassesPct = rune_classespct;
            runeClassesExtra = rune_classesextra;

            // Example: an owner chance of 0.10 and a rune chance of 0.05 give 0.15.
            CritChance = ppl_critchance + rune_critchance;
            this.skillCooldown = cd;

            Rebuild();
        }

        public int ID()
        {
            return SkillID;
        }
#endregion

#region [Drivers]
        /// <summary>
        /// Replace matches substrings, so longer token names must be replaced before names they
        /// contain. The order is rune_healingpct, then rune_healing, then healing; critdmgpct comes
        /// after both of its prefixed forms, and atk comes last. If healing went first with a value
        /// of 12.5, rune_healing would turn into rune_12.50 and never be filled in.
        /// </summary>
        internal void Rebuild()
        {
            string s = DamageFormula;
            // Values are written with two decimals and a point as decimal mark, as the parser reads
            // them.
            s = s.Replace("buff_healingpct", buff_healingpct.ToString("F2", CultureInfo.InvariantCulture));
            s = s.Replace("rune_healingpct", runeHealingPct.ToString("F2", CultureInfo.InvariantCulture));
            s = s.Replace("rune_healing", runeHealing.ToString("F2", CultureInfo.InvariantCulture));
            s = s.Replace("healing", pplHealing.ToString("F2", CultureInfo.InvariantCulture));

            s = s.Replace("buff_atkpct", buff_atkpct.ToString("F2", CultureInfo.InvariantCulture));
            s = s.Replace("buff_critdmgpct", buff_critdmgpct.ToString("F2", CultureInfo.InvariantCulture));
            s = s.Replace("buff_defpct", buff_defpct.ToString("F2", CultureInfo.InvariantCulture));


            s = s.Replace("rune_classesextra", runeClassesExtra.ToString("F2", CultureInfo.InvariantCulture));
            s = s.Replace("rune_classespct", runeClassesPct.ToString("F2", CultureInfo.InvariantCulture));
            s = s.Replace("rune_atkpct", runeAttackPct.ToString("F2", CultureInfo.InvariantCulture));
            s = s.Replace("rune_atk", runeAttack.ToString("F2", CultureInfo.InvariantCulture));
            s = s.Replace("rune_critdmgpct", runeCritDmgPct.ToString("F2", CultureInfo.InvariantCulture));
            s = s.Replace("rune_critdmg", runeCritDmgExtra.ToString("F2", CultureInfo.InvariantCulture));

            // e_damage_coefficient has to go first. Otherwise the damage_coefficient inside it
            // would be replaced, leaving e_ followed by a number.
            s = s.Replace("e_damage_coefficient", pplEDamageCoefficient.ToString("F2", CultureInfo.InvariantCulture));
            s = s.Replace("damage_coefficient", pplDamageCoefficient.ToString("F2", CultureInfo.InvariantCulture));
            s = s.Replace("critdmgpct", pplCritDmgPct.ToString("F2", CultureInfo.InvariantCulture));
            s = s.Replace("atk", pplAttack.ToString("F2", CultureInfo.InvariantCulture));

            // The crit formula gets the same replacements in the same order. A new token has to be
            // added to both blocks.
            string c = CritFormula;
            c = c.Replace("buff_healingpct", buff_healingpct.ToString("F2", CultureInfo.InvariantCulture));
            c = c.Replace("rune_healingpct", runeHealingPct.ToString("F2", CultureInfo.InvariantCulture));
            c = c.Replace("rune_healing", runeHealing.ToString("F2", CultureInfo.InvariantCulture));
            c = c.Replace("healing", pplHealing.ToString("F2", CultureInfo.InvariantCulture));

            c = c.Replace("buff_atkpct", buff_atkpct.ToString("F2", CultureInfo.InvariantCulture));
            c = c.Replace("buff_critdmgpct", buff_critdmgpct.ToString("F2", CultureInfo.InvariantCulture));
            c = c.Replace("buff_defpct", buff_defpct.ToString("F2", CultureInfo.InvariantCulture));


            c = c.Replace("rune_classesextra", runeClassesExtra.ToString("F2", CultureInfo.InvariantCulture));
            c = c.Replace("rune_classespct", runeClassesPct.ToString("F2", CultureInfo.InvariantCulture));
            c = c.Replace("rune_atkpct", runeAttackPct.ToString("F2", CultureInfo.InvariantCulture));
            c = c.Replace("rune_atk", runeAttack.ToString("F2", CultureInfo.InvariantCulture));
            c = c.Replace("rune_critdmgpct", runeCritDmgPct.ToString("F2", CultureInfo.InvariantCulture));
            c = c.Replace("rune_critdmg", runeCritDmgExtra.ToString("F2", CultureInfo.InvariantCulture));

            c = c.Replace("e_damage_coefficient", pplEDamageCoefficient.ToString("F2", CultureInfo.InvariantCulture));
            c = c.Replace("damage_coefficient", pplDamageCoefficient.ToString("F2", CultureInfo.InvariantCulture));
            c = c.Replace("critdmgpct", pplCritDmgPct.ToString("F2", CultureInfo.InvariantCulture));
            c = c.Replace("atk", pplAttack.ToString("F2", CultureInfo.InvariantCulture));

            // The formulas are evaluated once here; GetDamage returns these cached values without
            // running them again.
            skillDamage = (float)NMUtils.NMFormula.BuildFromString(s);
            critDamage = (float)NMUtils.NMFormula.BuildFromString(c);
        }

        /// <summary>
        /// isCritical tells the caller which of the two cached values came back.
        /// </summary>
        internal float GetDamage(out bool isCritical)
        {
            if (IsCrit(CritChance))
            {
                isCritical = true;
                return critDamage;
            }
            else
            {
                isCritical = false;
                return skillDamage;
            }
        }
#endregion

        /// <summary>
        /// Shared by every Skill instance and seeded once from the clock ticks truncated to int.
        /// </summary>
        static Random rand = new System.Random((int)DateTime.Now.Ticks);
        private bool IsCrit(float chance)
        {
            // Next(0, 100) yields 0 to 99, so the roll runs from 0.00 to 0.99. A chance of 0.25
            // crits on 25 of the 100 values; a chance of 1 or more always crits, and 0 or less
            // never does.
            return (rand.Next(0, 100) / 100f < chance);
        }
        
    }
}
