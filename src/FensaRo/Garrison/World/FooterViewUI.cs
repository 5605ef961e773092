using UnityEngine;
using UnityEngine.UI;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Manager;

namespace FensaRo.Garrison.World
{
    /// <summary>
    /// The world hub's bottom bar. WorldUIManager shows it with the main, settings and campaign
    /// stages; its texts are localized by their object names.
    /// </summary>
    public class FooterViewUI : ScreenElement
    {
        [Header("Localization")]
        public Text[] AllLocalizationTextField;

        void Start()
        {
            foreach (Text text in AllLocalizationTextField)
                text.text = LOC.TXT("__" + text.name);
        }
    }
}
