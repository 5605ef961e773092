/*
 * Fills one pre-combat team slot with a troop's level and thumbnail, or blanks it. Player and
 * opponent cards share this component: the enemy variant shows the other level group, mirrors the
 * icon and moves the anchor pivot to the right edge.
 */
using UnityEngine;
using UnityEngine.UI;
using FensaRo.Garrison.Common;

namespace FensaRo.Garrison.Combat
{
	public class TroopTeamCard : MonoBehaviour
	{
		public GameObject TroopLevelGroupPlayer;
		public GameObject TroopLevelGroupOpponent;
		public Text TroopLevelPlayer;
		public Text TroopLevelOpponent;
		public Image TroopIcon;
		public RectTransform CardAnchor;

		public void InitTeamCard(int troopItemId, int troopLevel, TroopImageObject troopArt, bool isEnemy = false)
		{
			// Both level texts get the same value, so whichever group is active shows it.
			TroopLevelPlayer.text = TroopLevelOpponent.text = troopLevel.ToString();
			TroopIcon.sprite = troopArt.GetTroopArtAssetFromItemId(troopItemId).precombatThumbnail;
			TroopLevelGroupPlayer.SetActive(!isEnemy);
			TroopLevelGroupOpponent.SetActive(isEnemy);

			if (isEnemy)
			{
				// This negates the current x scale instead of setting it, so the prefab's own
				// scale is kept and only the facing flips.
				TroopIcon.transform.localScale = new Vector3(-1f * TroopIcon.transform.localScale.x,
										TroopIcon.transform.localScale.y,
										TroopIcon.transform.localScale.z);

				CardAnchor.pivot = new Vector2(1, CardAnchor.pivot.y);
			}
		}

		public void InitEmptyTeamCard()
		{
			TroopLevelGroupPlayer.SetActive(false);
			TroopLevelGroupOpponent.SetActive(false);
			TroopIcon.gameObject.SetActive(false);
		}
	}
}
