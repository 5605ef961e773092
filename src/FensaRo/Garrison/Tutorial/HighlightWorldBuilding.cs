/*
 * Points the tutorial at one or two buildings on the world map when its animator state is entered.
 * It takes the first building behaviour whose type is WorldBuildingType. That building's tap goes
 * to BlockFurtherInput together with the continue trigger name, and so does its world label's tap
 * when a trigger name is set. It then collects the building positions plus WorldPosOffset and
 * hands them to the tutorial UI manager to highlight. BlockFurtherInput uses _TutorialUIManager,
 * which OnStateEnter assigns only after every lookup has succeeded.
 */
using System.Collections.Generic;
using FensaRo.Garrison.World;
using FensaRo.Garrison.Common;
using UnityEngine;
using static FensaRo.Garrison.Utils.MySqlSerialization;


namespace FensaRo.Garrison.Tutorial
{
    public class HighlightWorldBuilding : TutorialHighlightAction
    {
        public BuildingType WorldBuildingType;
        public BuildingType SecondWorldBuildingType;
        public Vector3 WorldPosOffset;
        public Vector2[] HighlightScreenSizes;
        public bool ContinueBlocking;

        private BuildingBehaviour _TargetBuilding;
        private WorldLabel _TargetLabel;
        private List<Vector3> _TargetWorldUnits = new List<Vector3>();

        public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
            // The list is a field that survives between entries of the state, so it is emptied
            // first; otherwise positions from an earlier entry would be highlighted again.
            _TargetWorldUnits.Clear();
            var worldMap = WorldManager.Instance._WorldMap.GetComponent<WorldMap>();
            if (!worldMap) return;
            _TargetBuilding = worldMap.BuildingBehaviors.Find(x => x.m_BuildingType == WorldBuildingType);

            if (!_TargetBuilding)
            {
                Debug.LogError("Can not find target building!");
                return;
            }
            // The building is given the continue trigger name and this action's tap callback, so
            // tapping it both carries the trigger and clears the highlight.
            _TargetBuilding.BuildingAnimatorTrigger = ContinueTriggerName;
            _TargetBuilding.TapAction = BlockFurtherInput;

            if (!string.IsNullOrEmpty(ContinueTriggerName))
            {
                Debug.Log(ContinueTriggerName);
                // The label is looked up and wired only when a trigger name exists; with an empty
                // name, neither the lookup nor its error happens.
                _TargetLabel = WorldManager.Instance._UI._WorldView.GetLabelByBuilding(WorldBuildingType);
                if (!_TargetLabel)
                {
                    Debug.LogError("Can not find target label!");
                    return;
                }
                _TargetLabel.BuildingAnimatorTrigger = ContinueTriggerName;
                _TargetLabel.TapAction = BlockFurtherInput;
            }

            // One position per target; for example, a building at (10,0,5) with an offset of
            // (0,2,0) gives (10,2,5).
            _TargetWorldUnits.Add(_TargetBuilding.transform.position + WorldPosOffset);

            // BuildingType.NONE means a single-target highlight. If the second building cannot be
            // found, the method returns before the UI manager is fetched, so no highlight is
            // toggled.
            if (SecondWorldBuildingType != BuildingType.NONE)
            {
                var _Target = worldMap.BuildingBehaviors.Find(x => x.m_BuildingType == SecondWorldBuildingType);
                if (!_Target) return;
                _TargetWorldUnits.Add(_Target.transform.position + WorldPosOffset);
            }

            _TutorialUIManager = animator.GetComponentInChildren<TutorialUIManager>(true);
            // When this action does not highlight, any existing canvas highlight is switched off
            // instead.
            if (IsHighlighting)
            {
                _TutorialUIManager.ToggleHighlightWorldElements(_TargetWorldUnits, HighlightScreenSizes, IsHand, PointerIndex, IsBlocking, IsPulsing);
            }
            else {
                _TutorialUIManager.ToggleHighlightCanvasElement(false, false, null);
            }
          
        }

        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {

        }

        /// <summary>
        /// Runs as the tap action. It clears the canvas highlight, then, with ContinueBlocking set,
        /// puts up a click blocker with scale 1 and zero offset and size.
        /// </summary>
        public void BlockFurtherInput()
        {
            _TutorialUIManager.ToggleHighlightCanvasElement(false, false, null);
            if (ContinueBlocking)
            {
                float scale = 1f;
                Vector3 offset = Vector3.zero;
                Vector2 size = Vector2.zero;

                _TutorialUIManager.BlockToClickUIElement(scale, offset, size);
                Debug.Log(WorldManager.Instance.CurrentGarrison);
            }
        }
    }
}
