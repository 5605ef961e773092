/*
 * Shows a notification message and destroys its own GameObject once Timer, counted down by frame
 * time, drops below zero; the default lifetime is five seconds.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FensaRo.Garrison.World
{
    public class ServerWideNotificationViewUI : MonoBehaviour
    {
        public Text NotiText;
        public float Timer = 5.0f;

        public void Init(string message)
        {
            NotiText.text = message;
        }

        // Update is called once per frame
        void Update()
        {
            // Changing Timer before the first Update changes the lifetime.
            Timer -= Time.deltaTime;
            if (Timer < 0)
            {
                Object.Destroy(this.gameObject);
            }
        }
    }
}
