/*
 * Highlights the foot soldier position in whichever lane the local AEGIS hero is in when the
 * tutorial state is entered. The hero's z coordinate chooses one of two configured positions. That
 * single point goes to the tutorial UI manager found under the animator. When highlighting is off,
 * the canvas highlight is switched off instead.
 */
using FensaRo.Garrison.Combat;
using System.Collections.Generic;
using UnityEngine;

namespace FensaRo.Garrison.Tutorial
{
    public class HighlightLaneFootSoldier : TutorialAction
    {
        public bool IsHighlighting;

        public bool IsHand = true;
        public int PointerIndex;
        /// <summary>
        /// Needs two entries: index 0 is used when the hero is at positive z, index 1 otherwise.
        /// </summary>
        public Vector3[] FootSoldierPos;

        private TutorialUIManager _TutorialUIManager;
        /// <summary>
        /// Reused across entries and cleared first, so each entry passes exactly one point.
        /// </summary>
        private List<Vector3> _TargetWorldUnits = new List<Vector3>();

        public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
            var heroZTransform = CombatManager.Instance.LocalTeam.GetHeroByType(Utils.MySqlSerialization.ItemIDRef.AEGIS).transform;
            _TargetWorldUnits.Clear();
            // A z of exactly 0 falls to the else branch and picks FootSoldierPos[1].
            if (heroZTransform.transform.position.z > 0)// up lane
                _TargetWorldUnits.Add(FootSoldierPos[0]);
            else
                _TargetWorldUnits.Add(FootSoldierPos[1]);

            _TutorialUIManager = animator.GetComponentInChildren<TutorialUIManager>(true);
            if (IsHighlighting)
            {
                // An empty array of screen sizes is passed, so only the one world point, the hand
                // flag and the pointer index carry information.
                _TutorialUIManager.ToggleHighlightWorldElements(_TargetWorldUnits, new Vector2[0], IsHand, PointerIndex);
            }
            else
            {
                _TutorialUIManager.ToggleHighlightCanvasElement(false);
            }
        }
    }
}
