/*
 * Opens one panel that shows exactly one of the privacy text and the terms text each time it is
 * opened, and hides the whole panel on close.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FensaRo.Garrison.World
{
    public class PrivacyView : MonoBehaviour
    {
        public GameObject PrivacyText;
        public GameObject TermsText;


        /// <summary>
        /// The view is activated first so that it can be opened from a closed state.
        /// </summary>
        public void InitPrivacy()
        {
            this.gameObject.SetActive(true);

            PrivacyText.SetActive(true);
            TermsText.SetActive(false);
        }

        public void InitTerms()
        {
            this.gameObject.SetActive(true);

            PrivacyText.SetActive(false);
            TermsText.SetActive(true);
        }

        public void ClosePage()
        {
            this.gameObject.SetActive(false);
        }
    }
}
