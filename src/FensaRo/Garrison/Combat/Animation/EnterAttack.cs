/*
 * Animator state behaviour for an attack. Entering the state sets the "state" parameter to ENTER
 * and makes the parent TroopAttack deal damage. After a quarter of the state's normalized time,
 * "DamagedThisRound" is cleared.
 */
using UnityEngine;
using FensaRo.Garrison.Combat.Troop;

namespace FensaRo.Garrison.Combat.Animation
{
    public class EnterAttack : StateMachineBehaviour
    {
        const float IN_STATE_TIME = 0.25f;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            TroopAttack troopAttack = animator.GetComponentInParent<TroopAttack>();
            animator.SetInteger("state", (int)AttackState.ENTER);
            troopAttack.MakeDamage();
        }

        public override void OnStateUpdate(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
            // normalizedTime keeps growing across loops, so this branch also runs on every later
            // update, for example at 0.3 and at 1.2.
            if (animatorStateInfo.normalizedTime > IN_STATE_TIME)
            {
                animator.SetBool("DamagedThisRound", false);
            }
        }
    }
}
