/*
 * Controls one star slot on the match-end rank display: a lit image, an unlit image, an Animator
 * and a lose-star effect. InitStarImage sets the lit or unlit image directly with no animation,
 * and ToggleStarImage changes it through Animator triggers. The gain and lose animations are
 * two-step. A Prep method records the request and its delay, and the trigger fires after that
 * delay once the object is enabled or PlayActiveStarAnimations is called. That lets
 * MatchEndRankFXController arm stars before they become visible.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace FensaRo.Garrison.Combat.UI
{
    public class MatchEndRankStar : MonoBehaviour
    {
        [Header("UI Elements")]
        [SerializeField] 
        private Image starOn;
        [SerializeField] 
        private Image starOff;
        
        [Header("FX Elements")] 
        [SerializeField]
        private GameObject loseStarFX;
        public Animator starController;

        private const string STAR_GAIN_TRIGGER = "PlayStarGain";
        private const string STAR_LOSE_TRIGGER = "PlayStarLose";
        private const string STAR_ON_TRIGGER = "ToggleStarOn";
        private const string STAR_OFF_TRIGGER = "ToggleStarOff";
        
        /// <summary>
        /// Once set, these flags are not cleared by anything here, so each later OnEnable starts
        /// the delayed trigger again.
        /// </summary>
        private bool playStarGainDelayedTrigger;
        private bool playStarLoseDelayedTrigger;

        /// <summary>
        /// Defaults to one second and is replaced by the delay passed to a Prep method;
        /// MatchEndRankFXController passes 0.5.
        /// </summary>
        private float _animationDelaySeconds = 1f;

        private void Awake()
        {
            loseStarFX.SetActive(false);
        }
        void OnEnable()
        {
            PlayActiveStarAnimations();
        }
        
        /// <summary>
        /// Lets a caller play an armed animation on a star that is already enabled. It does nothing
        /// unless a Prep method ran first.
        /// </summary>
        public void PlayActiveStarAnimations()
        {
            if (playStarGainDelayedTrigger || playStarLoseDelayedTrigger)
            {
                StartCoroutine(PlayDelayedStarAnimations());
            }
        }

        IEnumerator PlayDelayedStarAnimations()
        {
            yield return new WaitForSeconds(_animationDelaySeconds);
            
            // If both flags are set, only the gain trigger is sent.
            if (playStarGainDelayedTrigger)
            {
                starController.SetTrigger(STAR_GAIN_TRIGGER);
            }
            else if (playStarLoseDelayedTrigger)
            {
                starController.SetTrigger(STAR_LOSE_TRIGGER);
            }
        }

        public void PrepStarGainAnimation(float animationDelay)
        {
            playStarGainDelayedTrigger = true;
            _animationDelaySeconds = animationDelay;
        }

        public void PrepStarLoseAnimation(float animationDelay)
        {
            playStarLoseDelayedTrigger = true;
            _animationDelaySeconds = animationDelay;
        }

        /// <summary>
        /// Switches the two images instantly, with exactly one of them active.
        /// </summary>
        public void InitStarImage(bool enable)
        {
            starOn.gameObject.SetActive(enable);
            starOff.gameObject.SetActive(!enable);
        }
        
        /// <summary>
        /// Goes through the Animator rather than the images, so the visible change depends on the
        /// animator's transitions.
        /// </summary>
        public void ToggleStarImage(bool enable)
        {
            if (enable)
            {
                starController.SetTrigger(STAR_ON_TRIGGER);
            }
            else
            {
                starController.SetTrigger(STAR_OFF_TRIGGER);
            }
        }

        /// <summary>
        /// Shows the lose effect that Awake hid.
        /// </summary>
        public void PlayStarLoseFX()
        {
            loseStarFX.SetActive(true);
        }
    }
}
