using UnityEngine;

namespace FensaRo.Garrison.Common
{
    /// <summary>
    /// A screen managed by a GameController: it is shown while its Mask bit is in the
    /// controller's current mask.
    /// </summary>
    public class ScreenElement : MonoBehaviour
    {
        public long Mask;

        /// <summary>
        /// Gives the screen the bit of its 1-based position in the controller's list.
        /// </summary>
        public void UpdateMask(int index)
        {
            Mask = 1L << (index - 1);
        }

        protected void DestroyChildren(Transform parent)
        {
            for (int i = parent.childCount - 1; i >= 0; i--)
            {
                Destroy(parent.GetChild(i).gameObject);
            }
        }
    }
}
