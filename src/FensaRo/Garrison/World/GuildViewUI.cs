/*
 * Runs the guild screen in two modes chosen by GuildManager.IsInGuild. Without a guild it shows a
 * list of guilds to join, filled from suggestion or search replies, plus a create form. In a guild
 * it shows the player's own guild, its sorted member rows and the chat. _memberItems mirrors the
 * rows under MemberListParent, so one row can be found by player id and updated or removed without
 * a rebuild. Chat lines go to the ChatView by channel, either the general channel or a member's
 * player id. Whenever AddLine returns false the line is recorded as unread in GuildChatNoti, and
 * its change handler, UpdateChatNotifications, redraws the badges.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Data;
using FensaRo.Garrison.LanvoFen;
using FensaRo.Garrison.Manager;
using static FensaRo.Garrison.Utils.MySqlSerialization;

namespace FensaRo.Garrison.World
{
    /// <summary>
    /// Guild screen. Without a guild it lists guilds to join (suggestions or a name search) and
    /// lets the player create one; in a guild it shows the guild, its members and the guild chat
    /// (a general channel and one private channel per member). GuildManager holds the data; the
    /// guild and chat handlers update it and then call the methods here to redraw.
    /// </summary>
    public class GuildViewUI : ScreenElement
    {
        [Header("Localization")]
        public Text[] AllLocalizationTextField;

        [Header("Panels")]
        public GameObject NoGuildPanel;
        public GameObject MyGuildPanel;

        [Header("Guild List (no guild)")]
        public Transform GuildListParent;
        public GuildItem GuildItemPrefab;
        public GameObject GuildListEmptyGroup;
        public InputField SearchGuildInput;

        [Header("Create Guild")]
        public GameObject CreateGuildGroup;
        public InputField CreateGuildNameInput;
        public InputField CreateGuildDescInput;
        public Text CreateGuildCostText;

        [Header("My Guild")]
        public Text GuildName;
        public Text GuildNotice;
        public Text GuildMemberCount;
        public Image GuildAvatar;
        public Transform MemberListParent;
        public GuildMemberItem MemberItemPrefab;

        [Header("Guild Chat")]
        public ChatView GuildChat;
        public Image GeneralChatNotification;

        [Header("Art Assets")]
        public AvatarImageObject AvatarArt;

        /// <summary>
        /// Tracks which guild channels have unread lines. Awake binds its change handler to
        /// UpdateChatNotifications.
        /// </summary>
        public ChatNotiManager GuildChatNoti = new ChatNotiManager();

        /// <summary>
        /// Kept in step with the children of MemberListParent. Every path that destroys rows also
        /// clears this list or removes from it; otherwise a lookup could return a destroyed row.
        /// </summary>
        readonly List<GuildMemberItem> _memberItems = new List<GuildMemberItem>();

        void Awake()
        {
            // Set in Awake, so saved history and outgoing messages use the guild root and guild
            // message types before any handler calls into the chat.
            GuildChat.SaveRoot = CONST.CHAT_HISTORY_GUILD_ROOT;
            GuildChat.ChannelMessageType = NMOperation.ChatAction.MessageType.Guild;
            GuildChat.PrivateMessageType = NMOperation.ChatAction.MessageType.GuildPrivate;
            GuildChatNoti.BindGuildNotiHandler(UpdateChatNotifications);
        }

        void Start()
        {
            foreach (var item in AllLocalizationTextField)
                item.text = LOC.TXT("__" + item.name);
        }

        #region Stage
        public void InitGuildView()
        {
            bool inGuild = GuildManager.Instance.IsInGuild();
            NoGuildPanel.SetActive(!inGuild);
            MyGuildPanel.SetActive(inGuild);
            CreateGuildGroup.SetActive(false);
            // The chat is closed on every entry, so the screen always opens on a panel rather than
            // on a chat left open earlier.
            GuildChat.gameObject.SetActive(false);

            if (inGuild)
                LoadGuildInfo();
            else
                RequestGuildSuggestions();

            // Refreshes the general badge, and the badge of every row in _memberItems, from
            // GuildChatNoti.
            UpdateChatNotifications();
        }

        public void FinishGuildView()
        {
            GuildChat.gameObject.SetActive(false);
            CreateGuildGroup.SetActive(false);
        }

        public void OnCloseClicked()
        {
            SoundManager.Instance.PlayWorldUISound(MenuSFX.MENU_BUTTON_BACK);
            WorldManager.Instance.PushNext(WorldStage.MAIN);
        }
        #endregion

        #region My guild
        void LoadGuildInfo()
        {
            // Expects the player to be in a guild; callers either check IsInGuild first or have
            // just joined.
            GuildInfo guild = GuildManager.Instance.GetGuildInfo();
            GuildName.text = guild.GuildName;
            GuildNotice.text = guild.Desc;
            GuildAvatar.sprite = AvatarArt.FindSpriteByID(guild.Avatar);

            DestroyChildren(MemberListParent);
            _memberItems.Clear();

            // Higher ranks (lower numbers) first, then by player id.
            List<PlayerInfo> members = new List<PlayerInfo>(GuildManager.Instance.GetMembers());
            // Sorts a copy, so GuildManager's own list keeps its order; for example rank 2 id 9,
            // rank 1 id 7 and rank 2 id 4 sort to 1/7, 2/4, 2/9.
            members.Sort((x, y) => x.GuildRank != y.GuildRank ? x.GuildRank.CompareTo(y.GuildRank) : x.PlayerID.CompareTo(y.PlayerID));
            foreach (PlayerInfo member in members)
                AddMemberItem(member);

            UpdateMemberCount();
        }

        void AddMemberItem(PlayerInfo member)
        {
            GuildMemberItem item = Instantiate(MemberItemPrefab);
            item.InitGuildMember(member, AvatarArt.FindSpriteByID(member.Avatar));
            item.transform.SetParent(MemberListParent, false);
            _memberItems.Add(item);

            // A new row takes its badge from the stored unread state, so rows rebuilt after a rank
            // change keep their marks.
            if (GuildChatNoti.IsGuildChatUnread(member.PlayerID))
                item.ShowChatNotificationUI();
            else
                item.DisableChatNotificationUI();
        }

        GuildMemberItem FindMemberItem(int playerID)
        {
            // A linear search by player id. It returns null when the player has no row, and the
            // update methods below then do nothing.
            return _memberItems.Find(o => o.MyPlayerInfo.PlayerID == playerID);
        }

        void UpdateMemberCount()
        {
            GuildMemberCount.text = GuildManager.Instance.GetMemberCount().ToString();
        }

        public void UpdateMemberNickname(int playerID, string nickName)
        {
            GuildMemberItem item = FindMemberItem(playerID);
            if (item != null)
                item.UpdateMemberNickname(nickName);
        }

        public void UpdateMemberOnlineStatus(int playerID, bool isOnline)
        {
            GuildMemberItem item = FindMemberItem(playerID);
            if (item != null)
                item.UpdateMemberOnlineStatus(isOnline);
        }

        public void UpdateMemberAvatar(int playerID, int avatar)
        {
            GuildMemberItem item = FindMemberItem(playerID);
            if (item != null)
                item.UpdateMemberAvatar(AvatarArt.FindSpriteByID(avatar));
        }

        /// <summary>
        /// A player joined this guild (GuildManager already has them).
        /// </summary>
        public void Guild_AcceptJoinRequest(PlayerInfo newMember)
        {
            // A player who already has a row is skipped, so a repeated join event does not add a
            // duplicate; the count is refreshed either way.
            if (FindMemberItem(newMember.PlayerID) == null)
                AddMemberItem(newMember);
            UpdateMemberCount();
        }

        /// <summary>
        /// Tells the guild chat that someone joined and marks it unread when it is not on screen.
        /// </summary>
        public void NewMemberJoinNotification(PlayerInfo newMember)
        {
            // The join line goes to the general channel; when AddLine returns false, the general
            // channel is marked unread.
            if (!GuildChat.AddLine(ChatView.GENERAL_CHANNEL, newMember.Nickname + " " + LOC.TXT("__JOINEDGUILD")))
                GuildChatNoti.GuildWantsToChat(ChatNotiManager.GENERAL_CHANNEL);
        }

        /// <summary>
        /// A member left this guild (GuildManager already dropped them).
        /// </summary>
        public void Guild_LeaveGuild(int playerID)
        {
            GuildMemberItem item = FindMemberItem(playerID);
            if (item != null)
            {
                // The row is taken out of the list before its object is destroyed, so later
                // lookups never return it.
                _memberItems.Remove(item);
                Destroy(item.gameObject);
            }
            UpdateMemberCount();
        }

        /// <summary>
        /// Ranks changed (GuildManager already holds them): the rows are rebuilt.
        /// </summary>
        public void Guild_UpdatePlayerRank(int[] idRankPairs)
        {
            // The whole list is rebuilt from GuildManager, which re-sorts the rows by their new
            // ranks. This is skipped outside a guild because LoadGuildInfo reads the guild info.
            if (GuildManager.Instance.IsInGuild())
                LoadGuildInfo();
        }

        public void Player_GuildDeleted()
        {
            ShowInfo(LOC.TXT("__GUILDDELETED"));
            OnGuildLeft();
        }

        public void Player_LeaveGuild()
        {
            ShowInfo(LOC.TXT("__LEAVEGUILDSUCCESS"));
            OnGuildLeft();
        }

        void OnGuildLeft()
        {
            // Unread marks, the row list and the row objects are all dropped. The panels are
            // redrawn only when the guild screen is the current stage; otherwise the next
            // InitGuildView redraws them.
            GuildChatNoti.ClearGuildChats();
            _memberItems.Clear();
            DestroyChildren(MemberListParent);
            if (WorldManager.Instance.CurrentGarrison == WorldStage.GUILD)
                InitGuildView();
        }

        public void CreateGuildResponse()
        {
            // Only the form is hidden and a message shown; the panels are not switched here.
            CreateGuildGroup.SetActive(false);
            ShowInfo(LOC.TXT("__CREATEGUILDSUCCESS"));
        }

        /// <summary>
        /// This player is now in a guild (GuildManager already loaded it).
        /// </summary>
        public void Player_AcceptGuildRequest(GuildInfo guild)
        {
            NoGuildPanel.SetActive(false);
            MyGuildPanel.SetActive(true);
            LoadGuildInfo();
            // Unread marks are loaded after the rows exist.
            LoadGuildUnreadChat();
        }

        public void OnLeaveGuildClicked()
        {
            SoundManager.Instance.PlayWorldUISound(MenuSFX.MENU_BUTTON_NEGATIVE);
            UIMessageView.Show(LOC.TXT("__WARNING"), LOC.TXT("__LEAVEGUILDCONFIRM"), UIMessageView.IconType.Info, false,
                new List<UnityAction>
                {
                    delegate
                    {
                        NMOperation.GuildAction action = NMOperation.GuildAction.CreateCommand<NMOperation.GuildAction>();
                        action.Request.LeaveGuild = true;
                        // The screen is blocked while the leave request is out. The second, empty
                        // delegate belongs to the dialog's other choice and does nothing.
                        UIMessageView.ToggleBlockScreen(true);
                        NetworkManager.Instance.QueryServerEvent(action);
                    },
                    delegate { }
                });
        }
        #endregion

        #region Finding or creating a guild
        public void RequestGuildSuggestions()
        {
            NMOperation.GuildAction action = NMOperation.GuildAction.CreateCommand<NMOperation.GuildAction>();
            action.Request.SuggestGuilds = true;
            NetworkManager.Instance.QueryServerEvent(action);
        }

        public void OnSearchGuildClicked()
        {
            // An empty search box falls back to suggestions, so clearing the field and searching
            // brings back the default list.
            if (string.IsNullOrEmpty(SearchGuildInput.text))
            {
                RequestGuildSuggestions();
                return;
            }
            NMOperation.GuildAction action = NMOperation.GuildAction.CreateCommand<NMOperation.GuildAction>();
            action.Request.SearchGuilds = SearchGuildInput.text;
            NetworkManager.Instance.QueryServerEvent(action);
        }

        public void ServerSuggestGuild(List<GuildInfo> guilds)
        {
            FillGuildList(guilds, false);
        }

        public void ServerSearchGuild(List<GuildInfo> guilds)
        {
            FillGuildList(guilds, true);
        }

        void FillGuildList(List<GuildInfo> guilds, bool isSearch)
        {
            // Each reply replaces the whole list rather than adding to it; an empty reply shows
            // the empty-state group.
            DestroyChildren(GuildListParent);
            foreach (GuildInfo guild in guilds)
            {
                GuildItem item = Instantiate(GuildItemPrefab);
                if (isSearch)
                    item.InitGuildSearchItem(guild, AvatarArt);
                else
                    item.InitGuildRecommendItem(guild, AvatarArt);
                item.transform.SetParent(GuildListParent, false);
            }
            GuildListEmptyGroup.SetActive(guilds.Count == 0);
        }

        public void OnCreateGuildClicked()
        {
            SoundManager.Instance.PlayWorldUISound(MenuSFX.MENU_BUTTON_POSITIVE);
            CreateGuildNameInput.text = string.Empty;
            CreateGuildDescInput.text = string.Empty;
            // The displayed cost is read from the game settings each time the form opens; the
            // confirm check reads the same setting.
            CreateGuildCostText.text = GarrisonSingleton<GameSettingsManager>.Instance.Settings.GuildCreateCost.ToString();
            CreateGuildGroup.SetActive(true);
        }

        public void OnConfirmCreateGuildClicked()
        {
            // An empty name does nothing; the description may be empty.
            if (string.IsNullOrEmpty(CreateGuildNameInput.text))
                return;
            // Diamonds are checked before anything is sent: 400 against a cost of 500 shows the
            // error and sends nothing, while a balance equal to the cost passes.
            if (GarrisonSingleton<ProfileManager>.Instance.GetCurrencyByType(CurrencyType.DIAMOND) < GarrisonSingleton<GameSettingsManager>.Instance.Settings.GuildCreateCost)
            {
                UIMessageView.Show(LOC.TXT("__ERROR"), string.Format(LOC.TXT("__CURRENCYNOTENOUGH0") + "{0}" + LOC.TXT("__CURRENCYNOTENOUGH1"), LOC.TXT(LocalizedStrings.GetCurrencyLOC(CurrencyType.DIAMOND))),
                    UIMessageView.IconType.Error, false, new List<UnityAction> { delegate { } });
                return;
            }

            NMOperation.GuildAction action = NMOperation.GuildAction.CreateCommand<NMOperation.GuildAction>();
            action.Request.CreateGuild = CreateGuildNameInput.text;
            action.Request.GuildDesc = CreateGuildDescInput.text;
            // The screen is blocked before the request is queued, so the form cannot be submitted
            // again while the request is out.
            UIMessageView.ToggleBlockScreen(true);
            NetworkManager.Instance.QueryServerEvent(action);
        }

        public void OnCancelCreateGuildClicked()
        {
            CreateGuildGroup.SetActive(false);
        }
        #endregion

        #region Guild chat
        /// <summary>
        /// isPrivate: a member's private message to this player, kept in that member's channel;
        /// otherwise a message to the whole guild.
        /// </summary>
        public void ChatResponse(bool isPrivate, PlayerInfo member, string message)
        {
            // A private line goes into the sender's channel, keyed by their player id, so each
            // member has a separate thread; for example, member 42 writes to channel 42.
            int channel = isPrivate ? member.PlayerID : ChatView.GENERAL_CHANNEL;
            if (!GuildChat.AddLine(channel, member.Nickname + ": " + message))
                GuildChatNoti.GuildWantsToChat(channel);
        }

        /// <summary>
        /// The server's echo of this player's own message.
        /// </summary>
        public void ChatResponseSelf(bool isPrivate, string message)
        {
            // The echo carries no recipient id, so a private echo lands in whichever channel is
            // currently shown.
            int channel = isPrivate ? GuildChat.CurrentChannel : ChatView.GENERAL_CHANNEL;
            // Unlike ChatResponse, the result of AddLine is ignored here, so the player's own
            // messages never mark anything unread.
            GuildChat.AddLine(channel, GarrisonSingleton<ProfileManager>.Instance.Info.data.nickname + ": " + message);
        }

        public void OnGuildChatClicked()
        {
            GuildChat.gameObject.SetActive(true);
            GuildChat.ShowChannel(ChatView.GENERAL_CHANNEL, GuildManager.Instance.GetGuildInfo().GuildName);
            // Opening a channel marks it read in GuildChatNoti.
            GuildChatNoti.IReadGuildChat(ChatNotiManager.GENERAL_CHANNEL);
        }

        public void ChatWithGuildMember(PlayerInfo member)
        {
            GuildChat.gameObject.SetActive(true);
            // A member's private channel is keyed by their player id, the same key ChatResponse
            // writes to.
            GuildChat.ShowChannel(member.PlayerID, member.Nickname);
            GuildChatNoti.IReadGuildChat(member.PlayerID);
        }

        public void DeleteChatNotification(int playerID)
        {
            GuildChatNoti.IReadGuildChat(playerID);
        }

        /// <summary>
        /// Marks the saved guild chats that hold unread lines.
        /// </summary>
        public void LoadGuildUnreadChat()
        {
            // Skipped outside a guild; the unread channels found in saved chat are handed to
            // GuildChatNoti.
            if (GuildManager.Instance.IsInGuild())
                GuildChatNoti.LoadGuildUnreadMsg(GuildChat.LoadUnreadChannels());
        }

        void UpdateChatNotifications()
        {
            // The badges are recomputed from GuildChatNoti for every row each time, not patched
            // one by one.
            GeneralChatNotification.enabled = GuildChatNoti.IsGuildGeneralChatUnread();
            foreach (GuildMemberItem item in _memberItems)
            {
                if (GuildChatNoti.IsGuildChatUnread(item.MyPlayerInfo.PlayerID))
                    item.ShowChatNotificationUI();
                else
                    item.DisableChatNotificationUI();
            }
        }
        #endregion

        void ShowInfo(string message)
        {
            UIMessageView.Show(LOC.TXT("__INFO"), message, UIMessageView.IconType.Info, true);
        }
    }
}
