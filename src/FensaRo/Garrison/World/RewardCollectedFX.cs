/*
 * Plays the collect-reward menu sound and shows the effect object on PlayFX; disabling this object
 * hides the effect again, so the next PlayFX shows it anew.
 */
using UnityEngine;
using FensaRo.Garrison;
using FensaRo.Garrison.Manager;
using FensaRo.Garrison.Common;

namespace FensaRo.Garrison.World
{
    public class RewardCollectedFX : MonoBehaviour
    {
        [SerializeField]
        private GameObject RewardFX;

        public void PlayFX()
        {
            UnitySingleton<SoundManager>.Instance.PlayWorldUISound(MenuSFX.MENU_COLLECT_REWARD);
            RewardFX.SetActive(true);
        }

        void OnDisable()
        {
            RewardFX.SetActive(false);
        }
    }

}
