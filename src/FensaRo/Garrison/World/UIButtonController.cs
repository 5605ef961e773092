using UnityEngine;

namespace FensaRo.Garrison.World
{
    /// <summary>
    /// A menu button with a shine effect that marks it as ready to use.
    /// </summary>
    public class UIButtonController : MonoBehaviour
    {
        public GameObject Shine;

        public void ToggleShine(bool isOn)
        {
            Shine.SetActive(isOn);
        }
    }
}
