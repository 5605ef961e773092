/*
 * Sets a castle mesh's shared material to its team's color at start. Unless the owning unit is set
 * in the inspector, it is looked up on first use from the transform tagged TroopRoot. Its team id
 * is mapped through CombatManager to an index into the serialized material array.
 */
using FensaRo.Garrison.Common;
using UnityEngine;

namespace FensaRo.Garrison.Combat
{
    namespace Troop
    {

        /// <summary>
        /// For automatic telling the castle's team color.
        /// </summary>
        public class CastleColorHelper : MonoBehaviour
        {
            [Header("Manual Setup References")]
            [SerializeField]
            private Material[] teamColorMaterial;

            [SerializeField]
            private MeshRenderer castleMeshRenderer;

            [Header("Dynamic References")]
            [SerializeField]
            private UnitBase unitBase;
            protected UnitBase UnitBase
            {
                get
                {
                    // The serialized reference wins; the lookup runs only while it is empty, and
                    // then its result is kept.
                    if (unitBase == null)
                    {
                        Transform rootTrans = FindRoot.ByTag("TroopRoot", transform);
                        unitBase = rootTrans.GetComponent<UnitBase>();
                    }
                    return unitBase;
                }
            }

            // Use this for initialization
            private void Start()
            {
                SetCastleColor(UnitBase.TeamID);
            }

            private void SetCastleColor(int teamId)
            {
                int index = CombatManager.Instance.GetTeamColorIndex(teamId);
                // An empty material slot only logs a warning and leaves the renderer's material
                // unchanged.
                if (teamColorMaterial[index] == null)
                {
                    Debug.LogWarning("missing color, cannot assign");
                    return;
                }

                // Assigning sharedMaterial sets the material asset directly rather than creating a
                // per-renderer instance.
                castleMeshRenderer.sharedMaterial = teamColorMaterial[index];
            }
        }
    }
}
