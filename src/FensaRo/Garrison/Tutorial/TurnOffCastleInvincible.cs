/*
 * Turns off invincibility on the local castle, or on the first remote team's castle when IsEnemy
 * is set. This class never turns it back on.
 */
using FensaRo.Garrison.Combat;
using UnityEngine;

namespace FensaRo.Garrison.Tutorial
{
    public class TurnOffCastleInvincible : TutorialAction
    {
        public bool IsEnemy = false;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
            if (IsEnemy)
            {
                CombatManager.Instance.RemoteTeams[0].Castle.Invincible = false;
            }
            else
            {
                CombatManager.Instance.LocalTeam.Castle.Invincible = false;
            }
        }
    }
}
