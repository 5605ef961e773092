/*
 * Locates a UI object by HighlightCanvasElementName when its animator state is entered, then binds
 * its buttons to the continue trigger and optionally highlights it. The search runs through the
 * world UI, the UI camera and the tutorial manager hierarchies, including inactive objects when
 * FindInactive is set. GameObject.Find or the message view serve as the last fallback. In child
 * mode, the found object is only a parent, and the button object is its child at ButtonChildIndex.
 * The object goes to the tutorial manager's ContinueTutorialUntilGOActive coroutine with
 * InitTargetButton or InitTargetChildButton as callback; both go through InitButtonClick.
 * OnStateExit removes the listeners and restores the saved interactable state.
 */
using FensaRo.Garrison.World;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static FensaRo.Garrison.Utils.MySqlSerialization;
using FensaRo.Garrison.Common;

namespace FensaRo.Garrison.Tutorial
{
	public class HighlightWorldButton : TutorialHighlightAction
	{
        /// <summary>
        /// When set, blocks held by the tutorial UI manager are destroyed on exit.
        /// </summary>
        public bool IsBlockingOtherButton;
        /// <summary>
        /// Passed to every GetComponentsInChildren call below; when true, inactive objects are
        /// searched as well.
        /// </summary>
        public bool FindInactive = true;
        /// <summary>
        /// Zero selects the plain element highlight; any other value highlights an area of this
        /// size at the button's position.
        /// </summary>
        public Vector2 ButtonSize = Vector2.zero;
        /// <summary>
        /// When set, the named object is treated as a parent, and its child at ButtonChildIndex is
        /// the target.
        /// </summary>
        public bool IsButtonChildObject;
        public int ButtonChildIndex;
        /// <summary>
        /// When set, the target is the first Button on or under that child, not the child itself.
        /// </summary>
        public bool IsButtonChildOfChild;
        /// <summary>
        /// When set, ButtonChildIndex is overwritten on every entry from an animator integer chosen
        /// by the current tutorial stage.
        /// </summary>
        public bool IsGeneric;
        /// <summary>
        /// When set, exit puts up a click blocker with scale 1 and zero offset and size.
        /// </summary>
        public bool ContinueBlocking;


        private Button _TargetButton;
        /// <summary>
        /// Kept as a field so the very same delegate instance can be removed on exit;
        /// RemoveListener only matches the instance that was added.
        /// </summary>
        private UnityAction _TargetAction;
        /// <summary>
        /// Every Button under the target object; each one gets the continue listener.
        /// </summary>
        private List<Button> _BindClickEventButtons = new List<Button>();
        /// <summary>
        /// Records the target button's interactable state from before this action: -1 means nothing
        /// was recorded, 0 means it was not interactable, and 1 means it was.
        /// </summary>
        private int _IsButtonInteractable = -1;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
            if (IsGeneric)
            {
                // The parameter name is built from the stage's string form; for a stage that
                // prints as 3, it reads "Tutorial3RespawnReminderCardIndex".
                ButtonChildIndex = animator.GetInteger("Tutorial" + GameFlow.Instance.CurrentTutorialStage.ToString() + "RespawnReminderCardIndex");
            }
            _TutorialUIManager = animator.GetComponentInChildren<TutorialUIManager>(true);

