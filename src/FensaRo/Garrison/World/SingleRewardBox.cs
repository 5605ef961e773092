/*
 * Drives one reward chest in either of two modes. Timed mode (InitRewardBox) rebuilds a local
 * start time from the manager's count and remaining-time data; Update then derives each frame how
 * many rewards have accrued, capped at a limit, shows a countdown and count, and pushes that
 * status back to TimedRewardManager. Store mode (InitRewardLargeBox) sets _StoreItem, which stops
 * Update, shows a price and makes CollectReward check currency and send a store request instead of
 * a timed one. FinishCollectingReward plays the open animation, and BoxOpenAnimationEvent and
 * DelayedBoxOpenAnimationEvent then reveal the contents, lift the screen block and re-enable the
 * buttons.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using FensaRo.Garrison;
using FensaRo.Garrison.Manager;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Utils;
using static FensaRo.Garrison.Utils.MySqlSerialization;
using FensaRo.Garrison.LanvoFen;

namespace FensaRo.Garrison.World
{
    public class SingleRewardBox : MonoBehaviour
    {
        public Text[] AllLocalizationTextField;

		[Header("UI Fields")]
		public Text Count;
		public Text Timer;
		public Text PurchaseCurrency;
		public Image BoxFullImage;
		public GameObject BoxAnimGroup;
		public Image BoxFrontImage;
		public Button PurchaseButton;
		public Image CollectButton;

		[HideInInspector]
		public TimedRewardInfo MyTimedReward;

        private Sprite _openSprite;
        private Sprite _closedSprite;
		private Sprite _buttonReady;
		private Sprite _buttonWaiting;

        private Animation _BoxOpenAnimation;
        /// <summary>
        /// Entry from the manager: index 0 is the reward count and index 1 the seconds left until
        /// the next reward, both as of InfoReceivedTime.
        /// </summary>
        private int[] _TimedRewardInfo;
        private int _InitNextRewardRemainingTime;
        private int _TrueNextRewardRemainingTime;
        /// <summary>
        /// Stays -1 until Update first runs, so CollectReward treats a box that has not updated yet
        /// as empty.
        /// </summary>
        private int _TrueCount = -1;
        /// <summary>
        /// Start of the current period; each whole period elapsed since it adds one reward, and it
        /// moves forward whenever the count grows.
        /// </summary>
        private System.DateTime _InitTime;
        private int _InitCount;
		private StoreItemInfo _StoreItem;
        /// <summary>
        /// Cleared only by InitRewardLargeBox; while false, Update does nothing.
        /// </summary>
        private bool _IsAvailable = true;

        /// <summary>
        /// Anchored position of the chest-drop animation in regular boxes; large boxes override the
        /// Y with _LargeRewardBoxAnimYOffset.
        /// </summary>
        private const int _Group_RewardBoxImagesXOffset = 35;
        private const int _LargeRewardBoxAnimYOffset = 85;
        private const int _RegularBoxAnimYOffset = -70;

        void Start()
        {
            LocalizeAllTexts();
        }

        void LocalizeAllTexts()
        {
            foreach (Text locText in AllLocalizationTextField)
            {
                locText.text = LOC.TXT("__" + locText.name);
            }
        }

        void Update()
        {
            // Store-mode boxes have no timer, so the per-frame countdown is skipped.
            if (_StoreItem != null)
                return;

            if (!_IsAvailable)
                return;

            int elapsedSeconds = (int)(System.DateTime.Now - _InitTime).TotalSeconds;

            // With dur 10 the period is 600 s; 1300 s elapsed and _InitCount 1 give 2 + 1 = 3,
            // then clamped to the limit.
            int cnt = (elapsedSeconds / (MyTimedReward.element.dur * 60)) + _InitCount;
            cnt = Mathf.Clamp(cnt, 0, MyTimedReward.timedData.limit);
            // When the count grows, the start time is reset to now so the next period is measured
            // from this frame.
            if (cnt > _InitCount)
            {
                _InitCount = cnt;
                elapsedSeconds = 0;
                _InitTime = System.DateTime.Now;
            }

            _TrueCount = cnt;
            // At the limit the start time keeps moving to now, so no time builds up while full,
            // and the countdown is hidden.
            if (_TrueCount == MyTimedReward.timedData.limit)
            {
                _InitCount = MyTimedReward.timedData.limit;
                _InitTime = System.DateTime.Now;
                Timer.gameObject.SetActive(false);
            }
            else
            {
                Timer.gameObject.SetActive(true);
            }

			// Seconds until the next reward, e.g. 600 − 250 = 350; 0 when full.
			_TrueNextRewardRemainingTime = _TrueCount == MyTimedReward.timedData.limit ? 0 : MyTimedReward.element.dur * 60 - elapsedSeconds;

			if (_TrueCount > 0)
            {
                CollectButton.sprite = _buttonReady;
            }
            else
            {
                CollectButton.sprite = _buttonWaiting;
            }

			// The "c" format prints 350 seconds as "00:05:50".
			Timer.text = new System.TimeSpan(0, 0, _TrueNextRewardRemainingTime).ToString(@"c");
            Count.text = string.Format("{0} {1}/{2}", LOC.TXT("__LIMIT"), _TrueCount.ToString(), MyTimedReward.timedData.limit.ToString());

            // Status goes to the manager every frame, and once more in OnDestroy.
            GarrisonSingleton<TimedRewardManager>.Instance.UpdateTimedRewardStatus(MyTimedReward.element.timedid, _TrueCount, _TrueNextRewardRemainingTime);
        }
        
		/// <summary>
		/// Must be called before Update or InitRewardLargeBox, which assign these sprites to the
		/// collect button.
		/// </summary>
		public void InitButtonSprites(Sprite buttonReadySprite, Sprite buttonWaitingSprite)
		{
			_buttonReady = buttonReadySprite;
			_buttonWaiting = buttonWaitingSprite;
		}
		
		
        /// <summary>
        /// Caches this object's Animation and turns off autoplay so it runs only from
        /// FinishCollectingReward; the chest-drop prefab is added under BoxAnimGroup and stays
        /// hidden until the box opens.
        /// </summary>
        public void InitBoxSprites(RewardChestSize chestSize, GameObject animPrefab, Sprite openSprite, Sprite closedSprite, Sprite frontSprite)
        {
            _BoxOpenAnimation = GetComponent<Animation>();
            _BoxOpenAnimation.playAutomatically = false;

            _openSprite = openSprite;
			_closedSprite = closedSprite;

            GameObject chestDropPrefab = Instantiate(animPrefab);
            chestDropPrefab.GetComponent<RectTransform>().anchoredPosition = new Vector2(_Group_RewardBoxImagesXOffset, _RegularBoxAnimYOffset);
            chestDropPrefab.transform.SetParent(BoxAnimGroup.transform);

            BoxAnimGroup.SetActive(false);

            BoxFullImage.sprite = _closedSprite;
            BoxFullImage.SetNativeSize();

            BoxFrontImage.sprite = frontSprite;
            BoxFrontImage.SetNativeSize();
            BoxFrontImage.gameObject.SetActive(false);
        }

        public void InitRewardBox(TimedRewardInfo reward)
        {
            MyTimedReward = reward;
            // The manager's timed reward table is keyed by timedid.
            _TimedRewardInfo = GarrisonSingleton<TimedRewardManager>.Instance.InfoTimedRewards[MyTimedReward.element.timedid];

            // With fewer than two values it returns before any count or time is set.
            if (_TimedRewardInfo.Length < 2)
            {
                Debug.LogError("Timed reward info is not complete!");
                return;
            }

            _InitCount = _TimedRewardInfo[0];
            _InitNextRewardRemainingTime = _TimedRewardInfo[1];
            // Backs out the period start: dur 10 and 200 s remaining at receipt mean 400 s had
            // passed, so the start is InfoReceivedTime minus 400 s.
            _InitTime = GarrisonSingleton<TimedRewardManager>.Instance.InfoReceivedTime.Subtract(
                    new System.TimeSpan(0, 0, MyTimedReward.element.dur * 60 - _InitNextRewardRemainingTime)
                    );

			PurchaseButton.gameObject.SetActive(false);
			CollectButton.gameObject.SetActive(true);
            _IsAvailable = true;
        }

        public void InitRewardLargeBox(int itemid)
        {
            PurchaseButton.gameObject.SetActive(true);
            CollectButton.gameObject.SetActive(false);
            Timer.gameObject.SetActive(false);
            Count.gameObject.SetActive(false);

            // The item's iteminfo string holds the id of the store entry that sells this box.
            int storeItemId = int.Parse(GarrisonSingleton<ItemManager>.Instance.GetItemById(itemid).element.iteminfo);
            _StoreItem = GarrisonSingleton<StoreItemManager>.Instance.GetStoreItemById(storeItemId);
            PurchaseCurrency.text = _StoreItem.element.cquantity1.ToString();

            BoxFullImage.rectTransform.localScale = new Vector3(0.7f, 0.7f, 1f);
            BoxFrontImage.rectTransform.localScale = new Vector3(0.7f, 0.7f, 1f);
			// Reads child 0 of BoxAnimGroup, the chest-drop object that InitBoxSprites adds, so
			// that call must come first.
			BoxAnimGroup.gameObject.transform.GetChild(0).GetComponent<RectTransform>().anchoredPosition = new Vector2(0, _LargeRewardBoxAnimYOffset);
            CollectButton.sprite = _buttonReady;
            _IsAvailable = false;
        }

        public void CollectReward()
        {
            // A timed box with no accrued reward shows an error; its one action does nothing but
            // close.
            if (_StoreItem == null && _TrueCount <= 0)
            {
                string title = LOC.TXT("__ERROR");
                string key = string.Format(LOC.TXT("__NOREWARDAVAILABLE"));
                UIMessageView.IconType icon = UIMessageView.IconType.Error;
                List<UnityEngine.Events.UnityAction> actions = new List<UnityEngine.Events.UnityAction>();
                actions.Add(() =>
                {
                    return;
                });
                UIMessageView.Show(title, key, icon, false, actions);
                return;
            }
            
            // HANDLE STORE ITEMS
            if (_StoreItem != null)
            {
                // Up to two currency costs are checked; a ctype of 0 marks an unused slot, and the
                // first shortfall shows an error naming that currency.
                if (_StoreItem.element.ctype1 != 0 && !GarrisonSingleton<ProfileManager>.Instance.EnoughCurrency((CurrencyType)_StoreItem.element.ctype1, _StoreItem.element.cquantity1))
				{
					string title = LOC.TXT("__ERROR");
					string key = string.Format(LOC.TXT("__CURRENCYNOTENOUGH0") + "{0}" + LOC.TXT("__CURRENCYNOTENOUGH1"), LOC.TXT(LocalizedStrings.GetCurrencyLOC((CurrencyType)_StoreItem.element.ctype1)));
					UIMessageView.IconType icon = UIMessageView.IconType.Error;
					List<UnityEngine.Events.UnityAction> actions = new List<UnityEngine.Events.UnityAction>();
					actions.Add(() =>
					{
						return;
					});
					UIMessageView.Show(title, key, icon, false, actions);
					return;
				}
				else if (_StoreItem.element.ctype2 != 0 && !GarrisonSingleton<ProfileManager>.Instance.EnoughCurrency((CurrencyType)_StoreItem.element.ctype2, _StoreItem.element.cquantity2))
				{
					string title = LOC.TXT("__ERROR");
					string key = string.Format(LOC.TXT("__CURRENCYNOTENOUGH0") + "{0}" + LOC.TXT("__CURRENCYNOTENOUGH1"), LOC.TXT(LocalizedStrings.GetCurrencyLOC((CurrencyType)_StoreItem.element.ctype2)));
					UIMessageView.IconType icon = UIMessageView.IconType.Error;
					List<UnityEngine.Events.UnityAction> actions = new List<UnityEngine.Events.UnityAction>();
					actions.Add(() =>
					{
						return;
					});
					UIMessageView.Show(title, key, icon, false, actions);
					return;
				}
			
				// Both buttons stay disabled after the request until DelayedBoxOpenAnimationEvent
				// turns them back on.
				CollectButton.GetComponent<Button>().interactable = false;
				PurchaseButton.interactable = false;
				
				NMOperation.StoreAction operation = NMOperation.StoreAction.CreateCommand<NMOperation.StoreAction>();
				operation.Request.StoreActionID = _StoreItem.element.storeid;
				UnitySingleton<NetworkManager>.Instance.QueryServerEvent(operation, false);
				return;
            }
            
            // HANDLE TIMED REWARDS
			CollectButton.GetComponent<Button>().interactable = false;
			PurchaseButton.interactable = false;
			NMOperation.TimedAction timedAction = NMOperation.TimedAction.CreateCommand<NMOperation.TimedAction>();
			timedAction.Request.TimedID = MyTimedReward.element.timedid;
			UnitySingleton<NetworkManager>.Instance.QueryServerEvent(timedAction, false);
        }

        public void FinishCollectingReward()
        {
            // Lowering _InitCount makes the next Update count one reward fewer, e.g. from 3 to 2
            // plus whole periods elapsed.
            _InitCount--;
            // The screen stays blocked until DelayedBoxOpenAnimationEvent releases it.
            UIMessageView.ToggleBlockScreen(true);

            if (_StoreItem != null)
            {
                // The chest open sound plays only for store boxes.
                UnitySingleton<SoundManager>.Instance.PlayChestOpenSound(4);
            }

            _BoxOpenAnimation.Play();
        }

        void OnDestroy()
        {
            // Final push so the manager holds this box's last count and remaining time after the
            // box is gone.
            GarrisonSingleton<TimedRewardManager>.Instance.UpdateTimedRewardStatus(MyTimedReward.element.timedid, _TrueCount, _TrueNextRewardRemainingTime);
        }

        public void BoxOpenAnimationEvent()
        {
            // Switches to the open sprite and shows the front image and the chest-drop animation.
            BoxFullImage.sprite = _openSprite;
            BoxFrontImage.gameObject.SetActive(true);
            BoxAnimGroup.SetActive(true);
        }

        public void DelayedBoxOpenAnimationEvent()
        {
            // Ends the open sequence: lifts the block, shows the reward collected view and
            // re-enables both buttons.
            UIMessageView.ToggleBlockScreen(false);
            WorldManager.Instance._UI._RewardCollectedView.gameObject.SetActive(true);

            CollectButton.GetComponent<Button>().interactable = true;
			PurchaseButton.interactable = true;
        }

        public void CloseRewardBox()
        {
            // Unity's implicit bool check makes each step skip a reference that is unassigned or
            // already destroyed, returning the box to its closed look.
            if (BoxFullImage) BoxFullImage.sprite = _closedSprite;
            if (BoxFrontImage) BoxFrontImage.gameObject.SetActive(false);
            if (BoxAnimGroup) BoxAnimGroup.SetActive(false);
        }
    }
}
