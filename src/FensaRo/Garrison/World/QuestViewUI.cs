/*
 * Drives a tabbed quest screen whose pages sit side by side in one wide strip, which slides
 * sideways to show the page for the selected tab. Start sizes the strip from the visible window
 * width and the number of pages. SwitchTag highlights the tab button, rebuilds that tab's cards
 * from RewardManager data and tweens the strip so the matching page fills the window. A tab index,
 * a TagButtons position and a CardParents position all refer to the same page. OnEnable reopens
 * the last tab and refreshes the badges that mark tabs with pending rewards.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using FensaRo.Garrison.Common;
using System;
using System.Linq;
using FensaRo.Garrison.Manager;

namespace FensaRo.Garrison.World
{
	public class QuestViewUI : ScreenElement
	{
		// Prefabs
		[Header("Prefabs")]
		public SingleQuestView SingleQuestPrefab;

		// Screen Managing
		[Header("Quest Screen Elements")]
		public RectTransform ScreenWindow;
		public RectTransform AllScreensParent;

		/// <summary>
		/// Width of one page, read in Start. Unity calls OnEnable before Start, so on the first
		/// activation this is still 0 and the first slide targets x = 0.
		/// </summary>
		float _screenWindowWidth = 0f;

		// Card Parents (Content fields)
		[Header("Quest Card Parents")]
		public Transform DailyQuestsParent;
		public Transform WeeklyQuestsParent;
		public Transform AchievementsParent;
		public Transform ProgressionParent;

		// Screen parents
		public GameObject[] CardParents;

		// Progression section
		[Header("Progression Elements")]
		public ProgressionViewUI PlayerProgressView;

		// Tag buttons
		[Header("Tag Elements")]
		public UITabController[] TagButtons;
		public GameObject DailyQuestNotification;
		public GameObject WeeklyQuestNotification;
		public GameObject AchievementNotification;
		public GameObject ProgressionNotification;
		/// <summary>
		/// Last selected tab, kept so OnEnable can reopen it; it starts at the enum value 0.
		/// </summary>
		private QuestViewTab _CurrentTagIndex;
		Dictionary<QuestType, SingleQuestView> _CurrentNearestTargetByGroup = new Dictionary<QuestType, SingleQuestView>();

		List<SingleQuestView> _CurrentTabQuestList = new List<SingleQuestView>();

		void Awake()
		{
			NullCheck();
		}
		void Start()
		{
			SetScreenParent();
			// OnEnable checks PlayerProgressView.Initialized before refreshing progression,
			// because the first OnEnable runs before this call.
			PlayerProgressView.InitProgressionView();
		}

		void SetScreenParent()
		{
			int screenCount = CardParents.Length;

			_screenWindowWidth = ScreenWindow.rect.width;

			// Widens the strip to hold every page in a row; e.g. an 800-unit window with 4 pages
			// gives 3200.
			AllScreensParent.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, _screenWindowWidth * screenCount);
			Debug.Log("QuestMask Width = " + _screenWindowWidth.ToString());
		}

		void OnEnable()
		{
			SwitchTag((int)_CurrentTagIndex);

			if (PlayerProgressView.Initialized)
				PlayerProgressView.UpdateCurrentProgressCardStatuses();

			UpdateNotificationUI();
		}

		void NullCheck()
		{
			// Only logs the problem; execution carries on, and fields not listed here are not
			// checked.
			if (!SingleQuestPrefab || !DailyQuestsParent || !WeeklyQuestsParent || !AchievementsParent || !PlayerProgressView)
			{
				Debug.LogError("Quest view has not been initialized correctly!");
			}
		}

		/// <summary>
		/// Switch between the tags to switch the screens.
		/// </summary>
		/// <param name="tagIndex"></param>
		public void SwitchTag(int tagIndex)
		{
			// The same number picks the enum tab, the highlighted button and the page, so it must
			// be a valid QuestViewTab value and an index into TagButtons and CardParents.
			_CurrentTagIndex = (QuestViewTab)tagIndex;

			for (int i = 0; i < TagButtons.Length; i++)
			{
				bool isSelected = (i == tagIndex);
				TagButtons[i].ToggleTabSelected(isSelected);
			}
			LoadQuestCardsForCurrentTab();

			// Cards are rebuilt before the slide starts, so the page is already filled while it
			// moves into view.
			ShowScreenAtIndex(tagIndex);
		}

		void ShowScreenAtIndex(int index)
		{
			// Page i starts i window widths to the right, so the strip moves left by that much;
			// with width 800, index 2 gives x = -1600.
			float screenPosition = _screenWindowWidth * index * -1f;
			Vector2 position = new Vector2(screenPosition, AllScreensParent.anchoredPosition.y);

			// iTween interpolates the anchored position over 0.5 s and calls MoveAllScreens by
			// name on this object on each update, so that method must keep its name and its
			// Vector2 parameter.
			iTween.ValueTo(AllScreensParent.gameObject, iTween.Hash(
				"from", AllScreensParent.anchoredPosition,
				"to", position,
				"time", 0.5f,
				"easeType", "easeOutExpo",
				"onupdatetarget", gameObject,
				"onupdate", "MoveAllScreens"));
		}

		/// <summary>
		/// Activates every page, so neighbouring pages can be seen while the strip slides.
		/// </summary>
		public void ShowAllScreens()
		{
			foreach (GameObject cardParent in CardParents)
				cardParent.SetActive(true);
		}

		public void MoveAllScreens(Vector2 position)
		{
			AllScreensParent.anchoredPosition = position;
		}

		/// <summary>
		/// Leaves active only the page whose array index equals the current tab.
		/// </summary>
		public void HideInactiveScreens()
		{
			for (int i = 0; i < CardParents.Length; i++)
			{
				CardParents[i].SetActive(((int)_CurrentTagIndex == i));
			}
		}

		public void LoadQuestCardsForCurrentTab()
		{
			_CurrentTabQuestList.Clear();
			Transform targetParent = null;

			switch (_CurrentTagIndex)
			{
				case QuestViewTab.DAILY:
					DestroyChildren(DailyQuestsParent);
					targetParent = DailyQuestsParent;

					// For each quest type except NA, cards are made in the order RewardManager
					// returns the quests, up to and including the first INITIAL one; e.g.
					// FINISHED, PENDING, INITIAL, INITIAL gives three cards.
					foreach (QuestType questType in Enum.GetValues(typeof(QuestType)))
					{
						if (questType == QuestType.NA)
							continue;

						List<RewardData> rewardData = RewardManager.Instance.GetDailyQuestsByType(questType);
						for (int i = 0; i < rewardData.Count; i++)
						{
							var questView = UnityEngine.Object.Instantiate(SingleQuestPrefab);
							if (questView)
							{
								questView.InitQuest(rewardData[i]);
								_CurrentTabQuestList.Add(questView);
							}
							//Stop after the first quest that has not been started.
							if (rewardData[i].status == RewardStatus.INITIAL)
								break;
						}
					}
					break;
				case QuestViewTab.WEEKLY:
					DestroyChildren(WeeklyQuestsParent);
					targetParent = WeeklyQuestsParent;

					foreach (QuestType questType in Enum.GetValues(typeof(QuestType)))
					{
						if (questType == QuestType.NA)
							continue;

						List<RewardData> rewardData = RewardManager.Instance.GetWeeklyQuestsByType(questType);
						for (int i = 0; i < rewardData.Count; i++)
						{
							var questView = UnityEngine.Object.Instantiate(SingleQuestPrefab);
							if (questView)
							{
								questView.InitQuest(rewardData[i]);
								_CurrentTabQuestList.Add(questView);
							}

							//Stop after the first quest that has not been started.
							if (rewardData[i].status == RewardStatus.INITIAL)
								break;
						}
					}
					break;
				case QuestViewTab.ACHIEVEMENT:
					DestroyChildren(AchievementsParent);
					targetParent = AchievementsParent;

					foreach (AchievementType achievementType in Enum.GetValues(typeof(AchievementType)))
					{
						if (achievementType == AchievementType.NA)
							continue;

						List<RewardData> rewardData = RewardManager.Instance.GetAchievementsByType(achievementType);
						for (int i = 0; i < rewardData.Count; i++)
						{
							// Each achievement type gets at most one card: the first PENDING or
							// INITIAL entry, or the last entry when it is FINISHED. For example,
							// FINISHED, FINISHED shows the second entry, and FINISHED, PENDING,
							// INITIAL shows the PENDING one.
							if (rewardData[i].status == RewardStatus.PENDING || rewardData[i].status == RewardStatus.INITIAL || (rewardData[i].status == RewardStatus.FINISHED && i == (rewardData.Count - 1)))
							{
								var questView = UnityEngine.Object.Instantiate(SingleQuestPrefab);
								if (questView)
								{
									questView.InitAchievement(rewardData[i]);
									_CurrentTabQuestList.Add(questView);
								}

								//Only create the card of the first uncompleted quest.
								break;
							}
						}
					}
					break;
				case QuestViewTab.PROGRESSION:
					// This tab builds no cards, so the list stays empty and targetParent stays
					// null; the sort and the parenting below then do nothing.
					PlayerProgressView.UpdateCurrentProgressCardStatuses();
					PlayerProgressView.FocusOnCurrentLevel();
					break;
			}

			// Puts PENDING cards first and FINISHED cards last, then breaks ties by quest type
			// from RewardManager; e.g. FINISHED, INITIAL, PENDING becomes PENDING, INITIAL,
			// FINISHED.
			_CurrentTabQuestList.Sort(delegate (SingleQuestView x, SingleQuestView y)
			{
				//Move Pending quests to top
				if (x.MyRewardData.status == RewardStatus.PENDING && y.MyRewardData.status != RewardStatus.PENDING)
				{
					return -1;
				}
				else if (x.MyRewardData.status != RewardStatus.PENDING && y.MyRewardData.status == RewardStatus.PENDING)
				{
					return 1;
				}

				//Move Finished quests to bottom
				if (x.MyRewardData.status == RewardStatus.FINISHED && y.MyRewardData.status != RewardStatus.FINISHED)
				{
					return 1;
				}
				else if (x.MyRewardData.status != RewardStatus.FINISHED && y.MyRewardData.status == RewardStatus.FINISHED)
				{
					return -1;
				}

				//Default
				return RewardManager.Instance.GetQuestType(x.MyRewardData.info).CompareTo(RewardManager.Instance.GetQuestType(y.MyRewardData.info));
			});

			//Assign to handler
			foreach (var quest in _CurrentTabQuestList)
			{
				// Cards were instantiated without a parent, so parenting them in sorted order
				// makes that order their sibling order. Passing false keeps the prefab's local
				// layout values.
				if (quest.gameObject.activeSelf == true)
				{
					quest.transform.SetParent(targetParent, false);
				}
			}
		}

		public void OnBackButtonPressed()
		{
			WorldManager.Instance.PushNext(WorldStage.MAIN, false);
		}

		/// <summary>
		/// Update the notification for the tab buttons.
		/// </summary>
		public void UpdateNotificationUI()
		{
			// Each badge shows only when RewardManager reports at least one pending entry for its
			// tab; the progression badge counts pending LEVEL achievements.
			bool isDailyPending = RewardManager.Instance.GetPendingDailyQuests().Count > 0;
			bool isWeeklyPending = RewardManager.Instance.GetPendingWeeklyQuests().Count > 0;
			bool isAchievementPending = RewardManager.Instance.GetPendingAchievements().Count > 0;
			bool isProgressionPending = (RewardManager.Instance.GetPendingAchievementsByType(AchievementType.LEVEL).Count > 0);

			DailyQuestNotification.SetActive(isDailyPending);
			WeeklyQuestNotification.SetActive(isWeeklyPending);
			AchievementNotification.SetActive(isAchievementPending);
			ProgressionNotification.SetActive(isProgressionPending);
		}
	}
}
