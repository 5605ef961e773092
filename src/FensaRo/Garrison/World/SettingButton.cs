/*
 * Wraps the Toggle on the same GameObject: Awake caches it and logs an error if it is missing, and
 * ToggleActive sets its on state.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FensaRo.Garrison.World
{
    public class SettingButton : MonoBehaviour
    {
        private Toggle _SettingToggle;
        public Toggle SettingToggle
        {
            get { return _SettingToggle; }
        }

        void Awake()
        {
            _SettingToggle = GetComponent<Toggle>();

            NullCheck();
        }

        void NullCheck()
        {
            if (_SettingToggle == null)
            {
                Debug.LogError(name + " has not been initialized correctly!");
            }
        }

        public void ToggleActive(bool isActive)
        {
            // Assigning isOn fires the Toggle's onValueChanged listeners whenever the value
            // actually changes.
            _SettingToggle.isOn = isActive;
        }
    }
}
