/*
 * Drives one row of the friend view. Every public Init method passes through InitItem, which
 * stores the player in MyPlayerInfo, fills in the name, level, avatar and online status, shows
 * exactly one of the four action groups and hides the chat badge. Each button handler then builds
 * a FriendAction whose one field carries MyPlayerInfo.PlayerID, plays the positive click sound and
 * sends it. The handlers depend on an Init call having run first, because MyPlayerInfo is set
 * nowhere else.
 */
using UnityEngine;
using UnityEngine.UI;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Data;
using FensaRo.Garrison.LanvoFen;
using FensaRo.Garrison.Manager;

namespace FensaRo.Garrison.World
{
    /// <summary>
    /// Row for one player in the friend view: a friend, a received or sent request, or a search
    /// or suggestion result. The Init method picks which action group shows; the buttons send
    /// FriendAction requests for MyPlayerInfo.
    /// </summary>
    public class FriendItem : MonoBehaviour
    {
        [Header("Localization")]
        public Text[] AllLocalizationTextField;

        [Header("Player Info Fields")]
        public Image ProfileImage;
        public Text PlayerName;
        public Text PlayerLevel;
        public Text LoginStatus;
        public Image ChatNotification;

        [Header("Action Groups")]
        public GameObject FriendListGroup;
        public GameObject ReceivedRequestGroup;
        public GameObject PendingRequestGroup;
        public GameObject SearchResultGroup;

        [Header("Color Reference")]
        public Color OfflineColor = new Color32(237, 60, 60, 255);
        public Color OnlineColor = new Color32(39, 202, 28, 255);

        [Header("Art Assets")]
        public AvatarImageObject AvatarArt;

        /// <summary>
        /// Hidden in the Inspector because InitItem sets it at runtime and every button handler
        /// reads it.
        /// </summary>
        [HideInInspector]
        public PlayerInfo MyPlayerInfo;

        void Start()
        {
            foreach (var item in AllLocalizationTextField)
                item.text = LOC.TXT("__" + item.name);
        }

        void InitItem(PlayerInfo player, GameObject actionGroup)
        {
            MyPlayerInfo = player;
            PlayerName.text = player.Nickname;
            // The localized prefix and the number are joined with no space added between them.
            PlayerLevel.text = LOC.TXT("__LV") + player.Level.ToString();
            UpdateFriendAvatar(player.Avatar);
            UpdateFriendOnlineStatus(player.Online);

            // Each group is compared with the chosen one, which leaves exactly one active, so a
            // reused row does not keep its earlier group showing.
            FriendListGroup.SetActive(actionGroup == FriendListGroup);
            ReceivedRequestGroup.SetActive(actionGroup == ReceivedRequestGroup);
            PendingRequestGroup.SetActive(actionGroup == PendingRequestGroup);
            SearchResultGroup.SetActive(actionGroup == SearchResultGroup);
            // Every Init clears the chat badge; a caller that wants it shown must call
            // ShowChatNotificationUI afterwards.
            DisableNotificationUI();
        }

        public void InitFriendListItem(PlayerInfo friend)
        {
            InitItem(friend, FriendListGroup);
        }

        /// <summary>
        /// isSender: the request was sent by this player, so it waits for the other one.
        /// </summary>
        public void InitFriendRequestItem(PlayerInfo player, bool isSender)
        {
            InitItem(player, isSender ? PendingRequestGroup : ReceivedRequestGroup);
        }

        public void InitFriendSearchItem(PlayerInfo player)
        {
            InitItem(player, SearchResultGroup);
        }

        public void InitFriendRecommendItem(PlayerInfo player)
        {
            // Recommendations use the search-result group, so suggested and searched players get
            // the same actions.
            InitItem(player, SearchResultGroup);
        }

        public void UpdateFriendNickname(string nickName)
        {
            PlayerName.text = nickName;
        }

        public void UpdateFriendOnlineStatus(bool isOnline)
        {
            LoginStatus.text = isOnline ? LOC.TXT("__ONLINE") : LOC.TXT("__OFFLINE");
            LoginStatus.color = isOnline ? OnlineColor : OfflineColor;
        }

        public void UpdateFriendAvatar(int avatar)
        {
            ProfileImage.sprite = AvatarArt.FindSpriteByID(avatar);
        }

        public void ShowChatNotificationUI()
        {
            // Both the Image component and its object are switched, so the badge shows only when
            // both are on.
            ChatNotification.enabled = true;
            ChatNotification.gameObject.SetActive(true);
        }

        public void DisableNotificationUI()
        {
            ChatNotification.enabled = false;
            ChatNotification.gameObject.SetActive(false);
        }

        #region Button actions
        public void AddFriend()
        {
            NMOperation.FriendAction action = CreateAction();
            action.Request.AddFriend = MyPlayerInfo.PlayerID;
            Send(action);
        }

        public void AcceptFriendRequest()
        {
            NMOperation.FriendAction action = CreateAction();
            action.Request.AcceptFriend = MyPlayerInfo.PlayerID;
            Send(action);
        }

        public void IgnoreFriendRequest()
        {
            NMOperation.FriendAction action = CreateAction();
            action.Request.IgnoreFriend = MyPlayerInfo.PlayerID;
            Send(action);
        }

        public void RemoveFriend()
        {
            NMOperation.FriendAction action = CreateAction();
            action.Request.RemoveFriend = MyPlayerInfo.PlayerID;
            Send(action);
        }

        /// <summary>
        /// Opens the chat with this friend when the row sits under a FriendViewUI.
        /// </summary>
        public void Chat()
        {
            SoundManager.Instance.PlayWorldUISound(MenuSFX.MENU_BUTTON_POSITIVE);
            FriendViewUI friendView = GetComponentInParent<FriendViewUI>();
            // Without a FriendViewUI above it, the click only plays the sound and the badge stays
            // on.
            if (friendView)
            {
                friendView.ChatWithFriend(MyPlayerInfo);
                // The badge is cleared only after the view has been asked to open the chat.
                DisableNotificationUI();
            }
        }
        #endregion

        /// <summary>
        /// Each click builds a fresh command, so no request fields carry over from an earlier
        /// action.
        /// </summary>
        NMOperation.FriendAction CreateAction()
        {
            return NMOperation.FriendAction.CreateCommand<NMOperation.FriendAction>();
        }

        void Send(NMOperation.FriendAction action)
        {
            // All four friend actions share this step: the sound plays, then the request is
            // queued. Nothing on the row itself changes here.
            SoundManager.Instance.PlayWorldUISound(MenuSFX.MENU_BUTTON_POSITIVE);
            NetworkManager.Instance.QueryServerEvent(action);
        }
    }
}
