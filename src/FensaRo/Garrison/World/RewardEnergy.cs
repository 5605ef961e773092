/*
 * Polls the timed reward manager every frame; whenever UpdateEnergy returns true, copies
 * EnergyCount into the profile's energy currency and refreshes the banner's player info.
 */
using UnityEngine;
using FensaRo.Garrison;
using FensaRo.Garrison.Manager;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Utils;
using static FensaRo.Garrison.Utils.MySqlSerialization;

namespace FensaRo.Garrison.World
{
    public class RewardEnergy : MonoBehaviour
    {

		void Update()
		{
            if (GarrisonSingleton<TimedRewardManager>.Instance.UpdateEnergy())
            {
                GarrisonSingleton<ProfileManager>.Instance.SetCurrencyByType(CurrencyType.ENERGY, GarrisonSingleton<TimedRewardManager>.Instance.EnergyCount);
                WorldManager.Instance._UI._BannerView.UpdatePlayerInfo();
            }

		}

    }
}
