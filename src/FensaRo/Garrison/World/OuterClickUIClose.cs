using System.Collections;
using UnityEngine;
using FensaRo.Garrison.Combat;
using FensaRo.Garrison.Common;

namespace FensaRo.Garrison.World
{
    /// <summary>
    /// This script is meant to be attached to a GameObject that's meant to cover whole screen to receive
    /// "Outer-Click" navigation event to navigate back to main screen or match end/result view
    /// </summary>
    public class OuterClickUIClose : MonoBehaviour
	{
        /// <summary>
        /// Void wrapper so the backdrop's click event can start the coroutine.
        /// </summary>
        public void CloseCurrentUI()
        {
            StartCoroutine(CloseCurrentUICoroutine());
        }

        /// <summary>
        /// Does nothing when already on MAIN. On the daily reward screen, one extra frame passes
        /// before the end-of-frame wait.
        /// </summary>
        public IEnumerator CloseCurrentUICoroutine()
        {
            //wait a frame on the daily reward screen
            if (WorldManager.Instance.CurrentGarrison == WorldStage.DAILYREWARD)
            {
                yield return null;
            }
            //if already in main, don't push back to main
            if (WorldManager.Instance.CurrentGarrison != WorldStage.MAIN)
            {
                // Defers the stage switch until the current frame, including the click that
                // triggered it, has finished.
                yield return new WaitForEndOfFrame();
                WorldManager.Instance.PushNext(WorldStage.MAIN, false);
            }
        }

        public void ReturnToMatchEnd()
        {
            StartCoroutine(ReturnToMatchEndCoroutine());
        }

        public IEnumerator ReturnToMatchEndCoroutine()
        {
            //wait a frame if not on the stats screen
            if (CombatManager.Instance.CurrentCombat != CombatStage.STATS)
            {
                // Only STATS switches at the end of the current frame; other stages wait one frame
                // more.
                yield return null;
            }
            //switch to match end
            yield return new WaitForEndOfFrame();
            CombatManager.Instance.PushNext(CombatStage.MATCHEND, false);
        }

        public void CloseRewardPage()
        {
            StartCoroutine(CloseRewardPageCoroutine());
        }

        public IEnumerator CloseRewardPageCoroutine()
        {
            yield return new WaitForEndOfFrame();
            // The backdrop must be a direct child of the page. If the parent lacks the component,
            // nothing is closed.
            RewardViewUI tempRVU = transform.parent.GetComponent<RewardViewUI>();
            if (tempRVU)
            {
                WorldManager.Instance.PushNext(WorldStage.MAIN, false);
            }
        }

        public void CloseRewardCollectedPage()
        {
            StartCoroutine(CloseRewardCollectedPageCoroutine());
        }

        public IEnumerator CloseRewardCollectedPageCoroutine()
        {
            yield return new WaitForEndOfFrame();
            RewardCollectedViewUI tempRCVU = transform.parent.GetComponent<RewardCollectedViewUI>();
            if (tempRCVU)
            {
                //turn off UI
                tempRCVU.gameObject.SetActive(false);
                tempRCVU.InvokeAllActions();
            }
        }

        public void CloseSettingsPage()
        {
            StartCoroutine(CloseSettingsPageCoroutine());
        }

        public IEnumerator CloseSettingsPageCoroutine()
        {
            yield return new WaitForEndOfFrame();
            SettingsViewUI tempSVU = transform.parent.GetComponent<SettingsViewUI>();
            if (tempSVU)
            {
                //turn off UI
                tempSVU.OnBackClicked();
            }
        }

        public void ClosePrivacyPage()
        {
            StartCoroutine(ClosePrivacyPageCoroutine());
        }

        public IEnumerator ClosePrivacyPageCoroutine()
        {
            yield return new WaitForEndOfFrame();
            PrivacyView tempP = transform.parent.GetComponent<PrivacyView>();
            if (tempP)
            {
                //turn off UI
                tempP.ClosePage();
            }
        }

    }
}
