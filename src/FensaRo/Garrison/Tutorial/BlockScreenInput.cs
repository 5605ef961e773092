/*
 * Turns the tutorial's screen input blocker on or off on state entry, using the TutorialUIManager
 * found under the animator, inactive children included.
 */
using UnityEngine;
using UnityEngine.UI;
using FensaRo.Garrison.Combat;
using BehaviorDesigner.Runtime;
using FensaRo.Garrison.Data;
using FensaRo.Garrison.Combat.UI;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.UI;
using static FensaRo.Garrison.Utils.MySqlSerialization;

namespace FensaRo.Garrison.Tutorial
{
    public class BlockScreenInput : TutorialAction
    {
        public bool IsBlocking;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
            TutorialUIManager tutorialUIManager = animator.GetComponentInChildren<TutorialUIManager>(true);

            if (IsBlocking)
            {
                // Fixed arguments: a one-second timer with zero position and offset.
                float disappearTimer = 1f;
                Vector3 pos = Vector3.zero;
                Vector2 offset = Vector2.zero;
                tutorialUIManager.BlockToClickUIElement(disappearTimer, pos, offset);
            }
            else
            {
                // Turning blocking off clears all blocks the manager holds, not only those made by
                // this state.
                tutorialUIManager.DestroyBlocks();
            }
        }
    }
}
