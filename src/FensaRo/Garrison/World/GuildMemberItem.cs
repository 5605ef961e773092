/*
 * One row of a guild member list showing avatar, nickname, level and rank title, plus login status
 * and a chat button for members other than the local player. InitGuildMember stores the PlayerInfo
 * and sets all fields at once, and the Update methods later change single fields. Chat passes the
 * stored player to the GuildViewUI found above the row in the hierarchy, then hides the
 * notification badge.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.LanvoFen;
using FensaRo.Garrison.Manager;
using FensaRo.Garrison.Utils;
using static FensaRo.Garrison.Utils.MySqlSerialization;
using FensaRo.Garrison.Data;

namespace FensaRo.Garrison.World {
	public class GuildMemberItem : MonoBehaviour {

		#region UI Fields
		[Header ("Localization")]
		public Text[] AllLocalizationTextField;

		[Header ("Member Info Fields")]
		public Image ProfileImage;
		public Text MemberName;
		public Text MemberLevel;
		public Text MemberTitle;

		[Header ("Chat Info Fields")]
		public Text LoginStatus;
		public Button ChatButton;
		public Button ChatButtonOffline;
		public Image ChatNotification;

		[Header ("Color Reference")]
		public Color OfflineColor = new Color32 (237, 60, 60, 255);
		public Color OnlineColor = new Color32 (39, 202, 28, 255);

		[HideInInspector]
		public PlayerInfo MyPlayerInfo;
		#endregion

		#region Unity General
		void Start () {
			LocalizeAllTexts ();
		}
		#endregion

		#region Localization
		void LocalizeAllTexts () {
			foreach (var item in AllLocalizationTextField)
				item.text = LOC.TXT ("__" + item.name);
		}
		#endregion

		public void InitGuildMember (PlayerInfo targetPlayer, Sprite playerAvatar) {
			MyPlayerInfo = targetPlayer;
			// Update player avatar
			ProfileImage.sprite = playerAvatar;
			// Update texts
			MemberName.text = targetPlayer.Nickname;
			// The localized prefix is joined to the number with no separator, e.g. a prefix "Lv"
			// and level 12 give "Lv12".
			MemberLevel.text = LOC.TXT ("__LV") + targetPlayer.Level.ToString ();
			// The GuildRank integer is cast to the enum and its name upper-cased to build the key,
			// e.g. a member named Elder would give "__ELDER"; a value with no enum member gives
			// its digits instead.
			MemberTitle.text = LOC.TXT ("__" + ((GuildRank) targetPlayer.GuildRank).ToString ().ToUpper ());
			// Hide the status if the player is myself
			if (targetPlayer.PlayerID != GarrisonSingleton<ProfileManager>.Instance.MasterId) {
				LoginStatus.text = targetPlayer.Online ? LOC.TXT ("__ONLINE") : LOC.TXT ("__OFFLINE");
				LoginStatus.color = targetPlayer.Online ? OnlineColor : OfflineColor;
				// Toggle chat button relevant to the login status
				ChatButton.gameObject.SetActive (targetPlayer.Online);
				ChatButtonOffline.gameObject.SetActive (!targetPlayer.Online);
			} else {
				LoginStatus.gameObject.SetActive (false);
				ChatButton.gameObject.SetActive (false);
				ChatButtonOffline.gameObject.SetActive (false);
				ChatNotification.gameObject.SetActive (false);
			}
		}

		/// <summary>
		/// Called when player nickname change.
		/// </summary>
		/// <param name="nickName">Nick name.</param>
		public void UpdateMemberNickname (string nickName) {
			MemberName.text = nickName;
		}

		/// <summary>
		/// Called when player login status change.
		/// </summary>
		/// <param name="isOnline">If set to <c>true</c> is online.</param>
		public void UpdateMemberOnlineStatus (bool isOnline) {
			// Only the status label changes here; the chat buttons keep the state set by
			// InitGuildMember.
			LoginStatus.text = isOnline ? LOC.TXT ("__ONLINE") : LOC.TXT ("__OFFLINE");
			LoginStatus.color = isOnline ? OnlineColor : OfflineColor;
		}

		/// <summary>
		/// Called when player avatar updated
		/// </summary>
		/// <param name="newAvatar">New avatar.</param>
		public void UpdateMemberAvatar (Sprite newAvatar) {
			ProfileImage.sprite = newAvatar;
		}

		public void Chat () {
			SoundManager.Instance.PlayWorldUISound (MenuSFX.MENU_BUTTON_POSITIVE);

			// With no GuildViewUI above this row, a click only plays the sound and the badge stays
			// visible.
			GuildViewUI myParentGuild = GetComponentInParent<GuildViewUI> ();
			if (myParentGuild) {
				myParentGuild.ChatWithGuildMember (MyPlayerInfo);
				// Disable chat UI
				DisableChatNotificationUI ();
			}
		}

		public void ShowChatNotificationUI () {
			// Both the Image component and its GameObject are switched on, since either being off
			// keeps the badge hidden.
			ChatNotification.enabled = true;
			ChatNotification.gameObject.SetActive (true);
		}

		public void DisableChatNotificationUI () {
			ChatNotification.enabled = false;
			ChatNotification.gameObject.SetActive (false);
		}
	}

}
