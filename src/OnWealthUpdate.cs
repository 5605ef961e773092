/*
 * Applies a server wealth update to the local profile. Each of the four currencies is optional and
 * is only touched when present. Gold, diamond and soul stone are first compared with the stored
 * amount, so that a decrease can be reported to analytics as spending; RM tokens are set without
 * reporting. Afterwards the banner is refreshed, but only in the WORLD stage, outside loading, and
 * when the banner view exists.
 */
using UnityEngine;
using FensaRo.Garrison.NMEvents;
using FensaRo.Garrison.Manager;
using static FensaRo.Garrison.Utils.MySqlSerialization;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.World;

public class OnWealthUpdate
{
	public OnWealthUpdate ()
	{
	}

	public static void HandleEvent (WealthUpdateEvent evt)
	{
		// Currencies absent from the event print as NA in the log.
		Debug.LogFormat ("OnWealthUpdate: Gold: {0}, Diamond: {1}, Soulstone: {2}, RM Token: {3}", (evt.Gold.HasValue ? evt.Gold.Value.ToString () : "NA"), (evt.Diamond.HasValue ? evt.Diamond.Value.ToString () : "NA"), (evt.SoulStone.HasValue ? evt.SoulStone.Value.ToString () : "NA"), (evt.RMToken.HasValue ? evt.RMToken.Value.ToString () : "NA"));

		if (evt.Gold.HasValue)
		{
			int goldBeforeUpdate = GarrisonSingleton<ProfileManager>.Instance.GetCurrencyByType(CurrencyType.Gold);
			// Only decreases are reported, as the difference: a stored 500 gold updated to 320
			// sends 180 as soft-currency spending, while an increase or an equal value sends
			// nothing.
			if(goldBeforeUpdate > evt.Gold.Value)
			{
				UnitySingleton<SDKManager>.Instance.UnityAnalyticsSDK.MonetizationAnalytics(UnityAnalyticsHelper.Analytics_Monetization.item_spent_soft, "Gold", goldBeforeUpdate - evt.Gold.Value);
			}
			// The stored amount was read before this set, so the comparison above uses the old
			// value.
			GarrisonSingleton<ProfileManager>.Instance.SetCurrencyByType(CurrencyType.Gold, evt.Gold.Value);
		}
		if (evt.Diamond.HasValue)
		{
			int diamondBeforeUpdate = GarrisonSingleton<ProfileManager>.Instance.GetCurrencyByType(CurrencyType.Diamond);
			if(diamondBeforeUpdate > evt.Diamond.Value)
			{
				// Diamonds are reported as premium spending, while gold and soul stone are
				// reported as soft spending.
				UnitySingleton<SDKManager>.Instance.UnityAnalyticsSDK.MonetizationAnalytics(UnityAnalyticsHelper.Analytics_Monetization.item_spent_premium, "Diamond", diamondBeforeUpdate - evt.Diamond.Value);
			}
			GarrisonSingleton<ProfileManager>.Instance.SetCurrencyByType(CurrencyType.Diamond, evt.Diamond.Value);
		}
		if (evt.SoulStone.HasValue)
		{
			int soulStoneBeforeUpdate = GarrisonSingleton<ProfileManager>.Instance.GetCurrencyByType(CurrencyType.SoulStone);
			if(soulStoneBeforeUpdate > evt.SoulStone.Value)
			{
				UnitySingleton<SDKManager>.Instance.UnityAnalyticsSDK.MonetizationAnalytics(UnityAnalyticsHelper.Analytics_Monetization.item_spent_soft, "Soulstone", soulStoneBeforeUpdate - evt.SoulStone.Value);
			}
			GarrisonSingleton<ProfileManager>.Instance.SetCurrencyByType(CurrencyType.SoulStone, evt.SoulStone.Value);
		}
		if (evt.RMToken.HasValue)
		{
			GarrisonSingleton<ProfileManager>.Instance.SetCurrencyByType(CurrencyType.RMToken, evt.RMToken.Value);
		}

		if(GameFlow.Instance.CurrentStage == OverallStage.WORLD && WorldManager.Instance.CurrentGarrison != WorldStage.LOADING && WorldManager.Instance._UI._BannerView != null)
		{
			WorldManager.Instance._UI._BannerView.UpdatePlayerInfo();
		}
	}
}
