/*
 * Fills one profile row with a localized stat label and its value text, which is shown as given.
 */
using UnityEngine;
using UnityEngine.UI;
using FensaRo.Garrison.Manager;

namespace FensaRo.Garrison.World
{
    public class SingleProfileStat : MonoBehaviour
    {
        public Text StatName;
        public Text StatContent;

        public void InitThisStat(string aName, string aContent)
        {
            // The key is "__" plus the upper-cased name, so "wins" becomes "__WINS".
            StatName.text = LOC.TXT("__"+aName.ToUpper());
            StatContent.text = aContent;
        }
    }
}
