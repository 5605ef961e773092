/*
 * A guild list entry that shows a guild's name, notice, member count and avatar, and can send a
 * request to join that guild. Every Init variant calls InitGuildItemBase, which stores the
 * GuildInfo that JoinGuild later reads. Start localizes the static labels on its own.
 */
using UnityEngine;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.LanvoFen;
using FensaRo.Garrison.Manager;
using FensaRo.Garrison.Utils;
using FensaRo.Garrison.Data;
using FensaRo.Utils;
using UnityEngine.UI;

namespace FensaRo.Garrison.World {
	public class GuildItem : MonoBehaviour {

		#region UI Fields
		[Header ("Localization")]
		public Text[] AllLocalizationTextField;

		[Header ("UI Fields")]
		public Text GuildName;
		public Text GuildNotice;
		public Text GuildMemberCount;
		public Image GuildProfileAvatar;

		[HideInInspector]
		public GuildInfo MyGuildInfo;
		#endregion

		#region Unity General
		void Start () {
			LocalizeAllTexts ();
		}
		#endregion

		#region Localization
		/// <summary>
		/// Each label's text becomes LOC.TXT of "__" plus the label's GameObject name, so renaming
		/// a label object changes the key it looks up.
		/// </summary>
		void LocalizeAllTexts () {
			foreach (var item in AllLocalizationTextField)
				item.text = LOC.TXT ("__" + item.name);
		}
		#endregion

		public void InitGuildItemBase (GuildInfo targetGuild, AvatarImageObject avatarArt) {
			// Set referenced guild info
			MyGuildInfo = targetGuild;
			// Set texts
			GuildName.text = targetGuild.GuildName;
			GuildNotice.text = targetGuild.Desc;
			GuildMemberCount.text = targetGuild.MemberCount.ToString ();
			// Find the avatar
			GuildProfileAvatar.sprite = avatarArt.FindSpriteByID (targetGuild.Avatar);
		}

		public void InitGuildRequestItem (GuildInfo targetGuild, AvatarImageObject avatarArt, bool isSender) {
			InitGuildItemBase (targetGuild, avatarArt);
		}

		public void InitGuildSearchItem (GuildInfo targetGuild, AvatarImageObject avatarArt) {
			InitGuildItemBase (targetGuild, avatarArt);
		}

		public void InitGuildRecommendItem (GuildInfo targetGuild, AvatarImageObject avatarArt) {
			InitGuildItemBase (targetGuild, avatarArt);
		}

		public void GuildInfo () {
			SoundManager.Instance.PlayWorldUISound (MenuSFX.MENU_TAB_1);
		}

		public void JoinGuild () {
			SoundManager.Instance.PlayWorldUISound (MenuSFX.MENU_TAB_1);

			// Builds a GuildAction command carrying the stored guild's ID in JoinGuild and passes
			// it to NetworkManager; MyGuildInfo must already have been set by one of the Init
			// methods.
			var guildInfoCommand = NMServerCommand<NMOperation.GuildAction.EventRequest, NMOperation.GuildAction.EventResponse>.CreateCommand<NMOperation.GuildAction> ();
			guildInfoCommand.Request.JoinGuild = MyGuildInfo.GuildID;
			NetworkManager.Instance.QueryServerEvent (guildInfoCommand, false);
		}

		public void AcceptGuildInvitation () {
		}
		public void IgnoreGuildInvitation () {
		}

	}
}
