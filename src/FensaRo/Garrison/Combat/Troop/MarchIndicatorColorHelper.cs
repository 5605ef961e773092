/*
 * Tints the attached particle renderer's material with the home team colour through _TintColor
 * once on Start.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FensaRo.Garrison.Combat.Troop
{
    public class MarchIndicatorColorHelper : MonoBehaviour
    {
        [SerializeField]
        ParticleSystemRenderer psr;

        void Start()
        {
            Color c = CombatManager.Color.GetHomeTeamColor();
            psr.material.SetColor("_TintColor", c);
        }
    }
}
