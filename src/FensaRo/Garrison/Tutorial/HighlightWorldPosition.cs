/*
 * Places or removes world highlight markers. On entry with IsHighlighting set, one copy of
 * HighlightPrefab is created at each entry of AllPositions. Otherwise every TutorialWorldHighlight
 * in the scene is destroyed along with its game object.
 */
using UnityEngine;
using FensaRo.Garrison.Combat;

namespace FensaRo.Garrison.Tutorial
{
    public class HighlightWorldPosition : TutorialAction
    {
        public bool IsHighlighting;
        public Vector3[] AllPositions;

        /// <summary>
        /// Copies of this prefab are removed later only if they carry a TutorialWorldHighlight
        /// component.
        /// </summary>
        public GameObject HighlightPrefab;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
            if (IsHighlighting)
            {
                foreach (var pos in AllPositions)
                {
                    var highGO = Instantiate(HighlightPrefab);
                    highGO.transform.position = pos;
                }
            }
            else
            {
                // Removal covers the whole scene, not just markers created by this action.
                // FindObjectsOfType skips inactive objects.
                var highlights = FindObjectsOfType<TutorialWorldHighlight>();
                foreach (var highlight in highlights)
                {
                    Destroy(highlight.gameObject);
                }
            }
        }
    }
}
