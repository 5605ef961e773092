/*
 * Static text helpers: striking text through with a combining character, expanding the tags in
 * skill descriptions with skill and buff data, and checking or removing symbols in names with
 * regular expressions.
 */
using UnityEngine;
using System.Text.RegularExpressions;
using FensaRo.Garrison.Manager;

namespace FensaRo.Garrison.Common
{
    public class UITextHelper : MonoBehaviour
    {
        #region Strike-through text
        /// <summary>
        /// Call this function to strike through given text 
        /// this function will add strike-through to each character
        /// </summary>
        public static string StrikeThrough(string s)
        {
            string strikethrough = string.Empty;
            foreach(char c in s)
            {
                strikethrough = strikethrough + c + '\u0336';
            }

            return strikethrough;
        }
        #endregion

        #region Set skill description

        /// <summary>
        /// Call this function to get skill in-game description since skill description contains custom tag
        /// this function replace custom tag with the data information from corresponding skill
        /// </summary>
        public static string GetSkillDescription(SkillInfo _MySkill)
        {
            string skillDesc = LOC.TXT(_MySkill.element.skill_name + "_DESC");
            // Tags sit between pairs of '@', so after the split every odd index is a tag. For
            // example, "Deals @damage_coefficient@ damage" gives ["Deals ", "damage_coefficient",
            // " damage"].
            string[] splitString = skillDesc.Split('@');
            for (int i = 0; i < splitString.Length; i++)
            {
                if (i % 2 == 1)
                {
                    if (splitString[i].Contains("buff"))
                    {
                        // A buff tag has the form "name#id", e.g. "buff_duration#12" looks up buff
                        // 12 at the skill's level.
                        string[] buffComponent = splitString[i].Split('#');
                        switch (buffComponent[0])
                        {
                            case "buff_duration":
                                int buffDurationId = -1;
                                if (int.TryParse(buffComponent[1], out buffDurationId))
                                {
                                    BuffInfo buff = GarrisonSingleton<BuffManager>.Instance.GetBuffByIdAndLevel(buffDurationId, _MySkill.element.skill_level);
                                    splitString[i] = buff.element.buff_duration.ToString();
                                }
                                break;
                            case "buff_value":
                                int buffValueId = -1;
                                if (int.TryParse(buffComponent[1], out buffValueId))
                                {
                                    BuffInfo buff = GarrisonSingleton<BuffManager>.Instance.GetBuffByIdAndLevel(buffValueId, _MySkill.element.skill_level);
                                    // Shown as a positive percentage, so a buff value of -0.25
                                    // becomes "25%".
                                    splitString[i] = Mathf.RoundToInt(Mathf.Abs(buff.element.buff_value * 100)).ToString() + "%";
                                }
                                break;
                        }
                    }
                    else
                    {
                        switch (splitString[i])
                        {
                            case "damage_coefficient":
                                // A coefficient of 1.5 is shown as "150%".
                                splitString[i] = (Mathf.RoundToInt(_MySkill.element.damage_coefficient * 100)).ToString() + "%";
                                break;
                            default:
                                break;
                        }
                    }
                }
            }

            // Joining with no separator drops the '@' signs; tags that are not recognised, or
            // whose id does not parse, stay in the text as their bare name.
            return string.Join(string.Empty, splitString);
        }
        #endregion

        #region Validate name

        /// <summary>
        /// Character class of the punctuation that names may not contain; the surrounding ".*" and
        /// "+" make the regex match any string that contains at least one of these characters.
        /// </summary>
        private const string illegalNameSymbols = @"[-!$%^&*#@()_+|~=`{}\[\]:"";'<>?,.\/\\]";
        private static Regex detectIllegalNameSymbols = new Regex(@".*" + illegalNameSymbols + "+.*");

        /// <summary>
        /// Apostrophe and backslash.
        /// </summary>
        private const string illegalEscapeSymbolsPattern = @"['\\]";
        private static Regex detectIllegalEscapeSymbols = new Regex(@".*" + illegalEscapeSymbolsPattern + "+.*");

        public static bool DoesNameHaveIllegalSymbols(string newName)
        {
            return detectIllegalNameSymbols.IsMatch(newName);
        }

        public static bool DoesStringHaveIllegalEscapeSymbols(string s)
        {
            return detectIllegalEscapeSymbols.IsMatch(s);
        }

        public static string RemoveIllegalEscapeSymbols(string s)
        {
            // Removes every apostrophe and backslash, e.g. "it's" becomes "its".
            return Regex.Replace(s, illegalEscapeSymbolsPattern, string.Empty);
        }

        #endregion
    }
}
