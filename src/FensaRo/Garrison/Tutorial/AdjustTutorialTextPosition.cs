/*
 * Moves the tutorial speech bubble when the state is entered, and can put it back when the state
 * is exited. The anchor is either re-pinned to a new anchor point and position, or the current
 * anchored position is shifted by an offset. The values from before the move are saved in
 * OnStateEnter and restored in OnStateExit only when MoveBackAfter is set.
 */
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
    public class AdjustTutorialTextPosition : TutorialAction
    {
        public bool IsAnchorMoved;

        public Vector2 TextAnchor;
        public Vector2 TextAnchoredPos;
        public Vector2 TutorialTextOffset;       

        public bool MoveBackAfter;

        /// <summary>
        /// Filled in OnStateEnter, which OnStateExit relies on; exit uses these cached references
        /// and does no lookup of its own.
        /// </summary>
        TutorialUIManager _TutorialUIManager;
        RectTransform _TutorialTextRT;

        Vector2 _PrevAnchor;
        Vector2 _PrevAnchoredPos;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
            _TutorialUIManager = animator.GetComponentInChildren<TutorialUIManager>(true);
            _TutorialTextRT = _TutorialUIManager.SpeechBubbleAnchor;

            if (IsAnchorMoved)
            {
                // Only anchorMax is saved, and restoring writes it to both min and max, which
                // matches the single-point anchor set on the next line.
                _PrevAnchor = _TutorialTextRT.anchorMax;
                _PrevAnchoredPos = _TutorialTextRT.anchoredPosition;
                _TutorialTextRT.anchorMax = _TutorialTextRT.anchorMin = TextAnchor;
                _TutorialTextRT.anchoredPosition = TextAnchoredPos;
            }
            else
            {
                _PrevAnchoredPos = _TutorialTextRT.anchoredPosition;
                // Offset mode adds to the current position; for example (100, 200) plus an offset
                // of (0, 50) gives (100, 250), and exit with MoveBackAfter returns to (100, 200).
                _TutorialTextRT.anchoredPosition += TutorialTextOffset;
            }
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (MoveBackAfter)
            {
                if (IsAnchorMoved)
                {
                    _TutorialTextRT.anchorMin = _TutorialTextRT.anchorMax = _PrevAnchor;
                    _TutorialTextRT.anchoredPosition = _PrevAnchoredPos;
                }
                else
                {
                    _TutorialTextRT.anchoredPosition = _PrevAnchoredPos;
                }
            }
        }
    }
}
