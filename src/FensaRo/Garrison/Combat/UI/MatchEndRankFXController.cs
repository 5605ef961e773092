/*
 * Drives the match-end rank display: the badge, the title and a row of MatchEndRankStar slots. A
 * caller stores the new rank with SetNewRankInfoValues and draws the current star row with
 * InitRankStars. It then calls the star, FX and badge methods to play gained or lost stars, the
 * rank-up or rank-down effects, and the badge swap. The badge animation is only armed by
 * StartRankUpAnimation or StartRankDownAnimation. Its trigger fires from OnEnable after a short
 * delay, so a flag set after the object is already enabled has no effect until it is enabled
 * again. _lastEnabledStarIndex is the shared cursor that the star gain and lose methods move.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace FensaRo.Garrison.Combat.UI
{
    public class MatchEndRankFXController : MonoBehaviour
    {
        [Header("UI Elements")]
        public MatchEndMenu ParentView;
        public Image RankBadge;
        public Text RankTitle;
        /// <summary>
        /// Set by SetNewRankInfoValues and held until ShowNewBadge copies them onto the badge and
        /// title.
        /// </summary>
        private Sprite newRankIcon;
        private string newRankTitle;
        /// <summary>
        /// Number of star slots for the new rank; the rank-up and rank-down star methods redraw the
        /// row with this count.
        /// </summary>
        private int newTotalActiveStars;

        [Header("Badge FX Elements")] 
        public Animator BadgeController;
        public GameObject RankUpFX;
        public GameObject RankDownFX;
        
        [Header("Star FX Elements")]
        public MatchEndRankStar[] RankedStarControllers;
        /// <summary>
        /// -1 means no star has been lit yet. SetActiveRankStars moves it to the highest lit slot,
        /// but leaves it unchanged when no slot is lit.
        /// </summary>
        private int _lastEnabledStarIndex = -1;
        /// <summary>
        /// Used by PlayRankUpStarsAnimations as the first slot to switch off, and by
        /// PlayRankDownStarsAnimation as the lit-star count.
        /// </summary>
        private int _earnedStarsAfterRankUp;

        private const string RANK_UP_TRIGGER = "PlayRankUp";
        private const string RANK_DOWN_TRIGGER = "PlayRankDown";
        private bool playRankUpDelayedTrigger;
        private bool playRankDownDelayedTrigger;
        /// <summary>
        /// The badge coroutine waits this many seconds, and the same value is passed to each star
        /// as its own delay.
        /// </summary>
        private const float ANIMATION_START_DELAY = 0.5f;

        /// <summary>
        /// Both effect objects start hidden, so they appear only when PlayRankUpFX or
        /// PlayRankDownFX is called.
        /// </summary>
        private void Awake()
        {
            RankUpFX.SetActive(false);
            RankDownFX.SetActive(false);
        }

        void OnEnable()
        {
            if (playRankDownDelayedTrigger || playRankUpDelayedTrigger)
            {
                StartCoroutine(PlayDelayedRankAnimations());
            }
        }

        /// <summary>
        /// If both flags are set, only the rank-up trigger is sent.
        /// </summary>
        IEnumerator PlayDelayedRankAnimations()
        {
            yield return new WaitForSeconds(ANIMATION_START_DELAY);
            
            if (playRankUpDelayedTrigger)
            {
                BadgeController.SetTrigger(RANK_UP_TRIGGER);
            }
            else if (playRankDownDelayedTrigger)
            {
                BadgeController.SetTrigger(RANK_DOWN_TRIGGER);
            }
        }

        /// <summary>
        /// Only records the request; BadgeController receives the trigger on the next OnEnable.
        /// </summary>
        public void StartRankUpAnimation()
        {
            playRankUpDelayedTrigger = true;
        }

        public void StartRankDownAnimation()
        {
            playRankDownDelayedTrigger = true;
        }

        public void SetNewRankInfoValues(Sprite newBadge, string newTitle, int newActiveStarCount)
        {
            newRankIcon = newBadge;
            newRankTitle = newTitle;
            newTotalActiveStars = newActiveStarCount;
        }

        public void InitRankStars(int activeStars, int earnedStars, int earnedStarsAfterRankUp)
        {
            _earnedStarsAfterRankUp = earnedStarsAfterRankUp;
            SetActiveRankStars(activeStars, earnedStars);
        }

        /// <summary>
        /// Shows the slots below activeStars and hides the rest, then lights the shown slots below
        /// earnedStars. For example, activeStars 5 and earnedStars 3 show slots 0–4, light slots
        /// 0–2, and leave the cursor at 2.
        /// </summary>
        private void SetActiveRankStars(int activeStars, int earnedStars)
        {

            Debug.LogFormat("SetActiveRankStars: activeStars {0}, earnedStars {1} ", activeStars, earnedStars);
            for (var i = 0; i < RankedStarControllers.Length; i++)
            {
                MatchEndRankStar starController = RankedStarControllers[i];
                var isStarActiveSlot = i < activeStars;

                
                starController.gameObject.SetActive(isStarActiveSlot);

                if (isStarActiveSlot)
                {
                    var isOnStar = i < earnedStars;
                
                    starController.InitStarImage(isOnStar);

                    if (isOnStar)
                    {
                        _lastEnabledStarIndex = i;
                    }
                }
            }
        }

        /// <summary>
        /// Moves the cursor to the next slot and arms that slot's gain animation. With the cursor
        /// at 2, slot 3 is armed, and the animation plays when that star is enabled or asked to
        /// play.
        /// </summary>
        public void PlayStarGainAnimation()
        {
            _lastEnabledStarIndex++;
            Mathf.Clamp(_lastEnabledStarIndex, 0, newTotalActiveStars);
            RankedStarControllers[_lastEnabledStarIndex].PrepStarGainAnimation(ANIMATION_START_DELAY);
        }
        
        /// <summary>
        /// Arms the lose animation on the current last lit slot, then steps the cursor back. With
        /// the cursor at 3, slot 3 is armed and the cursor becomes 2.
        /// </summary>
        public void PlayStarLoseAnimation()
        {
            RankedStarControllers[_lastEnabledStarIndex].PrepStarLoseAnimation(ANIMATION_START_DELAY);
            _lastEnabledStarIndex--;
            Mathf.Clamp(_lastEnabledStarIndex, 0, newTotalActiveStars);
        }

        public void PlayRankUpFX()
        {
            RankUpFX.SetActive(true);
        }

        /// <summary>
        /// Redraws the row at the new rank's slot count with no slot lit, then sends the off
        /// trigger to every slot from _earnedStarsAfterRankUp to the end of the array.
        /// </summary>
        public void PlayRankUpStarsAnimations()
        {
            SetActiveRankStars(newTotalActiveStars, 0);

            //disable extra stars
            for (var i=_earnedStarsAfterRankUp; i<RankedStarControllers.Length; i++)
            {
                RankedStarControllers[i].ToggleStarImage(false);
            }
            
        }

        public void PlayRankDownFX()
        {
            RankDownFX.SetActive(true);
        }

        /// <summary>
        /// Redraws the row at the new slot count with _earnedStarsAfterRankUp slots lit, then sends
        /// the on trigger to every star controller, hidden ones included.
        /// </summary>
        public void PlayRankDownStarsAnimation()
        {
            SetActiveRankStars(newTotalActiveStars, _earnedStarsAfterRankUp);

            // turn all stars on
            foreach (var rankStar in RankedStarControllers)
            {
                rankStar.ToggleStarImage(true);
            }
        }

        /// <summary>
        /// Shows whatever SetNewRankInfoValues stored, so that call must come first.
        /// </summary>
        public void ShowNewBadge()
        {
            RankBadge.sprite = newRankIcon;
            RankTitle.text = newRankTitle;
        }
    }
}
