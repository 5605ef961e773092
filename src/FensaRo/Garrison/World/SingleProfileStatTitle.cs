/*
 * Sets a profile section heading from a localization key.
 */
using UnityEngine;
using UnityEngine.UI;
using FensaRo.Garrison.Manager;

namespace FensaRo.Garrison.World
{
    public class SingleProfileStatTitle : MonoBehaviour
    {
        public Text StatTitle;
        public void InitThisStatTitle(string statTitle)
        {
            // Unlike SingleProfileStat, the key is used as given, with no prefix or case change.
            StatTitle.text = LOC.TXT(statTitle);
        }
    }
}
