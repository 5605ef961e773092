/*
 * Base class for the tutorial steps, attached to animator states as a StateMachineBehaviour. Its
 * three callbacks are empty, so a subclass overrides only the ones it needs.
 */
using UnityEngine;
using static FensaRo.Garrison.Utils.MySqlSerialization;
using FensaRo.Garrison.Combat;
using FensaRo.Garrison.Combat.Troop;
using FensaRo.Garrison.Common;
using DG.Tweening;

namespace FensaRo.Garrison.Tutorial
{
    public class TutorialAction : StateMachineBehaviour
    {
        #region Public Fields

        /// <summary>
        /// Name of the animator trigger that subclasses set to move past their state.
        /// </summary>
        public string      ContinueTriggerName;

        #endregion

        #region State Callbacks

        override public void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex) { }

        override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }

        override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }

        #endregion
    }
}
