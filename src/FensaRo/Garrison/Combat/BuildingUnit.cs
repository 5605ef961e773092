/*
 * Building unit that switches between serialized child views for its normal, damaged and destroyed
 * states after each hit. TakeDamage runs the base handling first, then picks a state: dead gives
 * Destroy, below half of max HP gives Damage, and anything else gives Normal. SetBuildingStates
 * activates only the view whose index matches the enum value.
 */
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Combat;

namespace FensaRo.Garrison.Combat
{
    /// <summary>
    /// Use for building, it shows a view for each damage state.
    /// </summary>
    public class BuildingUnit : UnitBase
    {
        /// <summary>
        /// These values are used as indexes into stateViews, so their order must match the array.
        /// </summary>
        public enum BuildingState
        {
	        Normal,
            Damage,
            Destroy
        }

        [UnityEngine.Header("Manual Setup")]
        [UnityEngine.SerializeField]
        private UnityEngine.GameObject[] stateViews;

        protected BuildingState currentState;
        protected BuildingState previousState;

        private UnitUIManager _buildingUI;
        public UnitUIManager BuildingUI
        {
            get
            {
                // The UI manager is looked up in the children on first use and then cached.
                if (_buildingUI == null)
                    _buildingUI = GetComponentInChildren<UnitUIManager>();
                return _buildingUI;
            }
        }

        public override void Initialize(bool isLocal, int networkId, int teamId, TroopItem item)
        {
            base.Initialize(isLocal, networkId, teamId, item);
            BuildingUI.InitTeamColors(teamId);
        }

        public override void TakeDamage(float amount, int attackerId, int skillId, bool isCritical)
        {
            base.TakeDamage(amount, attackerId, skillId, isCritical);
            // With max HP 100, current HP 49 gives Damage and 50 gives Normal.
            if (unitStats.IsDead)
                SetBuildingStates(BuildingState.Destroy);
            else if (unitStats.CurHp < unitStats.MaxHp / 2f)
                SetBuildingStates(BuildingState.Damage);
            else
                SetBuildingStates(BuildingState.Normal);
        }

        protected void SetBuildingStates(BuildingState state)
        {
            // A state with no view is ignored and the current state is kept, for example Destroy
            // when only two views are set.
            if ((int)state >= stateViews.Length)
                return;
	        // Setting the state it already has leaves the views untouched but still sets
	        // previousState to that state.
	        if (currentState == state)
	        {
		        previousState = currentState;
                return;
	        }
            for (int i = 0; i < stateViews.Length; i++)
            {
                // Null entries are skipped, so a state can have no view while the others are still
                // switched off.
                if (stateViews[i] != null)
                    stateViews[i].SetActive(i == (int)state);
            }
            previousState = currentState;
            currentState = state;
        }
    }
}
