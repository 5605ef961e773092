/*
 * Makes a chosen UI button the way to advance the tutorial, optionally with a highlight. On entry
 * it finds a RectTransform by HighlightCanvasElementName, searching CombatManager._UI first and
 * the TutorialManager's hierarchy second. That element, or its child at ButtonChildIndex, is
 * handed to a TutorialManager coroutine along with a callback. The callback, InitTargetButton or
 * InitTargetChildButton, makes the button clickable, makes clicks on it or its child buttons fire
 * ContinueTriggerName, and can show the highlight. OnStateExit detaches that click action,
 * optionally disables the button again, clears blocks and hides the highlight.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using BehaviorDesigner.Runtime;
using FensaRo.Garrison.UI;
using FensaRo.Garrison.Data;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Combat;
using FensaRo.Garrison.Combat.UI;
using static FensaRo.Garrison.Utils.MySqlSerialization;

namespace FensaRo.Garrison.Tutorial
{
    public class HighlightButton : TutorialHighlightAction
    {
        /// <summary>
        /// When true, exit leaves the button enabled and instead clears the tutorial blocks.
        /// </summary>
        public bool IsBlockingOtherButton;
        public bool IsButtonChildObject;
        public int ButtonChildIndex;

        public bool IsGeneric;

        Button _TargetButton;
        /// <summary>
        /// Stored so OnStateExit can remove the exact delegate that was added; RemoveListener only
        /// matches the same delegate instance.
        /// </summary>
        UnityEngine.Events.UnityAction _TargetAction;

        List<Button> _BindClickEventButtons = new List<Button>();

        public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
            if (IsGeneric)
            {
                // The card index comes from an animator integer whose name includes the current
                // stage; stage 3, for example, reads "Tutorial3RespawnReminderCardIndex".
                ButtonChildIndex = animator.GetInteger("Tutorial" + GameFlow.Instance.CurrentTutorialStage.ToString() + "RespawnReminderCardIndex");
            }

            _TutorialUIManager = animator.GetComponentInChildren<TutorialUIManager>(true);

            if (IsButtonChildObject)
            {
                GameObject parentGO = null;
                // Despite its name, this array comes from CombatManager._UI, and it is searched
                // first, so a name match there wins over one in the TutorialManager.
                RectTransform[] tutorialUIManagerRectTransforms = CombatManager.Instance._UI.GetComponentsInChildren<RectTransform>(true);
                RectTransform[] combatManagerRectTransforms = CombatManager.Instance.TutorialManager.GetComponentsInChildren<RectTransform>(true);
                bool IsTutorialUIHighlight = false;
                foreach (RectTransform tutorialUIManagerRectTransform in tutorialUIManagerRectTransforms)
                {
                    if (tutorialUIManagerRectTransform.name == HighlightCanvasElementName)
                    {
                        parentGO = tutorialUIManagerRectTransform.gameObject;
                        IsTutorialUIHighlight = true;
                        break;
                    }
                }

                if (!IsTutorialUIHighlight)
                {
                    foreach (RectTransform combatManagerRectTransform in combatManagerRectTransforms)
                    {
                        if (combatManagerRectTransform.name == HighlightCanvasElementName)
                        {
                            parentGO = combatManagerRectTransform.gameObject;
                            break;
                        }
                    }
                }

                // Picks the button by its position under the found element, so ButtonChildIndex
                // must be inside that element's child count.
                Transform button = parentGO.transform.GetChild(ButtonChildIndex);
                if (button)
                {
                    // The coroutine runs on the TutorialManager because a StateMachineBehaviour is
                    // not a MonoBehaviour and cannot start coroutines itself.
                    CombatManager.Instance.TutorialManager.StartCoroutine(CombatManager.Instance.TutorialManager.ContinueTutorialUntilGOActive(button.gameObject, animator, InitTargetChildButton));
                }
            }
            else
            {
                GameObject buttonGO = null;
                RectTransform[] tutorialUIManagerRectTransforms = CombatManager.Instance._UI.GetComponentsInChildren<RectTransform>(true);
                RectTransform[] combatManagerRectTransforms = CombatManager.Instance.TutorialManager.GetComponentsInChildren<RectTransform>(true);
                bool IsTutorialUIHighlight = false;
                foreach (RectTransform tutorialUIManagerRectTransform in tutorialUIManagerRectTransforms)
                {
                    if (tutorialUIManagerRectTransform.name == HighlightCanvasElementName)
                    {
                        buttonGO = tutorialUIManagerRectTransform.gameObject;
                        IsTutorialUIHighlight = true;
                        break;
                    }
                }

                if (!IsTutorialUIHighlight)
                {
                    foreach (RectTransform combatManagerRectTransform in combatManagerRectTransforms)
                    {
                        if (combatManagerRectTransform.name == HighlightCanvasElementName)
                        {
                            buttonGO = combatManagerRectTransform.gameObject;
                            break;
                        }
                    }
                }


                // Here the found element itself is treated as the button.
                CombatManager.Instance.TutorialManager.StartCoroutine(CombatManager.Instance.TutorialManager.ContinueTutorialUntilGOActive(buttonGO, animator, InitTargetButton));
            }

        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            foreach (Button b in _BindClickEventButtons)
            {
                // Unbinds the continue action from every button it was attached to, so later
                // clicks no longer advance the tutorial.
                b.onClick.RemoveListener(_TargetAction);
            }

            if (_TargetButton && !IsBlockingOtherButton)
            {
                _TargetButton.targetGraphic.raycastTarget = false;
                _TargetButton.interactable = false;
            }

            if (IsBlockingOtherButton)
            {
                _TutorialUIManager.DestroyBlocks();
            }

            if (IsHighlighting)
            {
                // Hides the highlight using a fixed set of arguments, the same ones used by
                // HighlightCanvasElement.
                _TutorialUIManager.ToggleHighlightCanvasElement(false, false, null, false, 0, true, true,false, -1);
            }
            
        }

        public void InitTargetButton(GameObject buttonGO, Animator animator)
        {
            InitButtonClick(buttonGO, animator);
            if (IsHighlighting)
            {
                // Blocking and pulsing are always on for a direct button, while the child-button
                // path uses the IsBlocking and IsPulsing fields.
                _TutorialUIManager.ToggleHighlightCanvasElement(true, IsInTutorialCanvas, buttonGO, IsHand, PointerIndex, true, true,false, -1);
            }
        }

        public void InitTargetChildButton(GameObject buttonGO, Animator animator)
        {
            TroopItem troopItem = buttonGO.GetComponent<SingleCombatCard>().TroopItem;

            InitButtonClick(buttonGO, animator);
            if (IsHighlighting)
            {
                _TutorialUIManager.ToggleHighlightCanvasElement(true, IsInTutorialCanvas, buttonGO, IsHand, PointerIndex, IsBlocking, IsPulsing, false, -1);
            }
        }

        public void InitButtonClick(GameObject ButtonGO, Animator animator)
        {
            if (ButtonGO)
            {
                _TargetButton = ButtonGO.GetComponent<Button>();
                // GetComponentsInChildren includes the object itself, but only active buttons, so
                // every active nested button also advances the tutorial.
                _BindClickEventButtons = ButtonGO.GetComponentsInChildren<Button>().ToList<Button>();
                if (_TargetButton)
                {
                    // Re-enables raycasts and interaction in case an earlier step disabled this
                    // button on exit.
                    _TargetButton.targetGraphic.raycastTarget = true;
                    _TargetButton.interactable = true;

                    // The lambda captures this state's animator, so any bound click fires that
                    // animator's continue trigger.
                    _TargetAction = () =>
                    {
                        animator.SetTrigger(ContinueTriggerName);
                    };

                    foreach(Button b in _BindClickEventButtons)
                    {
                        b.onClick.AddListener(_TargetAction);
                    }
                }
            }
        }
    }
}
