/*
 * A list row for a player in a guild join request, showing the nickname and an online indicator
 * colour and switching between the received and pending button groups. InitGuildJoinRequestItem
 * stores the PlayerInfo and sets up the row; the two Update methods later change only the name or
 * the indicator colour.
 */
using UnityEngine;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.LanvoFen;
using FensaRo.Garrison.Manager;
using FensaRo.Garrison.Utils;
using FensaRo.Garrison.Data;
using UnityEngine.UI;

namespace FensaRo.Garrison.World {
    public class WantToJoinPlayerItem : MonoBehaviour {

        #region UI Fields
        [Header ("Localization")]
        public Text[] AllLocalizationTextField;

        [Header ("Image Assets")]


        [Header ("Color References")]
        public Color OnlineBGColor;
        public Color OfflineBGColor;

        [Header ("UI Fields")]
        public Text UserName;
        public Text UserRank;
        public Text UserGuild;
        public Text UserHighRank;
        public Image OnlineStatus;

        public GameObject ReceivedRequestGroup;
        public GameObject PendingRequestGroup;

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

        public void InitGuildJoinRequestItem (PlayerInfo targetPlayer, bool isSender) {
            MyPlayerInfo = targetPlayer;
            UserName.text = targetPlayer.Nickname;
            // These three texts are always emptied here, so whatever text the prefab holds is not
            // shown.
            UserGuild.text = string.Empty;
            UserRank.text = string.Empty;
            UserHighRank.text = string.Empty;
            // Init online status
            OnlineStatus.color = targetPlayer.Online ? OnlineBGColor : OfflineBGColor;
            // Set info group
            if (ReceivedRequestGroup)
                ReceivedRequestGroup.SetActive (!isSender);
            if (PendingRequestGroup)
                PendingRequestGroup.SetActive (isSender);
        }

        public void AcceptGuildJoinRequest () {
        }

        public void IgnoreGuildJoinRequest () {
        }

        public void UpdateMemberNickname (string nickName) {
            UserName.text = nickName;
        }

        public void UpdateMemberOnlineStatus (bool isOnline) {
            // Online state is shown only through the indicator's colour; no text changes.
            OnlineStatus.color = isOnline ? OnlineBGColor : OfflineBGColor;
        }
    }
}
