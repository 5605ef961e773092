/*
 * Enables or disables click control for each local hero by setting the flag on its
 * PlayerInputManager. Every hero must have that component.
 */
using UnityEngine;
using FensaRo.Garrison;
using FensaRo.Garrison.Combat;
using FensaRo.Garrison.Combat.Troop;

namespace FensaRo.Garrison.Tutorial
{
    public class ToggleClickMovement : TutorialAction
    {
        public bool IsDisable = true;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
            var playerHeroes = CombatManager.Instance.LocalTeam.Heroes;
            foreach (var hero in playerHeroes)
            {
                hero.GetComponent<PlayerInputManager>().DisablePlayerControl = IsDisable;
            }
        }
    }
}
