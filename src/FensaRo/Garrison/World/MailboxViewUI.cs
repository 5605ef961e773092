/*
 * Runs a two-tab mailbox screen, one tab for mails and one for events, fed from the MailManager
 * list. Clicking a tab rebuilds the row list from a prefab and selects the first row. Selecting a
 * row fills the subject, body, reward slots, event timer and buttons through Show. Collect, delete
 * and share send requests to managers, and the answers come back through MarkMailAsCollected,
 * DeleteMailItem and MarkMailAsRead, which update the row and the panel. _CurrentMailData is set
 * by Show and read by every request method, so a row must be shown before its buttons do anything.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using System.Collections.Generic;
using FensaRo.Garrison.Utils;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Manager;
using FensaRo.Utils;
using FensaRo.Garrison;
using FensaRo.Garrison.LanvoFen;
using FensaRo.Garrison.Data;
using System.Linq;
using Facebook.Unity;

namespace FensaRo.Garrison.World
{
	public class MailboxViewUI : ScreenElement
	{
		[Header("Localization")]
		public Text[] m_allLocalizationTextField;

		[SerializeField]
		Text Header = default (Text);

		[SerializeField]
		Transform mailItemRoot = default (Transform);
		[SerializeField]
		MailItemBehaviour mailItemPrefab = default (MailItemBehaviour);

		[SerializeField]
		Text mailSubject = default (Text);
		[SerializeField]
		Text mailBody = default (Text);

		[SerializeField]
		Button mailBtnCollect = default (Button);

		[SerializeField]
		Button mailBtnDelete = default (Button);

		[SerializeField]
		GameObject rewards = default (GameObject);

		[SerializeField]
		Image tabMails = default (Image);
		[SerializeField]
		Image tabEvents = default (Image);

		[SerializeField]
		GameObject eventsNotification = default (GameObject);
		[SerializeField]
		GameObject mailNotification = default (GameObject);

		[SerializeField]
		Sprite spriteSelected = default (Sprite);
		[SerializeField]
		Sprite spriteNotSelected = default (Sprite);

		[SerializeField]
		Text diamondQut = default (Text);
		[SerializeField]
		Text goldQut = default (Text);
		[SerializeField]
		Text energyQut = default (Text);
		[SerializeField]
		Text ssQut = default (Text);

		[SerializeField]
		RectTransform textFrame = default (RectTransform);

		public GameObject btnShare = default (GameObject);

		public Image RewardDiamondFrame; 		 
		public Image RewardDiamondIcon;			 
		public Text RewardDiamondAmount; 		 

		public Image RewardGoldFrame;			 
		public Image RewardGoldIcon;			 
		public Text RewardGoldAmount;			 

		public Image RewardEnergyFrame;    		 
		public Image RewardEnergyIcon;    		 
		public Text RewardEnergyAmount;   		 

		public Image RewardSoulstoneFrame;    		 
		public Image RewardSoulstoneIcon;    		 
		public Text RewardSoulstoneAmount;   		 

		public Material UIGrayscale;
		public Color EnabledTextColor;
		public Color DisabledTextColor;
		/// <summary>
		/// NO_VIEW is the enum default, so currentView starts there and the first OnTabClicked call
		/// always builds a view.
		/// </summary>
		private enum MailEventView
		{
			NO_VIEW, 
			EVENT_VIEW, 
			MAIL_VIEW
		}
		private MailEventView currentView;


		[Header("Mail Only")]
		[SerializeField]
		Text mailInbox = default (Text);

		[SerializeField]
		GameObject mailObjects = default (GameObject);

		[SerializeField]
		RectTransform dummyMailFrame = default (RectTransform);

		[SerializeField]
		Sprite diamondImage;
		[SerializeField]
		Sprite goldImage;
		[SerializeField]
		Sprite energyImage;
		[SerializeField]
		Sprite ssImage;
		[SerializeField]
		Sprite chestImage;

		[Header("Events Only")]
		[SerializeField]
		Text eventTimer = default (Text);

		[SerializeField]
		RectTransform dummyEventFrame = default (RectTransform);

		/// <summary>
		/// Holds the rows built by PopulateMail, in manager order. Index 0 is what ShowFirstElement
		/// selects, and lookups by MailID search this list.
		/// </summary>
		private List<MailItemBehaviour> myMailItems = new List<MailItemBehaviour>();

		// Mail Data
		private InGameMail _CurrentMailData;
		/// <summary>
		/// Set by Show together with _CurrentMailData. _CurrentActiveMailItem is set only by
		/// UpdateActiveMail and is cleared on delete.
		/// </summary>
		private MailItemBehaviour _CurrentMailItem;
		private MailItemBehaviour _CurrentActiveMailItem;

		/// <summary>
		/// Copied from the shown mail when sharing starts, because the share result arrives later
		/// through ShareCallback, when another mail may be shown.
		/// </summary>
		private int shareID;

		void Awake()
		{
			// Fails at load if subject, body, collect button or prefab is unassigned, before
			// ClearWindow writes to them.
			NullCheck();
			ClearWindow();
		}
			
		private void NullCheck()
		{
			if (mailSubject == null || mailBody == null || mailBtnCollect == null || mailItemPrefab == null)
			{
				throw new UnityException(name + ": missing reference");
			}
		}

		public void OnBackClicked()
		{
			WorldManager.Instance.PushNext(WorldStage.MAIN);
		}

		public void InitMailboxView(bool ismail)
		{
			LocalizeAllTexts();
			OnTabClicked(ismail);
			UpdateNotificationUI();
		}

		private void LocalizeAllTexts()
		{
			// Each text's key is its GameObject name with a "__" prefix, so a field named MAIL
			// looks up "__MAIL".
			foreach (var line in m_allLocalizationTextField)
			{
				line.text = LOC.TXT("__" + line.name);
			}
		}

		public void Refresh()
		{
		}

		public void OnTabClicked(bool ismail)
		{
			// Work is done only on the first call or when the tab actually changes. Clicking the
			// tab that is already shown, or calling InitMailboxView again with the same tab,
			// returns without rebuilding the list.
			if (currentView == MailEventView.NO_VIEW || 
				(currentView == MailEventView.MAIL_VIEW && !ismail) || 
				(currentView == MailEventView.EVENT_VIEW && ismail))
			{
				// OK, lets update the mail layer
				currentView = ismail ? MailEventView.MAIL_VIEW : MailEventView.EVENT_VIEW;

				// Update header text
				Header.text = ismail ? LOC.TXT("__MAIL") : LOC.TXT("__EVENTS");
			}
			else
			{
				return;
			}

			// Update tabs
			if (currentView == MailEventView.MAIL_VIEW)
			{
				// Each tab moves and resizes the shared text frame to match its own placeholder
				// rect. Only the mail tab shows the inbox label, and only the event tab shows the
				// timer.
				tabMails.GetComponent<Image>().sprite = spriteSelected;
				tabEvents.GetComponent<Image>().sprite = spriteNotSelected;
				textFrame.localPosition = dummyMailFrame.localPosition;
				textFrame.sizeDelta = dummyMailFrame.sizeDelta;
				mailObjects.SetActive(true);
				mailInbox.gameObject.SetActive(true);
				eventTimer.gameObject.SetActive(false);

				ShowMailItems();
			}
			else if (currentView == MailEventView.EVENT_VIEW)
			{
				tabMails.GetComponent<Image>().sprite = spriteNotSelected;
				tabEvents.GetComponent<Image>().sprite = spriteSelected;
				textFrame.localPosition = dummyEventFrame.localPosition;
				textFrame.sizeDelta = dummyEventFrame.sizeDelta;
				mailObjects.SetActive(false);
				mailInbox.gameObject.SetActive(false);
				eventTimer.gameObject.SetActive(true);

				ShowEventItems();
			}
			else
			{
				Debug.LogError("this should never happend");
			}
		}

		void ShowEventItems()
		{
			// The empty check below searches the manager's full list, not the filtered rows. If
			// matching entries exist but all are filtered out, ShowFirstElement finds no rows and
			// clears the window without the no-events text.
			myMailItems.Clear();

			PopulateMail(ismail : false);

			if (MailManager.Instance.GetMails().Find(o => !o.IsDel && !o.IsMail) == null)
			{
				Debug.LogWarning("I have no events.");

				ClearWindow();
				mailSubject.text = LOC.TXT("__YOUHAVENOEVENTS");
			}
			else
			{
				ShowFirstElement();
			}
		}

		void ShowMailItems()
		{
			myMailItems.Clear();

			PopulateMail(ismail : true);

			if (MailManager.Instance.GetMails().Find(o => !o.IsDel && o.IsMail) == null)
			{
				Debug.LogWarning("I have no mails.");

				ClearWindow();
				mailSubject.text = LOC.TXT("__YOUHAVENOMAIL");
			}
			else
			{
				ShowFirstElement();
			}
		}

		void PopulateMail(bool ismail)
		{
			// Destroy takes effect at the end of the frame, so old rows are still children while
			// new ones are added, but they are not in myMailItems.
			foreach (Transform child in mailItemRoot)
			{
				Destroy(child.gameObject);
			}

			foreach (InGameMail mail in MailManager.Instance.GetMails())
			{
				if (mail.IsDel)
				{
					continue;
				}

				if (ismail && !mail.IsMail)
				{
					continue;
				}

				if (!ismail && mail.IsMail)
				{
					continue;
				}

				// Collected events drop out of the event tab. Collected mails stay listed.
				if (!ismail && mail.IsColl)
				{
					continue;
				}

				// Only want to show mails that have already begun
				if (mail.IsMail && mail.BeginTime > GameFlow.Instance.ServerTime)
				{
					continue;
				}

				MailItemBehaviour go = Instantiate(mailItemPrefab);
				go.transform.SetParent(mailItemRoot, false);
				go.transform.localScale = Vector3.one;
				go.gameObject.SetActive(true);
				go.InitMailItem(mail, this);
				myMailItems.Add(go);
			}
		}

		// with animation and sound effect
		public void UpdateActiveMail(MailItemBehaviour targetMail)
		{
			// Fills the panel first, then sends the read request for the row and highlights only
			// this row among the listed ones.
			Show(targetMail.InGameMailData, targetMail);

			SoundManager.Instance.PlayWorldUISound(MenuSFX.MENU_BUTTON_POSITIVE);

			_CurrentActiveMailItem = targetMail;
			_CurrentActiveMailItem.ReadMailRequest();

			foreach (MailItemBehaviour item in myMailItems)
			{
				if (item == targetMail)
				{
					item.MailButtonToggleActive(true);
				}
				else
				{
					item.MailButtonToggleActive(false);
				}
			}
		}

		public void MarkMailAsCollected(InGameMail mailItemToCollect)
		{
			CollectMailResponse(mailItemToCollect);
		}

		public void MarkMailAsRead(InGameMail mailItemToRead)
		{
			// Prefers the active row and otherwise searches by MailID. A mail with no row is
			// ignored, but the badges are still refreshed.
			if (_CurrentActiveMailItem != null && _CurrentActiveMailItem.InGameMailData.MailID == mailItemToRead.MailID)
			{
				_CurrentActiveMailItem.MarkMailAsRead();
			}
			else
			{
				var mailItem = myMailItems.Find(x => x.InGameMailData.MailID == mailItemToRead.MailID);
				if (mailItem != null)
				{
					mailItem.MarkMailAsRead();
				}
			}
			UpdateNotificationUI();
		}

		public void CollectAllMailRewards()
		{
			// Every listed row is marked claimed right away, without waiting for the server reply.
			MailManager.Instance.CollectAllMailRequest();

			foreach (MailItemBehaviour item in myMailItems)
			{
				item.MailRewardIsClaimed(true);
			}
		}

		public void DeleteMailItem(InGameMail mailItemToDelete)
		{
			// Remove with a null result leaves the list unchanged. Afterwards the first remaining
			// row is selected, or the window is cleared if none remain.
			var mailItem = myMailItems.Find(x => x.InGameMailData.MailID == mailItemToDelete.MailID);
			myMailItems.Remove(mailItem);
			if (mailItem != null)
			{
				Destroy(mailItem.gameObject);
			}
			_CurrentActiveMailItem = null;
			DeleteResponse();

			ShowFirstElement();
			UpdateNotificationUI();
		}

		public void ShowFirstElement()
		{
			if (myMailItems != null && myMailItems.Count > 0)
			{
				UpdateActiveMail(myMailItems[0]);
			}
			else
			{
				ClearWindow();
			}
		}

		public void Show(InGameMail data, MailItemBehaviour item)
		{
			if (data == null || item == null)
			{
				Debug.LogWarning(name + ": null mailData");
				return;
			}

			_CurrentMailData = data;
			_CurrentMailItem = item;

			mailSubject.text = data.Title;

			// Message bodies hold one variant per language, joined by the marker, and the current
			// language enum is used as the index. For example, "Hi<LANGUAGE>Hallo" with language 1
			// shows "Hallo". With no marker the whole text is shown. With an index beyond the
			// variants, the raw message is shown, markers included.
			string[] langs = data.Message.Split(new string[] { "<LANGUAGE>" }, StringSplitOptions.None);
			string msg = null;
			int local = (int)GameSettings.Instance.Language;
			if (langs == null)
			{
				msg = string.Empty;
			}
			else if (langs.Length == 1)
			{
				msg = langs[0];
			}
			else if (local < langs.Length)
			{
				msg = langs[local];
			}
			else
			{
				msg = data.Message;
			}
			msg = msg.Trim();

			mailBody.text = msg;

			int counter = 0;
			// Share-condition events never show reward slots. Their reward is claimed through the
			// share flow.
			if (data.Goods != null && data.Goods.Count > 0 && !IsFacebookShare(data))
			{
				int available_rewards = 4; // Per the layout screen, there are always 4 rewards slots available, some will just not be active
				// A mail with 6 goods fills slots 0 to 3 and drops the last 2. A mail with 2 goods
				// fills slots 0 and 1, and the loop at the end hides slots 2 and 3.
				int num_rewards = Mathf.Min(data.Goods.Count, available_rewards);
				// Children are found among active objects, so the slots are shown first.
				rewards.gameObject.SetActive(true);

				foreach (KeyValuePair<int, int> rewardData in data.Goods)
				{
					if (counter >= num_rewards)
					{
						break;
					}

					// Slot order follows the rewards object's child order and the dictionary's
					// enumeration order.
					Transform tran = rewards.transform.GetChild(counter);
					tran.gameObject.SetActive(true);

					// Add the number of rewards
					tran.GetComponentInChildren<Text>().text = rewardData.Value.ToString();

					// Add the appropriate icon for the reward type
					switch (rewardData.Key)
					{
						// The icon is the first active Image under the slot that is not the slot's
						// own background Image. Keys 1, 2, 3 and 8 get the diamond, gold, energy
						// and soulstone sprites, and any other key gets the chest sprite.
						case 1: tran.GetComponentsInChildren<Image>().Where(o => o.gameObject != tran.gameObject).ToArray()[0].sprite = diamondImage;
							break;
						case 2: tran.GetComponentsInChildren<Image>().Where(o => o.gameObject != tran.gameObject).ToArray()[0].sprite = goldImage;
							break;
						case 3: tran.GetComponentsInChildren<Image>().Where(o => o.gameObject != tran.gameObject).ToArray()[0].sprite = energyImage;
							break;
						case 8: tran.GetComponentsInChildren<Image>().Where(o => o.gameObject != tran.gameObject).ToArray()[0].sprite = ssImage;
							break;
						default: tran.GetComponentInChildren<Text>().text = "1"; // We always want the icon to display a 1 as these are boosters (that the server will unlock immediately)
							tran.GetComponentsInChildren<Image>().Where(o => o.gameObject != tran.gameObject).ToArray()[0].sprite = chestImage;
							break;
					}

					tran.gameObject.SetActive(true);
					counter++;
				}

				for (int i = counter; i < available_rewards; i++)
				{
					rewards.transform.GetChild(i).gameObject.SetActive(false);
				}

				rewards.gameObject.SetActive(true);
				// Collected mails keep their rewards visible but grayed out.
				UpdateRewardsStatus(data.IsColl);
			}
			else
			{
				rewards.gameObject.SetActive(false);
			}

			// Event Timer stuff
			if (!_CurrentMailData.IsMail)
			{
				if (_CurrentMailData.BeginTime > GameFlow.Instance.ServerTime)
				{
					TimeSpan ts = _CurrentMailData.BeginTime - GameFlow.Instance.ServerTime;
					if (ts.TotalSeconds < 0)
					{
						ts = new TimeSpan(0, 0, 0);
					}

					eventTimer.gameObject.SetActive(true);
					// Hours are shown plus one, so 2 days 3 hours 20 minutes displays as 2 and 4.
					eventTimer.text = string.Format(LOC.TXT("__STARTSIN"), ts.Days, ts.Hours + 1);
				}
				else
				{
					TimeSpan ts = _CurrentMailData.EndTime - GameFlow.Instance.ServerTime;
					if (ts.TotalSeconds < 0)
					{
						ts = new TimeSpan(0, 0, 0);
					}

					// Only show timer if the event is almost over
					if (ts.TotalDays <= 60)
					{
						eventTimer.gameObject.SetActive(true);
						eventTimer.text = string.Format(LOC.TXT("__ENDSIN"), ts.Days, ts.Hours + 1);
					}
					else
					{
						eventTimer.gameObject.SetActive(false);
					}
				}
			}

			// A collectable row shows only the collect button, and any other row shows only the
			// delete button.
			UpdateIconLocations(item.IsCollectable());
			gameObject.SetActive(true);

			var conditions = data.GetConditions();
			// The share button appears only for uncollected events that carry condition 2.
			btnShare.SetActive(!data.IsColl && IsFacebookShare(data));
		}

		private bool IsFacebookShare(InGameMail data)
		{
			var conditions = data.GetConditions();
			// Mails never count as shares. Only events whose condition list contains 2 do.
			return conditions != null && conditions.Contains(2) && !data.IsMail;
		}

		void UpdateRewardsStatus(bool isCollected)
		{
			if (isCollected)
			{
				// These four fixed reward widgets are switched together, regardless of how many
				// slots the mail actually filled. A null material returns them to the default UI
				// material.
				RewardDiamondFrame.material = RewardGoldFrame.material = RewardEnergyFrame.material =
					RewardSoulstoneFrame.material = UIGrayscale;
				RewardDiamondIcon.material = RewardGoldIcon.material = RewardEnergyIcon.material =
					RewardSoulstoneIcon.material = UIGrayscale;
				RewardDiamondAmount.color = RewardGoldAmount.color = RewardEnergyAmount.color =
					RewardSoulstoneAmount.color = DisabledTextColor;
			}
			else
			{
				RewardDiamondFrame.material = RewardGoldFrame.material = RewardEnergyFrame.material =
					RewardSoulstoneFrame.material = null;
				RewardDiamondIcon.material = RewardGoldIcon.material = RewardEnergyIcon.material =
					RewardSoulstoneIcon.material = null;
				RewardDiamondAmount.color = RewardGoldAmount.color = RewardEnergyAmount.color =
					RewardSoulstoneAmount.color = EnabledTextColor;
			}
		}

		// UI
		void UpdateIconLocations(bool iscoll)
		{
			if (iscoll)
			{
				mailBtnDelete.gameObject.SetActive(false);
				mailBtnCollect.gameObject.SetActive(true);
			}
			else
			{
				mailBtnDelete.gameObject.SetActive(true);
				mailBtnCollect.gameObject.SetActive(false);
			}
		}

		public void CollectMailRequest()
		{
			if (_CurrentMailData != null)
			{
				MailManager.Instance.CollectMailRequest(_CurrentMailData);
			}
		}

		public void CollectMailResponse(InGameMail collectedMail)
		{
			// Responses for mails other than the one shown are ignored. The shown one is marked
			// collected locally and swaps to the delete button.
			if (collectedMail.MailID == _CurrentMailData.MailID)
			{
				_CurrentMailData.IsColl = true;
				UpdateRewardsStatus(true);
				UpdateIconLocations(false);

				if (_CurrentMailItem != null)
				{
					_CurrentMailItem.MailRewardIsClaimed(true);

					// Show reward UI
					RewardInfo ri = StoreItemManager.ConvertMailToRewardInfo(_CurrentMailData.Goods);
					// Only the first converted reward decides the popup. If it is a player buff,
					// its iteminfo is parsed as a booster id, where 1 means the week buff and any
					// other id the weekend buff. Otherwise the generic reward view lists the
					// rewards.
					if (ri.rewards[0].info.itemType == MySqlSerialization.ItemType.PlayerBuff)
					{
						string message = null;
						int boosterID = int.Parse(ri.rewards[0].info.element.iteminfo);

						if (boosterID == 1)
						{
							message = LOC.TXT("__BUFF_CLAIMED_WEEK");
						}
						else
						{ // 2
							message = LOC.TXT("__BUFF_CLAIMED_WEEKEND");
						}

						UIMessageView.Show(LOC.TXT("__CONGRATULATIONS"), message, UIMessageView.IconType.Info, true, new List<UnityAction>
						{ 
							delegate {                            
							}
						});
					}
					else
					{
						WorldManager.Instance._UI._RewardCollectedView.CreateReward(ri, new List<UnityAction>
						{ 
							delegate {                            
							}
						});
					}
				}
			}
		}

		public void DeleteMailRequest()
		{
			// The first callback sends the delete for whatever mail is current when it runs. The
			// second callback does nothing. The row is removed later, in DeleteMailItem.
			UIMessageView.Show(LOC.TXT("__CONFIRMATION"), LOC.TXT("__DELETEMAIL"), UIMessageView.IconType.Warning, false,
				new List<UnityAction>()
				{
					delegate 
					{
						if (_CurrentMailData != null)
						{
							MailManager.Instance.DeleteMailRequest(_CurrentMailData);
						}
					},
					delegate
					{
					}
				});
		}

		public void DeleteResponse()
		{
			// Clearing this makes later collect, delete and share requests do nothing until
			// another mail is shown.
			_CurrentMailData = null;
		}


		public void ClearWindow()
		{
			// Needs to happen on initialisation to ensure none of the fields are null for use by InitMailboxView()
			mailSubject.text = string.Empty;
			mailBody.text = string.Empty;
			// Called after the view is emptied and on delete, as well as in Awake.
			rewards.gameObject.SetActive(false);
			mailBtnCollect.gameObject.SetActive(false);
			mailBtnDelete.gameObject.SetActive(false);
			btnShare.SetActive(false);
		}

		public void OnClickShare()
		{
			shareID = _CurrentMailData.MailID;
			SDKManager.Instance.FacebookSDK.Share(LOC.TXT("__FACEBOOK_HEAD"), LOC.TXT("__FACEBOOK_BODY"), ShareCallback);
		}

		private void ShareCallback(IShareResult result)
		{
			// A cancelled or failed share stops here, so no flag is saved and no server event is
			// sent.
			if (result.Cancelled || !String.IsNullOrEmpty(result.Error))
			{
				Debug.Log("ShareLink Error: " + result.Error);
				return;
			}

			// We need to save this variable here (and not in the post-call) as the user will close the stage before the server response will come through
			SaveData data = SaveLoad.Load();
			// The local "FBShare" flag is saved before the request goes out, so it is kept even if
			// the screen closes first.
			data.SetValue("FBShare", "1");
			SaveLoad.Save(data);

			var cmd = NMServerCommand<NMOperation.InGameEventAction.EventRequest, NMOperation.InGameEventAction.EventResponse>.CreateCommand<NMOperation.InGameEventAction>();
			// The request completes the task whose id is the event's MailID, as stored by
			// OnClickShare.
			cmd.Request.FinishTask = shareID;
			NetworkManager.Instance.QueryServerEvent(cmd);
		}

		public void ClaimShareReward()
		{
			// Sends the same finish-task command as a successful share, using the last stored
			// shareID, which stays 0 until a share has started.
			var cmd = NMServerCommand<NMOperation.InGameEventAction.EventRequest, NMOperation.InGameEventAction.EventResponse>.CreateCommand<NMOperation.InGameEventAction>();
			cmd.Request.FinishTask = shareID;
			NetworkManager.Instance.QueryServerEvent(cmd);
		}

		public void UpdateNotificationUI()
		{
			// Badges depend only on the manager's unread counts, not on which tab is shown.
			bool eventIsNew = MailManager.Instance.GetUnreadEvents().Count > 0;
			bool mailIsNew = MailManager.Instance.GetUnreadMails().Count > 0;
			eventsNotification.SetActive(eventIsNew);
			mailNotification.SetActive(mailIsNew);
		}
	}
}
