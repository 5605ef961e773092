using UnityEngine;

namespace FensaRo.Garrison.Common
{
    /// <summary>
    /// The camera object the screen UI hangs under; the one in the loaded scene is Instance.
    /// </summary>
    public class UICamera : MonoBehaviour
    {
        public static UICamera Instance { get; private set; }

        private void Awake()
        {
            Instance = this;
        }

        private void OnDestroy()
        {
            if (Instance == this)
                Instance = null;
        }
    }
}
