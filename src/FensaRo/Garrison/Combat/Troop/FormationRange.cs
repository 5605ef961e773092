/*
 * Sizes a UI rect to the collider's X and Z scale times scalingFactor and shrinks the collider by
 * 6 on those axes, starting from the scale captured in Awake.
 */
using UnityEngine;

namespace FensaRo.Garrison.Combat.Troop
{
    public class FormationRange : MonoBehaviour
    {
        [SerializeField]
        private Transform colliderTrans;
        [SerializeField]
        private RectTransform displayRect;

        private const float scalingFactor = 100;

        private Vector3 baseScale;

        private void Awake()
        {
            baseScale = colliderTrans.localScale;
        }

        private void OnEnable()
        {            
            // Runs on every enable, each time starting from the collider scale captured at awake.
            SetRange(baseScale);
        }

        private void SetRange(Vector3 newRange)
        {
            Vector3 newScale = newRange;
            // E.g. a base scale of (10, 1, 8) gives a 1000 by 800 rect and a collider scale of (4,
            // 1, 2).
            float width = newRange.x * scalingFactor;
            float height = newRange.z * scalingFactor;

            displayRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
            displayRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);

            newScale = new Vector3(newScale.x - 6, newScale.y, newScale.z - 6);
            colliderTrans.localScale = newScale;
        }
    }
}
