/*
 * Pans and zooms the combat camera to a target point, then advances the tutorial once MoveTime
 * seconds have passed. OnStateEnter saves the camera's smooth time, applies the tutorial zoom and
 * chooses EndLoc. The fixed value can be replaced by a lane preset, a hero's position or a
 * resource point preset, in that order, so a later option overrides an earlier one. OnStateUpdate
 * re-focuses on EndLoc every frame and fires ContinueTriggerName when time is up. OnStateExit
 * turns the tutorial zoom off and puts back the saved smooth time.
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
    public class CameraMove : TutorialAction
    {
        public Vector3 EndLoc;
        public float EndZoomSize;
        public float MoveTime;
        public float ZoomSpeed;

        public bool IsMovingToNearestFS;
        public bool IsMovingToNearestResPoint;
        public bool IsMovingToHero;

        public bool IsEnemy;

        /// <summary>
        /// Seconds spent in this state so far, not a 0 to 1 ratio; it is compared against MoveTime.
        /// </summary>
        private float _MoveRatio;

        public ItemIDRef TroopType;

        /// <summary>
        /// Two presets: index 0 is used when the checked hero has world z above 0, and index 1
        /// otherwise.
        /// </summary>
        public Vector3[] EndLocs;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
            // Saved before being overwritten so the camera's normal smoothing can be restored
            // after the move.
            _initCameraSmoothTime = CameraController.Instance.CameraSmoothTime;
            CameraController.Instance.CameraSmoothTime = MoveTime;
            CameraController.Instance.SetTutorialZoom(true, ZoomSpeed);
            CameraController.Instance.ZoomToSize(EndZoomSize);

            if (IsMovingToNearestFS)
            {
                if (CombatManager.Instance.LocalTeam.GetHeroByType(ItemIDRef.AEGIS).transform.position.z > 0)
                {
                    EndLoc = EndLocs[0];
                }
                else
                {
                    EndLoc = EndLocs[1];
                }
            }

            if (IsMovingToHero)
            {
                if (IsEnemy)
                {
                    // Reads the hero's position once at entry, so the camera does not follow the
                    // hero if it keeps moving.
                    EndLoc = CombatManager.Instance.RemoteTeams[0].GetHeroByType(TroopType).transform.position;
                }
                else
                {
                    EndLoc = CombatManager.Instance.LocalTeam.GetHeroByType(TroopType).transform.position;
                }
            }

            if (IsMovingToNearestResPoint)
            {
                // With no target troop type set, the method returns and keeps whatever EndLoc the
                // earlier branches chose.
                if (CombatManager.Instance.TutorialManager.TargetTroopType == ItemIDRef.NA)
                {
                    return;
                }
                else
                {
                    if (CombatManager.Instance.LocalTeam.GetHeroByType(CombatManager.Instance.TutorialManager.TargetTroopType).transform.position.z > 0)
                    {
                        EndLoc = EndLocs[0];
                    }
                    else
                    {
                        EndLoc = EndLocs[1];
                    }
                }
            }            
        }

        float _initCameraSmoothTime;

        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // Adds frame time in seconds; with MoveTime 1.5 at 60 fps the trigger fires after
            // about 91 frames, once the sum passes 1.5.
            _MoveRatio += Time.deltaTime;

            // Called every frame so the camera keeps heading toward EndLoc through the whole move.
            CameraController.Instance.Focus(true, EndLoc, false, true);

            if (_MoveRatio > MoveTime)
            {
                // Restored here as well as on exit, so smoothing is back to normal even before the
                // animator leaves the state.
                CameraController.Instance.CameraSmoothTime = _initCameraSmoothTime;
                animator.SetTrigger(ContinueTriggerName);
            }
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            CameraController.Instance.SetTutorialZoom(false, 0);
            CameraController.Instance.CameraSmoothTime = _initCameraSmoothTime;
        }
    }
}