            if (IsButtonChildObject)
            {
                GameObject ButtonParentGO = null;
                // All three hierarchies are collected before searching. The parent search checks
                // the world UI, then the UI camera, then the tutorial manager.
                RectTransform[] _Children = WorldManager.Instance._UI.GetComponentsInChildren<RectTransform>(FindInactive);
                RectTransform[] _TutorialMgrChildren = WorldManager.Instance.TutorialMgr.GetComponentsInChildren<RectTransform>(FindInactive);
                RectTransform[] _StaticChildren = UICamera.Instance.GetComponentsInChildren<RectTransform>(FindInactive);

                bool IsFoundParent = false;
                // The first exact name match wins, so later objects with the same name are never
                // chosen.
                foreach (var temp_child in _Children)
                {
                    if (temp_child.name == HighlightCanvasElementName)
                    {
                        ButtonParentGO = temp_child.gameObject;
                        IsFoundParent = true;
                        break;
                    }
                }
                if (!IsFoundParent)
                {
                    foreach (var temp_child in _StaticChildren)
                    {
                        if (temp_child.name == HighlightCanvasElementName)
                        {
                            ButtonParentGO = temp_child.gameObject;
                            IsFoundParent = true;
                            break;
                        }
                    }
                }
                if (!IsFoundParent)
                {
                    foreach (var temp_child in _TutorialMgrChildren)
                    {
                        if (temp_child.name == HighlightCanvasElementName)
                        {
                            ButtonParentGO = temp_child.gameObject;
                            IsFoundParent = true;
                            break;
                        }
                    }
                }
                if (!IsFoundParent)
                {
                    // GameObject.Find only returns active objects, so this last fallback cannot
                    // find an inactive parent.
                    var _ButtonParent = GameObject.Find(HighlightCanvasElementName);
                    if (_ButtonParent)
                    {
                        ButtonParentGO = _ButtonParent;
                    }
                    else
                    {
                        Debug.LogError("Can not find button parent!");
                        return;
                    }
                }
                // GetChild throws for an index outside the child range; for example, index 3 on a
                // parent with three children.
                var ButtonGO = ButtonParentGO.transform.GetChild(ButtonChildIndex);
                if (ButtonGO)
                {
                    if (IsButtonChildOfChild)
                    {
                        // The default GetComponentInChildren overload skips inactive objects; if
                        // no Button is found, no coroutine is started and nothing is bound.
                        Button _targetButton = ButtonGO.GetComponentInChildren<Button>();
                        if (_targetButton)
                        {
                            WorldManager.Instance.TutorialMgr.StartCoroutine(
                                WorldManager.Instance.TutorialMgr.ContinueTutorialUntilGOActive(_targetButton.gameObject, animator, InitTargetChildButton));
                        }
                    }
                    else {
                        WorldManager.Instance.TutorialMgr.StartCoroutine(
                            WorldManager.Instance.TutorialMgr.ContinueTutorialUntilGOActive(ButtonGO.gameObject, animator, InitTargetChildButton));
                    }
                    
                }
            }
            else // find the game object
            {
                GameObject ButtonGO = null;
                RectTransform[] _Children = WorldManager.Instance._UI.GetComponentsInChildren<RectTransform>(FindInactive);
                RectTransform[] _TutorialChildren = WorldManager.Instance.TutorialMgr.GetComponentsInChildren<RectTransform>(FindInactive);
                RectTransform[] _CameraChildren = UICamera.Instance.GetComponentsInChildren<RectTransform>(FindInactive);
                // Here the order is world UI, then UI camera, then tutorial manager, matching the
                // parent search above.
                bool IsFound = false;
                foreach (var temp_child in _Children)
                {
                    if (temp_child.name == HighlightCanvasElementName)
                    {
                        ButtonGO = temp_child.gameObject;
                        IsFound = true;
                        break;
                    }
                }
                if (!IsFound)
                {
                    foreach (var temp_child in _CameraChildren)
                    {
                        if (temp_child.name == HighlightCanvasElementName)
                        {
                            ButtonGO = temp_child.gameObject;
                            IsFound = true;
                            break;
                        }
                    }
                }
                if (!IsFound)
                {
                    foreach (var temp_child in _TutorialChildren)
                    {
                        if (temp_child.name == HighlightCanvasElementName)
                        {
                            ButtonGO = temp_child.gameObject;
                            // IsFound is not set in this loop; the null check on ButtonGO below
                            // decides whether the message view is searched.
                            break;
                        }
                    }
                }
                if (ButtonGO == null)
                {
                    // Last fallback: the message view hierarchy. If the object is not there
                    // either, the action logs an error and stops.
                    var _msgChildren = UIMessageView.Instance.GetComponentsInChildren<RectTransform>(FindInactive);
                    foreach (var temp_child in _msgChildren)
                    {
                        if (temp_child.name == HighlightCanvasElementName)
                        {
                            ButtonGO = temp_child.gameObject;
                            IsFound = true;
                            break;
                        }
                    }
                    if (ButtonGO == null)
                    {
                        Debug.LogError("Can not find button GO!");
                        return;
                    }
                }
                WorldManager.Instance.TutorialMgr.StartCoroutine(
                    WorldManager.Instance.TutorialMgr.ContinueTutorialUntilGOActive(ButtonGO, animator, InitTargetButton));
            }
        }


