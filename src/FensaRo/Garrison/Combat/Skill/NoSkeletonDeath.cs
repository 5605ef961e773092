/*
 * On finish, clears hit effects and posts a CLIENT_TROOP_DESTROY event with the caster's network
 * and team IDs.
 */
using UnityEngine;
using FensaRo.Garrison.VisualEffect;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Combat.Troop;


namespace FensaRo.Garrison.Combat.Skill
{
    public class NoSkeletonDeath : Skill
    {
        protected override void Finish()
        {
            base.Finish();
            ClearHitEffects();

            Notification.PostEvent("CLIENT_TROOP_DESTROY", owner.NetworkID, owner.TeamID);
        }
    }
}
