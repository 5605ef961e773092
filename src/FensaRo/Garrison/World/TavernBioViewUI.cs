/*
 * Tavern panel that, after the base stores the troop, shows the localized biography keyed by the
 * troop name plus "_BIO".
 */
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Manager;
using UnityEngine.UI;

namespace FensaRo.Garrison.World
{
	public class TavernBioViewUI : TavernPanel
	{
		public Text HeroDescription;

		public override void UpdateTroopInfo(TroopItem troopItem, bool isEnabled)
		{
			base.UpdateTroopInfo(troopItem, isEnabled);
			HeroDescription.text = LOC.TXT(troopItem.Name + "_BIO");
		}

		public override void ClosePanel()
		{
		}
	}
}
