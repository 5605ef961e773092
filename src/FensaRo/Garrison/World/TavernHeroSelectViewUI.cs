/*
 * Hero selection screen holding the filter tabs, owned-cards container and card prefab. Its back
 * button sends the world to the main stage.
 */
using FensaRo.Garrison.Common;

using FensaRo.Garrison.Manager;
using UnityEngine;
using UnityEngine.UI;

namespace FensaRo.Garrison.World
{
	public class TavernHeroSelectViewUI : MonoBehaviour
	{
		[Header("Art Assets")]
		public TroopImageObject TroopImageAssets;
		[Header("Hero Selection Elements")]
		public UITabController[] HeroSelectionFilterTabs;
		[SerializeField]
		private Transform m_ownedCardsParent_Column;
		[SerializeField]
		private GameObject m_itemPrefab_Column;

		private TavernRoleType _CurrentTavernRoleType;

		public void OnBackPressed()
		{
			WorldManager.Instance.PushNext(WorldStage.MAIN, false);
		}
	}
}
