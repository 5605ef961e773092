using UnityEngine;

namespace FensaRo.Garrison.VisualEffect
{
    /// <summary>
    /// Marks a point of a troop model (a hand, a weapon tip) where skill effects start;
    /// TroopAnimationManager lists them by index.
    /// </summary>
    public class EffectTrigger : MonoBehaviour
    {
    }
}
