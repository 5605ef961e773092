/*
 * Shows a countdown number with an animation and restarts the animation only when the number
 * changes, so calling Play every frame with the same value does not restart it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FensaRo.Garrison.Combat.Animation
{
    public class CountDownTimer : MonoBehaviour
    {
        [SerializeField]
        UnityEngine.Animation anim;

        [SerializeField]
        Text m_text;

        int currentNum = -1;

        public void Play(int num)
        {
            if(num!=currentNum)
            {
                m_text.text = num.ToString();
                currentNum = num;
                anim.Stop();
                anim.Play();
            }
        }
    }
}
