/*
 * Builds a horizontally paged store with one page per category container, where tab buttons slide
 * a wide parent so the chosen page fills the window. At Start it loads sorted store items, creates
 * a card for each gold, diamond, soul stone or rune entry while skipping deals and energy,
 * localizes labelled texts by object name, sizes the parent to window width times page count and
 * opens StoreOpenTag. OnEnable clamps that tag and sends a deal request to the server.
 * PopulateDeals fills the deals page from a list of deal events, reusing pooled cards, and does
 * nothing until store items have loaded.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Manager;
using FensaRo.Utils;

namespace FensaRo.Garrison.World
{
    public class StoreViewUI : ScreenElement
    {
        [Header("Prefabs")]
        [SerializeField] private GameObject m_itemPrefab;
        [SerializeField] private GameObject m_dealPrefab;

        [Header("UI Elements")]
        [SerializeField] private Transform[] m_contentContainers;
        public Text CategoryTitle;

        private List<StoreItemInfo> m_storeItems;

        public RectTransform AllScreensParent;
        public RectTransform ScreenWindow;
        /// <summary>
        /// Its length is the page count used to size AllScreensParent.
        /// </summary>
        public GameObject[] CardParents;
        public GameObject[] StorePanels;
        /// <summary>
        /// Each field gets the localized string for "__" plus its GameObject name, so a field named
        /// Title looks up "__Title".
        /// </summary>
        public Text[] AllLocalizationTextField;
        public UITabController[] TagButtons;

        [Header("Art Assets")]
        public CurrencyImageObject CurrencyImageAssets;
		public MenuImageObject MenuImageAssets;

        [HideInInspector]
        public int StoreOpenTag;
        /// <summary>
        /// Cached in SetScreenParent; each page sits at a multiple of this width.
        /// </summary>
        private float _screenWindowWidth;

        private void Start()
        {
            InitializeStore();
            LocalizeAllTexts();
            SetScreenParent();
        }

        private void SetScreenParent()
        {
            int numberOfScreens = CardParents.Length;

            _screenWindowWidth = ScreenWindow.rect.width;
            // An 800-wide window with 5 card parents gives a 4000-wide parent holding the pages
            // side by side.
            AllScreensParent.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, _screenWindowWidth * numberOfScreens);
            Debug.Log("QuestMask Width = " + _screenWindowWidth.ToString());

            // Must come after the width is cached, because ShowScreenAtIndex multiplies by it.
            OnTagClicked(StoreOpenTag);
        }

        void InitializeStore()
        {
            // If this is null nothing is populated, and PopulateDeals stays a no-op afterwards.
            m_storeItems = GarrisonSingleton<StoreItemManager>.Instance.GetStoreItemsSorted();
            if (m_storeItems != null)
                PopulateStoreContent();
        }

        void LocalizeAllTexts()
        {
            foreach (Text txtField in AllLocalizationTextField)
            {
                txtField.text = LOC.TXT("__"+txtField.name);
            }
        }

        private void OnEnable()
        {
            // OnEnable runs before Start on first activation, so the clamp applies before the
            // first OnTagClicked.
            StoreOpenTag = StoreOpenTag >= TagButtons.Length ? 0 : StoreOpenTag;
            var storeRequest = NMServerCommand<LanvoFen.NMOperation.DealAction.EventRequest, LanvoFen.NMOperation.DealAction.EventResponse>.CreateCommand<LanvoFen.NMOperation.DealAction>();
            UnitySingleton<NetworkManager>.Instance.QueryServerEvent(storeRequest, false);
        }

        void PopulateStoreContent()
        {
            WorldManager.Instance._UI._BannerView.UpdatePlayerInfo();

            foreach (Transform o in m_contentContainers)
            {
                // Every container is emptied first so that repopulating does not duplicate cards.
                DestroyChildren(o);
            }

            for (int i = 0; i < m_storeItems.Count; i++)
            {
                var storeItem = m_storeItems[i];

                // Deal entries are left to PopulateDeals.
                if (storeItem.element.storetype == (int)StoreItemType.DEAL)
                {
                    continue;
                }
                else if (storeItem.items[0].info.itemType == Garrison.Utils.MySqlSerialization.ItemType.VirtualCurrency)
                {
                    Garrison.Utils.MySqlSerialization.CurrencyType currencyType = GarrisonSingleton<StoreItemManager>.Instance.GetCurrencyTypeByItemId(storeItem.items[0].info.element.itemid);
                    // Energy packs are not shown on any page.
                    if (currencyType ==  Garrison.Utils.MySqlSerialization.CurrencyType.Energy)
                    {
                        continue;
                    }
                    GameObject itemObj = Instantiate(m_itemPrefab) as GameObject;
                    StoreItemBehaviour storeItemScript = itemObj.GetComponent<StoreItemBehaviour>();
                    // Diamond, Gold and SoulStone each go to their own page container.
                    switch (currencyType)
                    {
                        case Garrison.Utils.MySqlSerialization.CurrencyType.Diamond:
                            itemObj.transform.SetParent(m_contentContainers[(int)StoreCategories.ITEM_DIAMOND], false);
                            break;
                        case Garrison.Utils.MySqlSerialization.CurrencyType.Gold:
                            itemObj.transform.SetParent(m_contentContainers[(int)StoreCategories.ITEM_GOLD], false);
                            break;
                        case Garrison.Utils.MySqlSerialization.CurrencyType.SoulStone:
                            itemObj.transform.SetParent(m_contentContainers[(int)StoreCategories.ITEM_SOULSTONE], false);
                            break;
                    }
                    storeItemScript.SetStoreItem(storeItem, CurrencyImageAssets);
                }
                else if (storeItem.element.storetype == (int)StoreItemType.RUNE)
                {
                    GameObject itemObj = Instantiate(m_itemPrefab) as GameObject;
                    StoreItemBehaviour storeItemScript = itemObj.GetComponent<StoreItemBehaviour>();
                    storeItemScript.SetStoreItem(storeItem, CurrencyImageAssets);
                    itemObj.transform.SetParent(m_contentContainers[(int)StoreCategories.RUNES], false);
                }
            }
        }

        public void PopulateDeals(List<Garrison.Data.StoreEvent> deals)
        {
            if(m_storeItems == null)
            {
                return;
            }
            // Every pooled card is hidden first; only active deals are shown again.
            foreach(GameObject o in dealItems)
            {
                o.SetActive(false);
            }
            for (int i = 0; i < deals.Count; i++)
            {
                var deal = deals[i];
                // Pooled cards are matched by position in deals, inactive ones included: with
                // deals [inactive, active] and one pooled card, the active deal at i = 1
                // instantiates a new card instead of reusing card 0.
                if(!deal.IsActive(GameFlow.Instance.ClientServerTimeDiff, GameFlow.Instance.ServerTime))
                {
                    continue;
                }
                // Find yields null when no loaded store item has this StoreID, and that null is
                // passed on to SetStoreItem.
                StoreItemInfo info = m_storeItems.Find((o) =>
                {
                    return o.element.storeid == deal.StoreID;
                });
                GameObject itemObj = null;
                if(i < dealItems.Count)
                {
                    itemObj = dealItems[i];
                    itemObj.SetActive(true);
                }else
                {
                    itemObj = Instantiate(m_dealPrefab) as GameObject;
                    dealItems.Add(itemObj);
                }
                StoreItemBehaviour storeItemScript = itemObj.GetComponent<StoreItemBehaviour>();
                storeItemScript.SetStoreItem(info, CurrencyImageAssets, deal);
                // Limit 0 shows no text; otherwise it shows remaining over limit, so Limit 5 and
                // Current 2 show "3/5".
                storeItemScript.textLimit.text = deal.Limit == 0? string.Empty : string.Format("{0}/{1}", (deal.Limit - deal.Current), deal.Limit);
                itemObj.transform.SetParent(m_contentContainers[(int)StoreCategories.DEALS], false);
            }
        }
        /// <summary>
        /// Pool of deal cards; it grows as needed and cards are only hidden, never destroyed.
        /// </summary>
        List<GameObject> dealItems = new List<GameObject>();

        public void UpdateStoreEnergyContentAfterBannerPurchase()
        {
            // Store items are reloaded only when the deals container has no children.
            if (m_contentContainers[(int)StoreCategories.DEALS].transform.childCount == 0)
            {
                InitializeStore();
            }
        }

        public void OnBackClicked()
        {
            // When the store is open as a popup over another stage, back closes it through the
            // banner; otherwise it returns to the MAIN stage.
            if(WorldManager.Instance.CurrentGarrison != WorldStage.STORE && WorldManager.Instance._UI._StoreView.gameObject.activeSelf)
            {
                WorldManager.Instance._UI._BannerView.OnStorePopupBackClicked();
            }
            else
            {
                WorldManager.Instance.PushNext(WorldStage.MAIN, false);
            }
        }

        public void OnTagClicked(int tagIndex)
        {
            // Only the tab at tagIndex is marked selected.
            for (int i = 0; i < TagButtons.Length; i++)
            {
                bool value = i == tagIndex;
                TagButtons[i].ToggleTabSelected(value);
            }

            // The title key comes from the enum name, so tab RUNES looks up "__RUNES".
            CategoryTitle.text = LOC.TXT("__" + ((StoreCategories)tagIndex).ToString());

            // Diamond is logged as a premium store opening and the other tabs as soft; an index
            // with no case logs nothing.
            switch ((StoreCategories)tagIndex)
            {
                case StoreCategories.DEALS:
                    UnitySingleton<SDKManager>.Instance.UnityAnalyticsSDK.MonetizationAnalytics(UnityAnalyticsHelper.Analytics_Monetization.store_opened_soft, "Deal");
                    break;
                case StoreCategories.ITEM_DIAMOND:
                    UnitySingleton<SDKManager>.Instance.UnityAnalyticsSDK.MonetizationAnalytics(UnityAnalyticsHelper.Analytics_Monetization.store_opened_premium, "Diamond");
                    break;
                case StoreCategories.RUNES:
                    UnitySingleton<SDKManager>.Instance.UnityAnalyticsSDK.MonetizationAnalytics(UnityAnalyticsHelper.Analytics_Monetization.store_opened_soft, "Runes");
                    break;
                case StoreCategories.ITEM_GOLD:
                    UnitySingleton<SDKManager>.Instance.UnityAnalyticsSDK.MonetizationAnalytics(UnityAnalyticsHelper.Analytics_Monetization.store_opened_soft, "Gold");
                    break;
                case StoreCategories.ITEM_SOULSTONE:
                    UnitySingleton<SDKManager>.Instance.UnityAnalyticsSDK.MonetizationAnalytics(UnityAnalyticsHelper.Analytics_Monetization.store_opened_soft, "SoulStone");
                    break;
            }
            ShowScreenAtIndex(tagIndex);
        }

        void ShowScreenAtIndex(int index)
        {
            // With width 800 and index 2, x becomes -1600, which brings page 2's left edge to the
            // window's left edge.
            float x = _screenWindowWidth * index;

            x *= -1;    //allscreensparent is set to minus the value of x to show the screen

            Vector2 endValue = new Vector2(x, AllScreensParent.anchoredPosition.y);

            // iTween calls MoveAllScreens on this object every update with a Vector2 eased from
            // the current position to endValue over 0.5 seconds.
            iTween.ValueTo(AllScreensParent.gameObject, iTween.Hash(
            "from", AllScreensParent.anchoredPosition,
            "to", endValue,
            "time", 0.5f,
            "easeType", "easeOutExpo",
            "onupdatetarget", gameObject,
            "onupdate", "MoveAllScreens"
            ));
        }

        public void MoveAllScreens(Vector2 position)
        {
            AllScreensParent.anchoredPosition = position;
        }

        /// <summary>
        /// After the frame ends, each layout group under this object is disabled and enabled again,
        /// which makes it lay out its children anew.
        /// </summary>
        IEnumerator UpdateLayout()
        {
            yield return new WaitForEndOfFrame();
            var layouts = GetComponentsInChildren<LayoutGroup>(true);
            foreach(var l in layouts)
            {
                l.enabled = false;
                l.enabled = true;
            }
        }
    }
}
