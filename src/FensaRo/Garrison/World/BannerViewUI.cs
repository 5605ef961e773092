/*
 * Drives the top banner of the garrison world screens: currency counters, player name, level,
 * avatar and XP bar, an energy popup with a live countdown to full energy, and the back button and
 * title for the current stage. On enable it anchors an energy regeneration clock from the
 * timed-reward data, prices the energy store item from the purchase count, and fills the profile
 * fields. Update then recomputes the countdown every frame from that anchor. Buying energy goes
 * through a confirmation dialog whose first action is BuyEnergy, which raises the purchase count,
 * reprices the item, refreshes the store view and sends a store action to the server. Stage
 * changes call SetBannerTextToStage and SetBackButtonToStage, which remember whether the previous
 * stage was the main one to decide when the back button listeners are reset.
 */
using FensaRo.Utils;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace FensaRo.Garrison.World
{
    using System;
    using System.Collections.Generic;
    using Common;
    using Manager;
    using LanvoFen;
    using static UnityAnalyticsHelper;
    using static Utils.MySqlSerialization;

    public class BannerViewUI : ScreenElement
    {
        [Header("Art Assets")]
        public AvatarImageObject AvatarArt;

        [Header("Currency Elements")]
        public Text BannerText;
        public Text PlayerNameText;
        public Text PlayerLevelText;
        public Text CurrentGoldText;
        public Text CurrentDiamondText;
        public Text CurrentEnergyText;
        public Text CurrentSoulstoneText;

        [Header("Energy Popup Elements")]
        public Text EnergyRegenerationRateText;
        public Text EnergyFullTimeText;
        public GameObject EnergyPopupParent;

        /// <summary>
        /// Moment the current regeneration cycle is treated as having begun; InitEnergyTime sets it
        /// and UpdateEnergyFullTimer measures elapsed time from it to find how far into a period
        /// the clock is.
        /// </summary>
        private DateTime _initEnergyTime;
        /// <summary>
        /// Energy store item whose first cost entry is rewritten with the price for the current
        /// purchase count; the add-energy dialog, BuyEnergy and UpdateEnergyCostAfterStorePurchase
        /// all read or write it.
        /// </summary>
        private StoreItemInfo _energyStoreItem;

        [Header("Profile Info Elements")]
        public Slider LevelUpProgress;
        public Text CurrentXPOnLevel;
        public Text CurrentLevelUpXPOnLevel;
        public Image Avatar;
        public Transform ProfileParent;
        public Button BackButton;
        public Button StorePopupBackButton;
        public Button SettingsButton;

        /// <summary>
        /// Written only by SetBackButtonToStage: true after MAIN, false after every other stage it
        /// handles; a non-main stage resets the back button listeners only when this is true or the
        /// call is forced.
        /// </summary>
        private bool isPreviousStageMain;
        /// <summary>
        /// When false, OnStoreCurrencyClicked returns at once; changed only through
        /// ToggleCurrencyButtons.
        /// </summary>
        private bool enableCurrencyButtons = true;

        /// <summary>
        /// Runs every time the banner is enabled, so the energy anchor, energy price and profile
        /// fields are rebuilt from the managers' current data instead of being kept from an earlier
        /// showing.
        /// </summary>
        private void OnEnable()
        {
            this.InitEnergyTime();
            InitEnergyPurchases();
            UpdatePlayerInfo();
        }

        /// <summary>
        /// Back-dates the regeneration anchor from the time the timed-reward info arrived, reading
        /// infoTimeSpan[1] as seconds left until the next energy. Example: dur 5 minutes and 120
        /// seconds left gives 300 - 120 = 180, so the anchor sits 180 seconds before receipt, three
        /// minutes into a five-minute period.
        /// </summary>
        void InitEnergyTime()
        {
            var energyInfo = GarrisonSingleton<TimedRewardManager>.Instance.GetTimedRewardByItemId((int)ItemIDRef.ENERGY);

            // The timed-reward info array is looked up by the energy reward's timedid; only index
            // 1 is read here.
            int[] infoTimeSpan = GarrisonSingleton<TimedRewardManager>.Instance.InfoTimedRewards[energyInfo.element.timedid];
            int remainingSecFromNextEnergy = infoTimeSpan[1];
            int energyRegenerationPeriodMin = energyInfo.element.dur;
            _initEnergyTime = GarrisonSingleton<TimedRewardManager>.Instance.InfoReceivedTime.Subtract(
                new TimeSpan(0, 0, energyRegenerationPeriodMin * 60 - remainingSecFromNextEnergy));//infoTimeSpan[0]보다 원격상 시간 차이가 있어 조정

            int curEnergyQuantity = energyInfo.timedData.quantity;
            // Regeneration text is the reward quantity, the localized energy name, a slash, then
            // the period in minutes with the localized minute label.
            EnergyRegenerationRateText.text = string.Format("{0} {1} / {2}{3}", curEnergyQuantity.ToString(), LOC.TXT("__ITEM_ENERGY"),
                energyRegenerationPeriodMin.ToString(), LOC.TXT("__MINUTE"));

            // The popup starts hidden on each enable and appears only through ShowEnergyPopup.
            EnergyPopupParent.SetActive(false);
        }

        private void InitEnergyPurchases()
        {
            // Assumes the store manager returns at least one energy item and uses the first.
            _energyStoreItem = GarrisonSingleton<StoreItemManager>.Instance.GetStoreItemsByType(ItemIDRef.ENERGY)[0];

            // The purchase count is clamped to the EnergyCost table, so counts past its end keep
            // the last price and a negative count uses the first. Example: four entries and a
            // count of 7 clamp to index 3.
            int purchaseCount = Mathf.Clamp(GarrisonSingleton<ProfileManager>.Instance.EnergyPurchaseCount, 0, GarrisonSingleton<GameSettingsManager>.Instance.Settings.EnergyCost.Length - 1);
            _energyStoreItem.cost[0].quantity = GarrisonSingleton<GameSettingsManager>.Instance.Settings.EnergyCost[purchaseCount];
        }

        /// <summary>
        /// The countdown is recomputed every frame while the banner is enabled.
        /// </summary>
        private void Update()
        {
            UpdateEnergyFullTimer();
        }

        public void UpdatePlayerCurrency()
        {
            // The energy cap shown after the slash is the timed reward's limit, not a profile
            // value.
            string maxEnergyCount = GarrisonSingleton<TimedRewardManager>.Instance.GetTimedRewardByItemId((int)ItemIDRef.ENERGY).timedData.limit.ToString();

            // The "##,0" format adds group separators and keeps at least one digit, e.g. 12345
            // becomes "12,345" and 0 stays "0".
            this.CurrentGoldText.text = GarrisonSingleton<ProfileManager>.Instance.Info.data.gold.ToString("##,0");
            this.CurrentDiamondText.text = GarrisonSingleton<ProfileManager>.Instance.Info.data.diamond.ToString("##,0");
            this.CurrentEnergyText.text = GarrisonSingleton<ProfileManager>.Instance.Info.energy.ToString("##,0") + "/" + maxEnergyCount;
            this.CurrentSoulstoneText.text = GarrisonSingleton<ProfileManager>.Instance.Info.data.soulstone.ToString("##,0");
        }

        /// <summary>
        /// Shows time until energy reaches its limit: the rest of the current period plus one full
        /// period for each further missing point. Example: dur 5 gives a 300 second period; 1000
        /// seconds since the anchor leaves 1000 % 300 = 100 seconds into this period; 7 of 10
        /// energy gives (3 - 1) * 300 = 600, so 200 + 600 = 800 seconds, shown as 13:20.
        /// </summary>
        private void UpdateEnergyFullTimer()
        {
            int energyMax = GarrisonSingleton<TimedRewardManager>.Instance.GetTimedRewardByItemId((int)ItemIDRef.ENERGY).timedData.limit;
            int curEnergy = GarrisonSingleton<ProfileManager>.Instance.Info.energy;
            int hasRemaining = energyMax - curEnergy;
            // At or above the limit no countdown is computed and the full-energy notification text
            // is shown instead.
            if (hasRemaining <= 0)
            {
                EnergyFullTimeText.text = LOC.TXT("__NOTIFICATION_ENERGY");
                return;
            }

            TimedRewardInfo info = GarrisonSingleton<TimedRewardManager>.Instance.GetTimedRewardByItemId((int)ItemIDRef.ENERGY);
            int energyRegenerationPeriodMin = info.element.dur;
            int energyRegenerationPeriodSec = energyRegenerationPeriodMin * 60;
            // Elapsed seconds are truncated to a whole number before the modulo, so the result
            // stays in 0 up to period minus one.
            int remainingSec = (int)(DateTime.Now - _initEnergyTime).TotalSeconds % energyRegenerationPeriodSec;
            int energyFullPeriodSec = (hasRemaining - 1) * energyRegenerationPeriodSec;
            int remainingEnergyFullPeriodSec = (energyRegenerationPeriodSec - remainingSec) + energyFullPeriodSec;
            // Minutes are not split into hours, so long waits show values such as 120:00.
            EnergyFullTimeText.text = string.Format("{0}: {1}:{2}",
                LOC.TXT("__FULL"), (remainingEnergyFullPeriodSec / 60).ToString("00"), (remainingEnergyFullPeriodSec % 60).ToString("00"));
        }

        /// <summary>
        /// Currency is refreshed first, then name, level, the avatar sprite looked up by the
        /// profile's avatar ID, and finally the XP bar.
        /// </summary>
        public void UpdatePlayerInfo()
        {
            this.UpdatePlayerCurrency();

            this.PlayerNameText.text = GarrisonSingleton<ProfileManager>.Instance.Info.data.nickname;
            this.PlayerLevelText.text = GarrisonSingleton<PlayerXpManager>.Instance.GetCurrentLevel().ToString();

            this.Avatar.sprite = this.AvatarArt.FindSpriteByID(GarrisonSingleton<ProfileManager>.Instance.Info.data.avatar);
            UpdateExperienceBar();
        }

        private void UpdateExperienceBar()
        {
            int currentXp = GarrisonSingleton<PlayerXpManager>.Instance.GetCurrentLevelXp();
            int nextLevelXp = GarrisonSingleton<PlayerXpManager>.Instance.GetNextLevelXp();
            this.CurrentXPOnLevel.text = currentXp.ToString();
            this.CurrentLevelUpXPOnLevel.text = nextLevelXp.ToString();
            // The float cast keeps the division fractional, e.g. 150 of 600 XP sets the slider to
            // 0.25.
            this.LevelUpProgress.value = (float)currentXp / nextLevelXp;
        }

        public void ToggleCurrencyButtons(bool enable)
        {
            enableCurrencyButtons = enable;
        }

        /// <summary>
        /// Opens the store on the tab for the clicked currency: the tag is stored on the store view
        /// before the page opens and then selected with OnTagClicked. The back button and profile
        /// block are hidden afterwards.
        /// </summary>
        public void OnStoreCurrencyClicked(int currencyIndex)
        {
            if (!enableCurrencyButtons)
                return;

            UnitySingleton<SoundManager>.Instance.PlayWorldUISound(MenuSFX.MENU_BUTTON_POSITIVE);

            WorldManager.Instance._UI._StoreView.StoreOpenTag = currencyIndex;
            WorldManager.Instance._UI.ToggleStorePage(true);
            WorldManager.Instance._UI._StoreView.OnTagClicked(currencyIndex);

            this.BackButton.gameObject.SetActive(false);
            this.ProfileParent.gameObject.SetActive(false);
        }

        /// <summary>
        /// Builds either an error or a confirmation dialog for one energy purchase, priced from the
        /// first cost entry after its discount percentage.
        /// </summary>
        public void OnAddEnergyButtonClicked()
        {
            UnitySingleton<SoundManager>.Instance.PlayWorldUISound(MenuSFX.MENU_BUTTON_POSITIVE);

            CurrencyType priceCurrencyType = _energyStoreItem.cost[0].currencyType;
            float discountPerc = (100 - _energyStoreItem.cost[0].discount) / 100f;
            // The discounted price is truncated to an int, e.g. cost 55 with discount 10 gives 55
            // * 0.9 = 49.5, shown and checked as 49.
            int priceOriginal = (int)(_energyStoreItem.cost[0].quantity * discountPerc);
            string priceString = priceOriginal.ToString("N0");

            // Energy granted counts the item's extra amount, while the analytics label below uses
            // only the base quantity.
            int energyQuantity = _energyStoreItem.items[0].quantity + _energyStoreItem.items[0].extra;
            UnitySingleton<SDKManager>.Instance.UnityAnalyticsSDK.MonetizationAnalytics(Analytics_Monetization.store_item_click_soft,
                "Energy", _energyStoreItem.element.storeid, string.Format("{0}energy", _energyStoreItem.items[0].quantity.ToString()));

            // The balance is compared with the discounted price in the cost's own currency type.
            if (GarrisonSingleton<ProfileManager>.Instance.GetCurrencyByType(priceCurrencyType) < priceOriginal)
            {
                string purchaseTitle = LOC.TXT("__ERROR");
                // The missing currency's localized name is placed between the two localized halves
                // of the message.
                string purchaseStatement = string.Format(LOC.TXT("__CURRENCYNOTENOUGH0") + "{0}" + LOC.TXT("__CURRENCYNOTENOUGH1"),
                    LOC.TXT(LocalizedStrings.GetCurrencyLOC(priceCurrencyType)));

                UIMessageView.IconType messageIconType = UIMessageView.IconType.Error;
                // The error dialog gets a single action that does nothing.
                List<UnityAction> actions = new List<UnityAction>() { () => { } };
                UIMessageView.Show(purchaseTitle, purchaseStatement, messageIconType, false, actions);
            }
            else
            {
                string energyDisplayText = energyQuantity.ToString("N0") + " " + LOC.TXT(LocalizedStrings.GetCurrencyLOC(CurrencyType.ENERGY));
                string purchaseTitle = LOC.TXT("__CONFIRMATION");
                string purchaseStatement = string.Format(LOC.TXT("__PURCHASECONFIRMATION"), priceString, LOC.TXT(LocalizedStrings.GetCurrencyLOC(priceCurrencyType)), energyDisplayText);

                UIMessageView.IconType messageIconType = UIMessageView.IconType.Info;
                List<UnityAction> actions = new List<UnityAction>();
                // BuyEnergy is the first action in the list and a no-op the second, in the order
                // UIMessageView receives them.
                actions.Add(BuyEnergy);
                actions.Add(() => { });
                UIMessageView.Show(purchaseTitle, purchaseStatement, messageIconType, false, actions);
            }
        }

        /// <summary>
        /// Raises the purchase count and reprices with the same clamp as InitEnergyPurchases, so
        /// the next offer uses the next EnergyCost entry. The store view is updated before the
        /// store action is sent, and the block screen is switched on after the query.
        /// </summary>
        private void BuyEnergy()
        {
            GarrisonSingleton<ProfileManager>.Instance.EnergyPurchaseCount++;
            int purchaseCount = Mathf.Clamp(GarrisonSingleton<ProfileManager>.Instance.EnergyPurchaseCount, 0, GarrisonSingleton<GameSettingsManager>.Instance.Settings.EnergyCost.Length - 1);
            _energyStoreItem.cost[0].quantity = GarrisonSingleton<GameSettingsManager>.Instance.Settings.EnergyCost[purchaseCount];
            WorldManager.Instance._UI._StoreView.UpdateStoreEnergyContentAfterBannerPurchase();

            NMOperation.StoreAction storeAction = NMServerCommand<NMOperation.StoreAction.EventRequest, NMOperation.StoreAction.EventResponse>.CreateCommand<NMOperation.StoreAction>();
            // The server request names the purchase only by the store item's storeid.
            storeAction.Request.StoreActionID = _energyStoreItem.element.storeid;

            UnitySingleton<NetworkManager>.Instance.QueryServerEvent(storeAction, false);
            UIMessageView.ToggleBlockScreen(true);
        }

        /// <summary>
        /// Overwrites the cached price with a caller-supplied value; unlike BuyEnergy it leaves
        /// EnergyPurchaseCount unchanged.
        /// </summary>
        public void UpdateEnergyCostAfterStorePurchase(int newCost)
        {
            _energyStoreItem.cost[0].quantity = newCost;
        }

        //================================================================================================
        //  Stage change calls
        //================================================================================================
        public void OnProfileClicked()
        {
            WorldManager.Instance.PushNext(WorldStage.PROFILE);
        }

        public void OnBackClicked()
        {
            WorldManager.Instance.PushNext(WorldStage.MAIN);
        }

        /// <summary>
        /// Hides the popup back button and refreshes the tavern's purchasable UI when the current
        /// stage is the tavern. If the store page is open over another stage it is closed and that
        /// stage's back button state restored; otherwise the profile block returns and the view
        /// goes to MAIN.
        /// </summary>
        public void OnStorePopupBackClicked()
        {
            StorePopupBackButton.gameObject.SetActive(false);
            if (WorldManager.Instance.CurrentGarrison == WorldStage.TAVERN)
                WorldManager.Instance._UI._TavernView.RefreshPurchasableUI();
            if (WorldManager.Instance.CurrentGarrison != WorldStage.STORE && WorldManager.Instance._UI._StoreView.gameObject.activeSelf)
            {
                WorldManager.Instance._UI.ToggleStorePage(false);
                SetBackButtonToStage(WorldManager.Instance.CurrentGarrison);
            }
            else
            {
                ProfileParent.gameObject.SetActive(true);
                WorldManager.Instance.PushNext(WorldStage.MAIN);
            }
        }

        public void OnSettingsClicked()
        {
            WorldManager.Instance.PushNext(WorldStage.SETTINGS);
        }

        //Popups
        public void ShowEnergyPopup()
        {
            EnergyPopupParent.SetActive(true);
        }

        public void HideEnergyPopup()
        {
            EnergyPopupParent.SetActive(false);
        }

        //================================================================================================
        //  Profile APIs
        //================================================================================================
        public void UpdateProfileAvatar(int iD)
        {
            // Changes only the displayed sprite; the profile's stored avatar is not touched here.
            Avatar.sprite = AvatarArt.FindSpriteByID(iD);
        }

        //================================================================================================
        //  Banner APIs
        //================================================================================================
        /// <summary>
        /// Replaces the back button listeners with the given one, followed by the back sound.
        /// </summary>
        public void SetBackButtonListener(UnityAction newListener)
        {
            // RemoveAllListeners clears only listeners added from code, so inspector-assigned ones
            // stay. The new listener is added before the back sound, so it runs first on click.
            BackButton.onClick.RemoveAllListeners();
            BackButton.onClick.AddListener(newListener);
            //Playsound
            BackButton.onClick.AddListener(()
                => UnitySingleton<SoundManager>.Instance.PlayWorldUISound(MenuSFX.MENU_BUTTON_BACK)
            );
        }

        public void ResetBackButtonListeners()
        {
            // Restores the default behaviour, where back goes to the main stage.
            SetBackButtonListener(OnBackClicked);
        }

        /// <summary>
        /// Sets the banner text to something else.
        /// </summary>
        public void SetBannerText(string bannerText)
        {
            BannerText.text = bannerText;
        }

        /// <summary>
        /// Stages without a case, MAIN and PROFILE among them, leave the banner text empty.
        /// </summary>
        public void SetBannerTextToStage(WorldStage currentStage)
        {
            string bannerName = string.Empty;

            switch (currentStage)
            {
                case WorldStage.STORE: bannerName = LOC.TXT("__STORE"); break;
                case WorldStage.QUESTS: bannerName = LOC.TXT("__QUESTS"); break;
                case WorldStage.LEADERBOARD: bannerName = LOC.TXT("__LEADERBOARD"); break;
                case WorldStage.SETTINGS: bannerName = LOC.TXT("__SETTINGS"); break;
                case WorldStage.TAVERN: bannerName = LOC.TXT("__TAVERN"); break;
                case WorldStage.FRIEND: bannerName = LOC.TXT("__FRIENDS"); break;
                case WorldStage.GUILD: bannerName = LOC.TXT("__GUILD"); break;
                case WorldStage.MAILBOX: bannerName = LOC.TXT("__MAIL"); break;
                case WorldStage.REWARD: bannerName = LOC.TXT("__REWARDS"); break;
                case WorldStage.ACHIEVEMENT: bannerName = LOC.TXT("__ACHIEVEMENTS"); break;
                case WorldStage.RUNE: bannerName = LOC.TXT("__RUNEFORGE"); break;
                case WorldStage.BOSS: bannerName = LOC.TXT("__BOSS"); break;
            }

            SetBannerText(bannerName);
        }

        /// <summary>
        /// Shows the back button first, then adjusts by stage. MAIN shows the profile block and
        /// hides back; TAVERN and STORE hide both. Any other stage hides the profile block and
        /// resets listeners only when arriving from MAIN or when forced. Example: MAIN then QUESTS
        /// resets listeners, but QUESTS then MAILBOX keeps whatever listener QUESTS left.
        /// </summary>
        public void SetBackButtonToStage(WorldStage currentStage, bool force = false)
        {
            this.BackButton.gameObject.SetActive(true);

            if (currentStage == WorldStage.MAIN)
            {
                this.ProfileParent.gameObject.SetActive(true);
                this.BackButton.gameObject.SetActive(false);

                isPreviousStageMain = true;
            }
            else if (currentStage == WorldStage.TAVERN || currentStage == WorldStage.STORE)
            {
                this.ProfileParent.gameObject.SetActive(false);
                this.BackButton.gameObject.SetActive(false);

                isPreviousStageMain = false;
            }
            else if (isPreviousStageMain || force)
            {
                //Set to main stage by default
                this.ProfileParent.gameObject.SetActive(false);

                // Resetting here drops listeners a previous stage set through
                // SetBackButtonListener, so back leads to MAIN again.
                ResetBackButtonListeners();
                isPreviousStageMain = false;
            }
        }
    }
}
