/*
 * Adds nothing to Skill, so it behaves exactly like its base.
 */
using UnityEngine;
using FensaRo.Garrison.Combat.Troop;

namespace FensaRo.Garrison.Combat.Skill
{
    public class StandardAreaSkill : Skill
    {
    }
}
