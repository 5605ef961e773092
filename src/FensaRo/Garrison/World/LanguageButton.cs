/*
 * Marks a language button as the chosen one by showing its highlight layer and making its Button
 * non-interactable while highlighted.
 */
using UnityEngine;
using UnityEngine.UI;
using static FensaRo.Garrison.Utils.MySqlSerialization;
using FensaRo.Garrison.Common;

namespace FensaRo.Garrison.World
{
    public class LanguageButton : MonoBehaviour
    {
        public LanguageSetting MyLanguageSetting;
        public GameObject HighlightLayer;

        public void ToggleHighlight(bool isHighlighted)
        {
            HighlightLayer.SetActive(isHighlighted);

            Button b = GetComponent<Button>();
            // The Button is optional; without one, only the highlight layer changes.
            if (b)
            {
                b.interactable = !isHighlighted;
            }
        }
    }
}
