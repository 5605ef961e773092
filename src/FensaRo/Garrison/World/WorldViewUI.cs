/*
 * Runs the world-screen overlay: it localizes registered texts, takes coupon codes and sends them
 * to the server, opens other stages from buttons, and keeps a label over each building. Awake
 * caches references. Start waits one frame, then records the bottom layout's initial padding and
 * width and builds the labels. UpdateNotifications switches the labels' notification icons on or
 * off from friend, guild, quest, mail and event state. While the camera moves, LateUpdate projects
 * every building into screen space again so the labels stay on their buildings.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.EventSystems;
using FensaRo.Garrison.Common;
using FensaRo.Utils;
using FensaRo.Garrison.Manager;
using FensaRo.Garrison.Network.ResponseHandlers;
using FensaRo.Garrison.LanvoFen;

namespace FensaRo.Garrison.World {
	public class WorldViewUI : ScreenElement {
		#region UI Fields
		/// <summary>
		/// The localization key for each entry is its object name with two leading underscores.
		/// </summary>
		[Header("UI Fields")][SerializeField] public Text[] m_allLocalizationTextField;

		public HorizontalLayoutGroup BottomScrollLayout;
		public Image ScrollHandle;
		public RectTransform ScrollHandleArrow;

		public ChatView ChatView;

		/// <summary>
		/// These are taken from the world labels of specific building types. One stays null when no
		/// building of its type exists, and UpdateNotifications then skips it.
		/// </summary>
		private Image _friendNoti;
		private Image _guildNoti;
		private Image _questNoti;
		private Image _mailNoti;
		private Image _eventNoti;

		public GameObject Group_Deals;
		#endregion

		#region Reward Element
		public RewardEnergy EnergyReward;
		#endregion

		private float ScrollPercentage;
		private bool _IsScrolling;
		private bool _ScrollingOut;
		public float ScrollTime = 1.0f;

		private RectTransform _WorldViewScrollRectTransform;
		private int _InitRightPadding;
		private float _InitScrollWidth;
		private const float SCROLLSTOPTHRESHOLD = 0.05f;

		[Header("World Label Elements")]
		public GameObject WorldLabelGroup;
		/// <summary>
		/// One label per building type; Dictionary.Add throws if two buildings share a type.
		/// </summary>
		private Dictionary<BuildingType, WorldLabel> _WorldLabels;
		public GameObject WorldLabelPrefab;
		private RectTransform _worldLabelParentTransform;
		private Camera _worldCamera;

		public GameObject couponButton;
		public Text couponContent;
		public GameObject couponWindow;

		public bool AnyQuestPending { get; set; }

		void Awake() {
			_WorldViewScrollRectTransform = BottomScrollLayout.GetComponent<RectTransform>();
			_worldCamera = CameraController.Instance._Camera;
			_worldLabelParentTransform = WorldLabelGroup.GetComponent<RectTransform>();
			NullCheck();
		}

		private bool _IsLabelInited = false;
		IEnumerator Start() {
			// Waits one frame, so the work below runs after the first frame's Start calls.
			yield return null;
			LocalizeAllTexts();

			couponButton.SetActive(GameSettingsManager.Instance.Settings.CouponEnabled);
			couponWindow.SetActive(false);
			_InitRightPadding = BottomScrollLayout.padding.right;
			// Width plus both paddings; GetRightPaddingFromRatio scales from this value.
			_InitScrollWidth = _WorldViewScrollRectTransform.rect.width + Mathf.Abs(BottomScrollLayout.padding.right) + Mathf.Abs(BottomScrollLayout.padding.left);

			// UpdateLabelPositions or GetLabelByBuilding may already have built the labels before
			// this coroutine resumes.
			if (!_IsLabelInited) {
				InitWorldLabels();
			}				
			UpdateNotifications();
		}

		/// <summary>
		/// Runs after the frame's updates, so the labels follow the camera's final position;
		/// nothing is recomputed while the camera is still.
		/// </summary>
		private void LateUpdate() {
			if (CameraController.Instance.IsCameraMoving()) {
				UpdateLabelPositions();
			}
		}

		private void NullCheck() {
			if (BottomScrollLayout == null || 
				ScrollHandle == null || 
				_WorldViewScrollRectTransform == null) {
				Debug.LogError(name + " has not been initialized correctly!");
				return;
			}
		}

		private void LocalizeAllTexts() {
			//Update Registered Localized Text
			foreach(Text txt in m_allLocalizationTextField) {
				// Example: a Text named "Title" gets LOC.TXT("__Title").
				txt.text = LOC.TXT("__" + txt.name);
			}
		}

		public void OnCouponClicked() {
			couponWindow.SetActive(true);
		}

		/// <summary>
		/// When exec is false the window was dismissed; an empty code is never sent. The code goes
		/// into OnPromotionHandler.lastCoupon before the request is queued.
		/// </summary>
		public void OnCouponResult(bool exec) {
			couponWindow.SetActive(false);
			if (!exec)
				return;
			if (string.IsNullOrEmpty(couponContent.text))
				return;
			OnPromotionHandler.lastCoupon = couponContent.text;
			var preCommand = NMServerCommand<NMOperation.Promotion.EventRequest, NMOperation.Promotion.EventResponse>.CreateCommand<NMOperation.Promotion>();
			preCommand.Request.PromCode = couponContent.text;
			UnitySingleton<NetworkManager>.Instance.QueryServerEvent(preCommand, false);
		}

		#region Button Events
		public void OnEditClicked() {
		}

		public void OnSettingsClicked() {
			WorldManager.Instance.PushNext(WorldStage.SETTINGS, false);
		}

		public void OnRankingClicked() {
			WorldManager.Instance.PushNext(WorldStage.RANKING, false);
		}

		public void OnDealsClicked() {
			WorldManager.Instance._UI._StoreView.StoreOpenTag = 0;
			WorldManager.Instance.PushNext(WorldStage.STORE, false);
		}

		public void OnChatClicked() {
			ChatView.gameObject.SetActive(true);
		}

		public int GetRightPaddingFromRatio(float ratio) {
			var handleTrans = ScrollHandle.GetComponent<RectTransform>();
			if (!handleTrans) {
				Debug.LogError("Scroll handle does not have RectTransform!");
				return -1;
			}
			// Example: initial right padding 10, total width 500 and handle width 50 give, at
			// ratio 0.5, 10 + (500 − 100) × 0.5 = 210. Returns -1 when the handle has no
			// RectTransform.
			return (int) (_InitRightPadding + (_InitScrollWidth - 2 * handleTrans.rect.width) * ratio);
		}

		public void OnScrollButtonClicked() {
			_IsScrolling = true;
			// Each click reverses the scroll direction.
			_ScrollingOut = !_ScrollingOut;
		}
		#endregion

		#region Notifications
		public void UpdateNotifications() {
			// If either view is missing, every icon keeps its current state.
			if (WorldManager.Instance._UI._FriendView == null || 
				WorldManager.Instance._UI._GuildView == null) {
				return;
			}
			if (_friendNoti != null)
				_friendNoti.enabled = 
					WorldManager.Instance._UI._FriendView.FriendChatNoti.IsAnyFriendChatUnread() || 
					WorldManager.Instance._UI._FriendView.FriendChatNoti.IsAnyFriendRequestUnread();

			if (_guildNoti != null)
				_guildNoti.enabled =
					GuildManager.Instance.IsInGuild() &&
					(WorldManager.Instance._UI._GuildView.GuildChatNoti.IsGuildGeneralChatUnread() ||
					WorldManager.Instance._UI._GuildView.GuildChatNoti.IsAnyGuildMemberChatUnread());

			// Lit when any quest or any achievement is pending.
			if (_questNoti != null)
				_questNoti.enabled = 
					RewardManager.Instance.GetPendingQuests().Count > 0 ||
					RewardManager.Instance.GetPendingAchievements().Count > 0;
			
			if (_mailNoti != null)
				_mailNoti.enabled =
					MailManager.Instance.GetUnreadMails().Count > 0;
		
			if (_eventNoti != null)
				_eventNoti.enabled =
					MailManager.Instance.GetUnreadEvents().Count > 0;
		}
		#endregion

		#region World Label Positioning
		private void InitWorldLabels() {
			// Old labels are cleared first, so a rebuild does not stack duplicates.
			foreach (Transform child in WorldLabelGroup.transform) {
				Destroy(child.gameObject);
			}
			_WorldLabels = new Dictionary<BuildingType, WorldLabel>();
			var _allBuildings = WorldManager.Instance.GetAllBuildings();
			foreach (BuildingBehaviour building in _allBuildings) {
				var label = Instantiate(WorldLabelPrefab);
				var labelScript = label.GetComponent<WorldLabel>();
				labelScript.InitWorldLabel(building.m_BuildingType);
				label.transform.SetParent(WorldLabelGroup.transform, false);

				switch(building.m_BuildingType) {
					case BuildingType.QUEST:
						_questNoti = labelScript.NotificationIcon;
						break;
					case BuildingType.FRIENDS:
						_friendNoti = labelScript.NotificationIcon;
						break;
					case BuildingType.GUILDS:
						_guildNoti = labelScript.NotificationIcon;
						break;
					case BuildingType.MAILBOX:
						_mailNoti = labelScript.NotificationIcon;
						break;
					case BuildingType.EVENTS:
						_eventNoti = labelScript.NotificationIcon;
						break;
				}
				_WorldLabels.Add(building.m_BuildingType, labelScript);
			}
			// Positions are set in a second pass, once every label exists.
			foreach (BuildingBehaviour building in _allBuildings) {
				UpdateLabelPosition(building);
			}
			_IsLabelInited = true;
		}

		void UpdateLabelPositions() {
			// Builds the labels on demand when none exist yet.
			if (_WorldLabels == null || _WorldLabels.Count == 0) {
				InitWorldLabels();
			}
			var _allBuildings = WorldManager.Instance.GetAllBuildings();
			foreach (BuildingBehaviour building in _allBuildings) {
				UpdateLabelPosition(building);
			}
		}

		void UpdateLabelPosition(BuildingBehaviour building) {
			// Throws KeyNotFoundException if no label exists for this building's type.
			var _Label = _WorldLabels[building.m_BuildingType];
			var screenPos = building.gameObject.transform.position;
			// screenPos holds the building's world position; the screen point plus the label's
			// ScreenOffset becomes the label's position.
			var canvasPos = RectTransformUtility.WorldToScreenPoint(
				CameraController.Instance._Camera,
				screenPos
				);

			canvasPos += _Label.ScreenOffset;
			_Label.GetComponent<RectTransform>().position = canvasPos;
		}

		/// <summary>
		/// Builds the labels on first access; a type without a building throws
		/// KeyNotFoundException.
		/// </summary>
		public WorldLabel GetLabelByBuilding(BuildingType building) {
			if (_WorldLabels == null) {
				InitWorldLabels();
			}
			
			return _WorldLabels[building];
		}

		#endregion
	}
}
