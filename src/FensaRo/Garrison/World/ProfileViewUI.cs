/*
 * Runs the player profile screen. It fills in the name, ID, level, contact fields, gender icons,
 * XP bar, avatar, rank frame and a stack of stat rows from the ProfileManager singleton and
 * related managers, and it lets the player change the name, phone, email, gender and avatar. All
 * text edits share one popup: OnEditorPop sets editorMode and prepares the input field, and
 * OnEditFinish reads editorMode back to check the text and send it. Before an accepted edit is
 * applied, the value on screen is saved, so RestoreProfileViewStats can put the display back. Stat
 * rows are built each time the screen is enabled and destroyed when it is disabled, and the layout
 * is rebuilt one frame after the data is filled in.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Utils;
using FensaRo.Garrison.Manager;
using System;
using System.Reflection;
using System.Linq;
using System.Text.RegularExpressions;
using static FensaRo.Garrison.Utils.MySqlSerialization;

namespace FensaRo.Garrison.World
{
    public class ProfileViewUI : ScreenElement
    {
        /// <summary>
        /// Each Text's localization key is built from its GameObject name with "__" in front, so
        /// renaming one of these objects changes which string it shows.
        /// </summary>
        public Text[] m_allLocalizationTextField;
        /// <summary>
        /// Only its local y offset is read. It sets the height of its parent when stat rows are
        /// laid out.
        /// </summary>
        public RectTransform m_scrollrect;
        [Header("Personal Info Fields")]
        public Text m_name;
        public Text m_userName;
        public Text m_level;
        public Text m_email;
        public Text m_phone;
        public Text m_xpinfo;

        public Text m_editname;
        /// <summary>
        /// Resized together with m_editname so the clickable area covers both the name and the edit
        /// label.
        /// </summary>
        public RectTransform m_editnamebtn;

        public Image m_xpbar;
        public Image m_male;
        public Image m_female;
        public Material UIGrayscale;

        [Header("Player Stats")]
        public RectTransform m_statsRoot;
        public GameObject m_statsElementPrefab;
        
        public Text m_arenaCount;
        public Text m_qmCount;
        public Text m_bossCount;

        public GameObject ProfileStatPrefab;
        public GameObject ProfileStatTitlePrefab;

        [Header("Player Ranking")]
        public Text SeasonTimer;
        public Text RankTitle;
        public Text m_seasonTitle;
        public Text m_winResult;
        public RectTransform m_rankRoot;
        public GameObject m_rankPrefab;

        [Header("Editor Popup")]
        public Text m_EditorLabel;
        public InputField m_EditorInput;
        /// <summary>
        /// Set by OnEditorPop and read again by OnEditFinish to decide which profile field the
        /// accepted text belongs to.
        /// </summary>
        public EditMode editorMode;
        public GameObject m_editorPanel;

        [Header("Avatar Popup")]
        public GameObject AvatarPage;
        public Image AvatarImage;

        [Header("Third Party Binding")]
        public Text FacebookConnectionText;

        [Header("Art Assets")]
        public RankImageObject RankImageAssets;
        public AvatarImageObject AvatarArt;

        private const int COLUMN0COUNT = 4;
        private const int COLUMN1COUNT = 4;
        /// <summary>
        /// Used both as the input field's character limit and as the check in OnEditFinish. The
        /// warning text appends this number.
        /// </summary>
        private const int MAX_USERNAME_LENGTH = 16;

        #region Last Value Restore

        /// <summary>
        /// These hold the value shown before the latest accepted edit of each field. Null, or -1
        /// for the avatar, means there is nothing to restore.
        /// </summary>
        string _LastChangedName;
        string _LastChangedPhone;
        string _LastChangedEmail;
        int _LastChangedAvatar = -1;
        #endregion

        /// <summary>
        /// Created in Start. It stays null until then, which is why UpdateRankInfo checks it before
        /// rebuilding.
        /// </summary>
        private RankFrame m_rankFrame;

        /// <summary>
        /// The outer key only groups rows. LoadProfileStats shows the inner names in list order,
        /// one row each, and never shows the key itself.
        /// </summary>
        private Dictionary<string, List<string>> STATS_AND_TITLES_TO_SHOW = new Dictionary<string, List<string>> {
        { "__HIGHLEVELSTATS", new List<string> {
        "heroes_acquired",
        "pvptotalwin",
        "qmtotalwin",
        "rmtotalwin",
        "rune_id_total",
        "rune_upg_total",
        "rune_leg_total",
        "goldgain"}},
        };

        /// <summary>
        /// Unity calls OnEnable before the first Start. UpdateProfileData has already run up to the
        /// coroutine's first yield by now, so m_name holds the real nickname when
        /// RepositionNameButton measures it below.
        /// </summary>
        void Start()
        {
            LocalizeAllTexts();

            // The rank frame is created once here, not in OnEnable. Later refreshes go through
            // UpdateRankInfo, which reuses m_rankFrame.
            GameObject rankRun = Instantiate(m_rankPrefab);
            rankRun.transform.SetParent(m_rankRoot, false);
            int rankID = GarrisonSingleton<ProfileManager>.Instance.Info.data.rank;
            RankLevel rankLevel = GarrisonSingleton<RankManager>.Instance.GetRankLevelFromRankId(rankID);

            var totalStarRequire = GarrisonSingleton<RankManager>.Instance.GetTotalStarRequireForLevel(rankLevel);
            m_rankFrame = rankRun.GetComponent<RankFrame>();
            m_rankFrame.Rebuild(rankLevel, true, totalStarRequire, GarrisonSingleton<ProfileManager>.Instance.Info.data.rankStar);

            m_editorPanel.SetActive(false);
            AvatarPage.SetActive(false);

            RepositionNameButton();
        }

        void OnEnable()
        {
            StartCoroutine(InitializeProfileView());
            m_editorPanel.SetActive(false);
        }

        /// <summary>
        /// Places the edit label just after the name text. Example: a name with preferred width 200
        /// puts the label at x = 215, and with a label width of 40 the button becomes 255 wide.
        /// Call this again whenever m_name.text changes.
        /// </summary>
        public void RepositionNameButton()
        {
            Vector3 v = m_editname.rectTransform.localPosition;
            float padding = 15;
            m_editname.rectTransform.localPosition = new Vector3(m_name.preferredWidth + padding, v.y, v.z);
            m_editnamebtn.sizeDelta = new Vector2(m_name.preferredWidth + padding + m_editname.preferredWidth, m_editnamebtn.sizeDelta.y);
        }

        /// <summary>
        /// A key of 1 applies the edit for the current editorMode, and any other key cancels it. In
        /// every case the popup closes at the end, including when a warning is shown.
        /// </summary>
        public void OnEditFinish(int key)
        {
            if (key == 1)
            { //1 = Accept
                switch (editorMode)
                {
                    case EditMode.USERNAME:
                        // Username checks run in order: too long, then empty or unchanged (nothing
                        // happens), then illegal symbols, then not enough diamonds. Only text that
                        // passes all of them is sent.
                        if (m_EditorInput.text.Length > MAX_USERNAME_LENGTH)
                        {
                            // Of the two actions, the first reopens the username editor through
                            // editUserName and the second only closes the message.
                            UIMessageView.Show(LOC.TXT("__WARNING"), LOC.TXT("__USERNAMETOOLONG") + MAX_USERNAME_LENGTH,
                           UIMessageView.IconType.Warning, false, new List<UnityAction>() {
                            new UnityAction(editUserName),
                            delegate {/* do nothing */  }
                           });
                        }
                        else if (string.IsNullOrEmpty(m_EditorInput.text) || m_EditorInput.text.CompareTo(GarrisonSingleton<ProfileManager>.Instance.Info.data.nickname) == 0)  //同名就不动了
                            break;
                        else if (UITextHelper.DoesNameHaveIllegalSymbols(m_EditorInput.text))
                        {
                            UIMessageView.Show(LOC.TXT("__WARNING"), LOC.TXT("__ONLYUSEALPHANUMERIC"),
                           UIMessageView.IconType.Warning, false, new List<UnityAction>() {
                            new UnityAction(editUserName),
                            delegate {/* do nothing */  }
                           });
                        }
                        else if (GarrisonSingleton<ProfileManager>.Instance.GetCurrencyByType(CurrencyType.DIAMOND) < GarrisonSingleton<GameSettingsManager>.Instance.Settings.ChangeNameCost)
                        {
                            // The cost compared here is the same ChangeNameCost shown in the
                            // editor label by OnEditorPop.
                            UIMessageView.Show(LOC.TXT("__ERROR"), string.Format(LOC.TXT("__CURRENCYNOTENOUGH0") + "{0}" + LOC.TXT("__CURRENCYNOTENOUGH1"), LOC.TXT(LocalizedStrings.GetCurrencyLOC(CurrencyType.DIAMOND))),
                            UIMessageView.IconType.Error, false, new List<UnityAction>() {
                            delegate {/* do nothing */  }
                            });
                        }
                        else
                        {
                            // The old name is saved before it is overwritten, so
                            // RestoreProfileViewStats can bring it back.
                            _LastChangedName = m_name.text;
                            m_name.text = m_EditorInput.text;
                            // The UpdateProfile calls in this class fill only the slot being
                            // changed, with null in the other string slots and -1 in the two int
                            // slots.
                            GarrisonSingleton<ProfileManager>.Instance.UpdateProfile(m_name.text, null, null, -1, -1);
                            GarrisonSingleton<GuildManager>.Instance.UpdateMemberNickname(NetworkManager.Instance.Client.MasterID, m_name.text);
                            WorldManager.Instance._UI._GuildView.UpdateMemberNickname(NetworkManager.Instance.Client.MasterID, m_name.text);

                            string t = string.Format(LOC.TXT("__NAMECHANGESUCCEED") + "{0}{1}", System.Environment.NewLine, m_name.text);
                            // The new name can have a different width, so the edit button is laid
                            // out again.
                            RepositionNameButton();

                            UIMessageView.Show(LOC.TXT("__INFO"), t,
                           UIMessageView.IconType.Info, false, new List<UnityAction>() {
                            delegate {/* do nothing */  }
                           });
                        }
                        break;
                    case EditMode.PHONE:
                        if (m_EditorInput.text.CompareTo(GarrisonSingleton<ProfileManager>.Instance.Info.data.phone) != 0)  //同值就不動了
                        {
                            // Phone and email are not checked for length or format here; any
                            // changed text is saved and sent.
                            _LastChangedPhone = m_phone.text;
                            m_phone.text = m_EditorInput.text;
                            GarrisonSingleton<ProfileManager>.Instance.UpdateProfile(null, m_phone.text, null, -1, -1);
                        }
                        break;
                    case EditMode.EMAIL:
                        if (m_EditorInput.text.CompareTo(GarrisonSingleton<ProfileManager>.Instance.Info.data.email) != 0)  //同值就不動了
                        {
                            _LastChangedEmail = m_email.text;
                            m_email.text = m_EditorInput.text;
                            GarrisonSingleton<ProfileManager>.Instance.UpdateProfile(null, null, m_email.text, -1, -1);
                        }
                        break;
                    default:
                        break;
                }
            }
            //else cancel
            m_editorPanel.SetActive(false);
        }

        /// <summary>
        /// Puts back the values captured just before the last name, avatar, phone and email edits
        /// (only those that were changed), in this view and in the guild entries for this player.
        /// </summary>
        public void RestoreProfileViewStats()
        {
            // No UpdateProfile call is made here, so only the shown text and the guild entries
            // change back. The saved values are not cleared afterwards.
            if (_LastChangedEmail != null) m_email.text = _LastChangedEmail;
            if (_LastChangedPhone != null) m_phone.text = _LastChangedPhone;
            // UpdateAvatar also puts the avatar back in the guild entries.
            if (_LastChangedAvatar >= 0) UpdateAvatar(_LastChangedAvatar);
            if (_LastChangedName != null)
            {
                m_name.text = _LastChangedName;
                GarrisonSingleton<GuildManager>.Instance.UpdateMemberNickname(NetworkManager.Instance.Client.MasterID, _LastChangedName);
                WorldManager.Instance._UI._GuildView.UpdateMemberNickname(NetworkManager.Instance.Client.MasterID, _LastChangedName);
            }
        }

        private bool validatePhone(string text)
        {
            var r = Regex.Match(text, @"^(\+[0-9]{9})$");
            return r.Success;
        }

        private void editUserName()
        {
            // Reopens the popup with type 0, the value the username warnings use to let the player
            // try again.
            OnEditorPop(0);
        }

        public void OnEditorPop(int type)
        {
            editorMode = (EditMode)type;
            m_editorPanel.SetActive(true);
            // Cleared first so a limit left by the username mode does not carry over. In a Unity
            // InputField, 0 means no limit.
            m_EditorInput.characterLimit = 0;
            switch (editorMode)
            {
                case EditMode.USERNAME:
                    m_EditorInput.contentType = InputField.ContentType.Standard;
                    m_EditorInput.characterValidation = InputField.CharacterValidation.None;
                    m_EditorInput.text = GarrisonSingleton<ProfileManager>.Instance.Info.data.nickname;
                    m_EditorInput.characterLimit = MAX_USERNAME_LENGTH;

                    m_EditorInput.gameObject.SetActive(true);
                    m_EditorLabel.text = string.Format(LOC.TXT("__EDITUSER"), GarrisonSingleton<GameSettingsManager>.Instance.Settings.ChangeNameCost);
                    break;
                case EditMode.PHONE:
                    // The phone mode does not set characterValidation, so it keeps whatever value
                    // the input last had.
                    m_EditorInput.contentType = InputField.ContentType.PhonePad;
                    m_EditorInput.text = GarrisonSingleton<ProfileManager>.Instance.Info.data.phone;
                    
                    m_EditorInput.gameObject.SetActive(true);
                    m_EditorLabel.text = LOC.TXT("__EDITPHONE");
                    break;
                case EditMode.EMAIL:
                    m_EditorInput.contentType = InputField.ContentType.EmailAddress;
                    m_EditorInput.characterValidation = InputField.CharacterValidation.EmailAddress;
                    m_EditorInput.text = GarrisonSingleton<ProfileManager>.Instance.Info.data.email;
                    
                    m_EditorInput.gameObject.SetActive(true);
                    m_EditorLabel.text = LOC.TXT("__EDITEMAIL");
                    break;
                // Any type outside the three handled modes closes the popup again right away.
                default:
                    m_editorPanel.SetActive(false);
                    break;
            }
        }

        void OnDisable()
        {
            // Removing the rows here keeps the next OnEnable from stacking a second set under the
            // first.
            RemoveAllPlayerStats();
        }

        void RemoveAllPlayerStats()
        {
            // Destroy takes effect at the end of the frame, so looping over the children while
            // destroying them is fine.
            foreach (RectTransform child in m_statsRoot)
                Destroy(child.gameObject);
        }

        /// <summary>
        /// The data is filled in right away. After the frame ends, every LayoutGroup, including
        /// inactive ones, is turned off and on again so it recalculates sizes for the new text.
        /// </summary>
        IEnumerator InitializeProfileView()
        {
            UpdateFacebookUI();
            UpdateProfileData();

            //refresh the layout onEnable();
            yield return new WaitForEndOfFrame();
            LayoutGroup[] layouts = GetComponentsInChildren<LayoutGroup>(true);
            foreach (var layout in layouts)
            {
                layout.enabled = false;
                layout.enabled = true;
            }
        }

        void LocalizeAllTexts()
        {
            foreach (Text t in m_allLocalizationTextField)
            {
                // Example: a Text object named "Level" gets the string for key "__Level".
                t.text = LOC.TXT("__" + t.name);
            }
            m_seasonTitle.text = string.Format(LOC.TXT("__SEASONRANK"), GarrisonSingleton<RankManager>.Instance.GetSeasonNumber());
        }

        /// <summary>
        /// Fills every personal field from ProfileManager.Info each time the screen is enabled,
        /// then builds the stat rows.
        /// </summary>
        void UpdateProfileData()
        {
            ProfileInfo info = GarrisonSingleton<ProfileManager>.Instance.Info;
            m_name.text = info.data.nickname;
            m_userName.text = string.Format(LOC.TXT("__ID"), info.data.username);
            m_level.text = GarrisonSingleton<PlayerXpManager>.Instance.GetCurrentLevel().ToString();
            m_email.text = info.data.email;
            m_phone.text = info.data.phone;

            UpdateGenderIcon(info.gender == Gender.Male);

            int curXp = GarrisonSingleton<PlayerXpManager>.Instance.GetCurrentLevelXp();
            int toXp = GarrisonSingleton<PlayerXpManager>.Instance.GetNextLevelXp();

            m_xpinfo.text = string.Format("{0}/{1}", curXp, toXp);
            // The bar shows progress within the current level. Example: 250 of 1000 XP gives 0.25.
            m_xpbar.fillAmount = (float)curXp / toXp;

            LoadProfileStats();  //this takes in data from the database in the ProfileManager

            //update Avatar
            AvatarImage.sprite = AvatarArt.FindSpriteByID(info.data.avatar);
        }

        /// <summary>
        /// The selected gender's icon gets the default material (null), and the other one is greyed
        /// out.
        /// </summary>
        void UpdateGenderIcon(bool male)
        {
            if (male)
            {
                m_male.material = null;
                m_female.material = UIGrayscale;
            }
            else
            {
                m_male.material = UIGrayscale;
                m_female.material = null;
            }
        }

        /// <summary>
        /// Refreshes the rank title, season timer, rank frame and PvP win rate from the current
        /// profile.
        /// </summary>
        public void UpdateRankInfo()
        {
            ProfileInfo profile = GarrisonSingleton<ProfileManager>.Instance.Info;

            int rankid = profile.data.rank;
            RankLevel rankLevel = GarrisonSingleton<RankManager>.Instance.GetRankLevelFromRankId(rankid);
            RankUpgradeInfo rankInfo = GarrisonSingleton<RankManager>.Instance.GetRankById(rankid);

            int cur = profile.data.bravePoint;
            int to = rankInfo.element.bravepointrequire;

            string levelName = LOC.TXT(rankInfo.element.nameentry);
            string tierString = GarrisonSingleton<RankManager>.Instance.GetRankTierString(rankid);
            RankTitle.text = string.Format("{0} {1}", levelName, tierString);
            SeasonTimer.text = GarrisonSingleton<RankManager>.Instance.GetSeasonEndTimeString();

            int rankID = GarrisonSingleton<ProfileManager>.Instance.Info.data.rank;
            RankLevel frameRankLevel = GarrisonSingleton<RankManager>.Instance.GetRankLevelFromRankId(rankID);
            var totalStarRequire = GarrisonSingleton<RankManager>.Instance.GetTotalStarRequireForLevel(frameRankLevel);
            if (m_rankFrame != null)
                m_rankFrame.Rebuild(frameRankLevel, true, totalStarRequire, GarrisonSingleton<ProfileManager>.Instance.Info.data.rankStar);

            int total = profile.data.pvptotal;
            float percent;
            // With no PvP matches the rate is shown as 0.0% and no division happens. Example: 37
            // wins out of 50 shows "74.0%".
            if (total == 0) percent = 0f;
            else percent = 100 * ((float)profile.data.pvptotalwin / total);

            m_winResult.text = percent.ToString("F1") + "%";
        }

        /// <summary>
        /// Each name listed in STATS_AND_TITLES_TO_SHOW is matched against the public fields of
        /// ProfileData by reflection. A match makes a row showing that field's value as text. Names
        /// with no matching field are handled one by one in the switch.
        /// </summary>
        public void LoadProfileStats()
        {
            ProfileData computed = GarrisonSingleton<ProfileManager>.Instance.Info.data;

            FieldInfo[] fields = typeof(ProfileData).GetFields();

            int currentStatsIndex = 0;
            // Each row takes a 100-unit slot and is drawn 90 units tall, which leaves a 10-unit
            // gap between rows.
            int baseStatsOffset = 100;
            int statsPadding = 10;

            foreach (string row in STATS_AND_TITLES_TO_SHOW.Keys)
            {
                foreach(string statName in STATS_AND_TITLES_TO_SHOW[row])
                {
                    FieldInfo foundValue = Array.Find(fields, (FieldInfo o) => o.Name == statName);
                    if(foundValue != null)
                    {
                        
                        GameObject stats = Instantiate(m_statsElementPrefab);
                        SingleProfileStat elem = stats.GetComponent<SingleProfileStat>();
                        elem.InitThisStat(foundValue.Name, foundValue.GetValue(computed).ToString());

                        elem.transform.SetParent(m_statsRoot, false);

                        RectTransform rect = elem.GetComponent<RectTransform>();
                        // Rows stack downward by index. Example: the fifth row (index 4) sits at y
                        // = -400.
                        rect.localPosition = new Vector3(0, currentStatsIndex * -baseStatsOffset);
                        rect.sizeDelta = new Vector2(1500, baseStatsOffset - statsPadding);

                        // Only rows that are actually created advance the index, so skipped names
                        // leave no gap.
                        currentStatsIndex++;
                    }
                    else
                    {
                        switch (statName)
                        {
                            case "heroes_acquired":
                                GameObject stats = Instantiate(m_statsElementPrefab);
                                SingleProfileStat elem = stats.GetComponent<SingleProfileStat>();

                                // Computed from the number of Troops items in the inventory, not
                                // from a ProfileData field, and shown as that count over 14.
                                int numsOfHeroes = GarrisonSingleton<InventoryManager>.Instance.GetItemsByType(ItemType.Troops).Count;

                                string heroStatValue = string.Format("{0}/{1}", numsOfHeroes, 14);

                                elem.InitThisStat(statName, heroStatValue);

                                elem.transform.SetParent(m_statsRoot, false);

                                RectTransform rect = elem.GetComponent<RectTransform>();
                                rect.localPosition = new Vector3(0, currentStatsIndex * -baseStatsOffset);
                                rect.sizeDelta = new Vector2(1500, baseStatsOffset - statsPadding);

                                currentStatsIndex++;
                                break;

                            default:
                                // A listed name with no ProfileData field and no case here makes
                                // no row; it is only logged.
                                Debug.LogWarning("Stat value not tracked! : " + statName);
                                break;
                        }
                        
                    }
                }
            }

            // update specific stats win rates
            float win = computed.pvptotal == 0 ? 0 : (float)computed.pvptotalwin / computed.pvptotal;
            win *= 100;
            m_arenaCount.text = win.ToString("F1") + "%";

            win = computed.qmtotal == 0 ? 0 : (float)computed.qmtotalwin / computed.qmtotal;
            win *= 100;
            m_qmCount.text = win.ToString("F1") + "%";

            win = computed.rmtotal == 0 ? 0 : (float)computed.rmtotalwin / computed.rmtotal;
            win *= 100;
            m_bossCount.text = win.ToString("F1") + "%";

            // The scroll content height is the scroll rect's offset plus one slot more than the
            // rows built. Example: 8 rows at y = -50 gives 50 + 900 = 950.
            m_scrollrect.parent.GetComponent<RectTransform>().sizeDelta = new Vector2(m_scrollrect.parent.GetComponent<RectTransform>().sizeDelta.x, Math.Abs(m_scrollrect.localPosition.y) + (currentStatsIndex + 1) * baseStatsOffset);
        }

        public void OnBackClicked()
        {
            WorldManager.Instance.PushNext(WorldStage.MAIN, false);
        }

        /// <summary>
        /// Does nothing if the chosen gender already matches the profile, so picking the current
        /// gender sends no update.
        /// </summary>
        public void OnGenderChange(bool male)
        {
            Gender g = male ? Gender.Male : Gender.Female;
            if (GarrisonSingleton<ProfileManager>.Instance.Info.gender != g)
            {
                UpdateGenderIcon(g == Gender.Male);
                // The gender is sent as its enum value cast to int, in the fourth slot of
                // UpdateProfile.
                GarrisonSingleton<ProfileManager>.Instance.UpdateProfile(null, null, null, (int)g, -1);
            }
        }

        public void OpenAvatarPage()
        {
            AvatarPage.SetActive(true);
        }

        /// <summary>
        /// argument ID for the avatar ID.
        /// </summary>
        public void UpdateAvatar(int ID)
        {
            // Only the shown avatar is updated here, in this view, the guild list and the banner.
            // Nothing is sent to ProfileManager, which lets RestoreProfileViewStats reuse this
            // method.
            AvatarImage.sprite = AvatarArt.FindSpriteByID(ID);

            //update a bunch of locations now
            GarrisonSingleton<GuildManager>.Instance.UpdateMemberAvatar(NetworkManager.Instance.Client.MasterID, ID);
            WorldManager.Instance._UI._BannerView.UpdateProfileAvatar(ID);
            WorldManager.Instance._UI._GuildView.UpdateMemberAvatar(NetworkManager.Instance.Client.MasterID, ID);
        }

        public void SendAvatarUpdate(int ID)
        {
            // The stored avatar is read before UpdateProfile is called, so the value saved for
            // restoring is the previous one, not the new ID.
            _LastChangedAvatar = GarrisonSingleton<ProfileManager>.Instance.Info.data.avatar;
            GarrisonSingleton<ProfileManager>.Instance.UpdateProfile(null, null, null, -1, ID);
            UpdateAvatar(ID);
        }
        #region OpenPages
        public void OnRankingInfoButtonPressed()
        {
            // The banner back button is switched to a listener that closes the ranking page and
            // then resets the banner's listeners.
            WorldManager.Instance._UI._RankingView.gameObject.SetActive(true); //this game obj will tell itself to display UI
            WorldManager.Instance._UI._BannerView.SetBackButtonListener(new UnityAction(delegate {
                WorldManager.Instance._UI._RankingView.ClosePage();
                WorldManager.Instance._UI._BannerView.ResetBackButtonListeners();
            }
            ));
        }
        #endregion

        #region Additional Binding
        public void UpdateFacebookUI()
        {
            // Refreshed only on enable, so the label can be out of date after binding or unbinding
            // until the screen is shown again.
            FacebookConnectionText.text = SDKManager.Instance.IsFacebookConnected ? LOC.TXT("__FACEBOOKLOGOUT") : LOC.TXT("__FACEBOOKLOGIN");
        }

        public void ConnectFacebook()
        {
            // Binding starts right away. Unbinding first asks for confirmation: the first action
            // unbinds and the second only closes the message.
            if (!SDKManager.Instance.IsFacebookConnected) 
                SDKManager.Instance.BindFacebook();
            else
                UIMessageView.Show(LOC.TXT("__WARNING"), LOC.TXT("__UNBINDFACEBOOK"),
                        UIMessageView.IconType.Warning, false, new List<UnityAction>() {
                        new UnityAction(delegate {
                            SDKManager.Instance.UnbindFacebook();
                        }),
                        delegate {}
            });
        }
        #endregion
    }
}
