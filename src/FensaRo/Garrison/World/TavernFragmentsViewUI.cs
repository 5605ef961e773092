/*
 * Tavern fragments component whose entry points take either a troop, or a spell with its sprite
 * and an enabled flag.
 */
using FensaRo.Garrison.Common;
using UnityEngine;

namespace FensaRo.Garrison.World
{
	public class TavernFragmentsViewUI : MonoBehaviour
	{
		private TroopItem m_troopItem;
		private SpellItem m_spellItem;

		public void UpdateTroopInfo(TroopItem troopItem)
		{

		}

		public void UpdateSpellInfo(SpellItem spellItem, Sprite spellImage, bool enabled)
		{
		}
	}
}
