/*
 * Fills one reward card for MailReward, showing the amount as integer text next to the sprite
 * passed in for that currency.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FensaRo.Garrison.World
{
    public class SingleMailReward : MonoBehaviour
    {
        [SerializeField]
        private Text rewardAmount;
        [SerializeField]
        private Image rewardSprite;

        public void InitMailReward(int quantity, Sprite spriteToUse)
        {
            rewardAmount.text = quantity.ToString();
            rewardSprite.sprite = spriteToUse;
        }
    }
}