		public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // Removes the shared delegate from every bound button, so clicks after this state no
            // longer set the continue trigger.
            foreach (Button _button in _BindClickEventButtons)
            {
                _button.onClick.RemoveListener(_TargetAction);
            }

            // The saved state is restored only if InitButtonClick recorded one; -1 means the
            // button was never changed.
            if (_TargetButton && _IsButtonInteractable >= 0)
            {
                _TargetButton.targetGraphic.raycastTarget = _IsButtonInteractable == 1;
                _TargetButton.interactable = _IsButtonInteractable == 1;
            }
            if (IsBlockingOtherButton)
            {
                _TutorialUIManager.DestroyBlocks();
            }
            if (IsHighlighting)
            {
                _TutorialUIManager.ToggleHighlightCanvasElement(false, false, null);
            }
            // The blocker is put up after the highlight is cleared, so clicks stay blocked as the
            // state leaves.
            if (ContinueBlocking)
            {
                float scale = 1f;
                Vector3 offset = Vector3.zero;
                Vector2 size = Vector2.zero;

                _TutorialUIManager.BlockToClickUIElement(scale, offset, size);
            }
		}

       
        /// <summary>
        /// Binds clicks first, then highlights either the object itself or, when ButtonSize is
        /// non-zero, an area of ButtonSize at the object's world position. InitTargetChildButton
        /// below does exactly the same.
        /// </summary>
        public void InitTargetButton(GameObject buttonGO, Animator animator)
        {
            InitButtonClick(buttonGO, animator);
            if (IsHighlighting)
            {
                if (ButtonSize == Vector2.zero)
                {
                    _TutorialUIManager.ToggleHighlightCanvasElement(true, IsInTutorialCanvas, buttonGO, IsHand, PointerIndex, IsBlocking, IsPulsing);
                }
                else {
                    _TutorialUIManager.ToggleHighlightCanvasElementWithSize(buttonGO.transform.position, ButtonSize, true, IsInTutorialCanvas, buttonGO, IsHand, PointerIndex, IsBlocking, IsPulsing);
                }
            }
        }

        public void InitTargetChildButton(GameObject buttonGO, Animator animator)
        {
            InitButtonClick(buttonGO, animator);
            if (IsHighlighting)
            {
                if (ButtonSize == Vector2.zero)
                {
                    _TutorialUIManager.ToggleHighlightCanvasElement(true, IsInTutorialCanvas, buttonGO, IsHand, PointerIndex, IsBlocking, IsPulsing);
                }
                else
                {
                    _TutorialUIManager.ToggleHighlightCanvasElementWithSize(buttonGO.transform.position, ButtonSize, true, IsInTutorialCanvas, buttonGO, IsHand, PointerIndex, IsBlocking, IsPulsing);
                }
            }
        }

        /// <summary>
        /// The first Button found becomes the target whose state is saved; every Button under the
        /// object gets the listener. If no Button is found, nothing is bound, though the
        /// bound-button list is still replaced.
        /// </summary>
        public void InitButtonClick(GameObject ButtonGO, Animator animator)
        {
            if (ButtonGO)
            {
                _TargetButton = ButtonGO.GetComponentInChildren<Button>();
                _BindClickEventButtons = new List<Button>(ButtonGO.GetComponentsInChildren<Button>());

                if (_TargetButton)
                {
                    // The previous state is saved as 1 or 0 before raycast and interactable are
                    // forced on, so a disabled button becomes clickable for the tutorial and is
                    // restored on exit.
                    _IsButtonInteractable = _TargetButton.interactable ? 1 : 0;
                    _TargetButton.targetGraphic.raycastTarget = true;
                    _TargetButton.interactable = true;

                    // A new delegate is made on each binding and captures this animator, so a
                    // click sets ContinueTriggerName on it.
                    _TargetAction = () => animator.SetTrigger(ContinueTriggerName);

                    foreach (Button _button in _BindClickEventButtons) 
                    {
                        _button.onClick.AddListener(_TargetAction);
                    }
                }
            }
        }

    }
}
