/*
 * Shows a temporary in-world banner when a friend or guild member goes online or offline, or when
 * a friend request arrives, and lets a click jump to the matching list. Either public Init method
 * picks a notification type, but only while the game is in the WORLD stage. InitFX then resets the
 * timer and colors, sets the text and button listeners, and starts a fade-in. Update counts
 * display time and, after five seconds, starts the fade-out, which hides the object when finished.
 * The chosen type is kept in a field so that the click handler later knows which screen to push.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Data;

namespace FensaRo.Garrison.World
{
    public class NotificationViewUI : MonoBehaviour
    {
        public Text NotiText;
        public Button NotiButton;
        public Image NotiBG;

        /// <summary>
        /// Set by the Init methods before InitFX runs. InitNotiText and the click navigation both
        /// read it later, so it must be assigned first.
        /// </summary>
        private NotiType _CurrentNotiType;
        private float _CurrentStayTime;
        /// <summary>
        /// True from the start of the fade-out until ClearNotifications, which keeps Update from
        /// starting another fade-out each frame.
        /// </summary>
        private bool _FadingOut;

        //stay timings
        private const float STAY_TIME = 5f;
        //fade duration
        private const float FADE_TIME = 0.5f;
        //threshold for "finishing" a fade
        private const float FADE_FINISH_THRESHOLD = 0.05f;
        //max alpha
        private const float MAX_ALPHA = 0.8f;

        void Update()
        {
            //wait some time and fade out
            if (_FadingOut)
            {
                return;
            }
            // Update only runs while the object is active, so the five-second count only advances
            // while the banner is shown.
            _CurrentStayTime += Time.deltaTime;
            if (_CurrentStayTime > STAY_TIME)
            {
                _FadingOut = true;
                StopCoroutine(FadeInOut(true));
                StartCoroutine(FadeInOut(false));
            }
        }

        private IEnumerator FadeInOut(bool isIn)
        {
            //if it's fading-in case
            if (isIn)
            {
                // Alpha rises by deltaTime / 0.5 * 0.8, which is 1.6 per second. At 60 fps that is
                // about 0.027 per frame, so going from the starting 0.25 to 0.75 takes roughly
                // 0.31 seconds. The text receives the same increment.
                while (NotiBG.color.a < 0.75f)
                {
                    NotiBG.color = new Color(NotiBG.color.r, NotiBG.color.g, NotiBG.color.b, NotiBG.color.a + Time.deltaTime / FADE_TIME * MAX_ALPHA);
                    NotiText.color = new Color(NotiText.color.r, NotiText.color.g, NotiText.color.b, NotiText.color.a + Time.deltaTime / FADE_TIME * MAX_ALPHA);
                    yield return null;
                }
            }
            //(if it's fading-out case)
            else
            {
                // Alpha falls at the same 1.6-per-second rate. From about 0.75 the background
                // reaches 0.05 in roughly 0.44 seconds, and only the background alpha decides when
                // the loop ends.
                while (NotiBG.color.a > FADE_FINISH_THRESHOLD)
                {
                    NotiBG.color = new Color(NotiBG.color.r, NotiBG.color.g, NotiBG.color.b, NotiBG.color.a - Time.deltaTime / FADE_TIME * MAX_ALPHA);
                    NotiText.color = new Color(NotiText.color.r, NotiText.color.g, NotiText.color.b, NotiText.color.a - Time.deltaTime / FADE_TIME * MAX_ALPHA);
                    yield return null;
                }
                //once fully faded out, clear the noti
                ClearNotifications();
            }
        }

        public void InitOnOfflineNotification(int targetMasterID, bool isOnline)
        {
            //verify notification suitability for current overall stage
            if (UnitySingleton<GameFlow>.Instance.CurrentStage != OverallStage.WORLD)
            {
                return;
            }
            //which kind
            PlayerInfo target = GarrisonSingleton<Manager.FriendsManager>.Instance.GetFriendByPlayerID(targetMasterID);
            //is friend
            if (target != null && GameSettings.Instance.FriendNotiON)
            {
                _CurrentNotiType = NotiType.FRIENDONOFF;
            }
            else
            {
                // Reached when the player is not a friend or friend notifications are off. A
                // friend who is also in the guild can therefore still get a guild notification
                // when only GuildNotiON is set.
                target = GarrisonSingleton<Manager.GuildManager>.Instance.GetMember(targetMasterID);
                //is same guild person
                if (target != null && GameSettings.Instance.GuildNotiON)
                {
                    _CurrentNotiType = NotiType.GUILDONOFF;
                }
                else
                {
                    Debug.LogWarning("No friend or guild member as such exist!");
                    // Neither lookup passed, so no new banner is started and the current one is
                    // left as it is.
                    return;
                }
            }

            InitFX(target);
        }

        public void InitRequestNotification(PlayerInfo target)
        {
            //verify notification suitability for current overall stage
            if (UnitySingleton<GameFlow>.Instance.CurrentStage != OverallStage.WORLD)
            {
                return;
            }
            
            if (GameSettings.Instance.FriendNotiON)
            {
                _CurrentNotiType = NotiType.ADDFRIEND;
                InitFX(target);
            }
        }

        private void InitFX(PlayerInfo target)
        {
            // Deactivating first stops any fade coroutine still running from an earlier
            // notification, because Unity halts coroutines on inactive objects.
            gameObject.SetActive(false);

            //set proper text to the noti by type
            InitNotiText(target);

            //clean currently assigned listener and apply the corresponding navigation method for the message noti type
            NotiButton.onClick.RemoveAllListeners();
            // Listeners were cleared just before this, so repeated notifications do not stack
            // duplicate navigation or sound callbacks.
            NotiButton.onClick.AddListener(SwitchToTargetList);
            NotiButton.onClick.AddListener(() => UnitySingleton<SoundManager>.Instance.PlayWorldUISound(MenuSFX.MENU_BUTTON_POSITIVE));

            //reset fadeout variables
            _FadingOut = false;
            _CurrentStayTime = 0;
            // The background starts at alpha 64/255, about 0.25, which is where the fade-in
            // begins; the text starts fully opaque.
            NotiBG.color = new Color32(85, 85, 85, 64);
            NotiText.color = new Color(1f, 1f, 1f, 1f);

            // The object must be active again before StartCoroutine, because Unity will not start
            // coroutines on inactive objects.
            gameObject.SetActive(true);
            // As the last sibling, the banner is drawn on top of the other UI under the same
            // parent.
            transform.SetAsLastSibling();
            StartCoroutine(FadeInOut(true));

        }

        private void InitNotiText(PlayerInfo target)
        {
            switch (_CurrentNotiType)
            {
                case NotiType.FRIENDONOFF:
                case NotiType.GUILDONOFF:
                    // Builds the nickname, the localized "is", then the localized online or
                    // offline word chosen from target.Online.
                    NotiText.text = target.Nickname + " " + Manager.LOC.TXT("__IS") + " " + (target.Online == true ? Manager.LOC.TXT("__ONLINE") : Manager.LOC.TXT("__OFFLINE"));
                    break;
                case NotiType.ADDFRIEND:
                    NotiText.text = Manager.LOC.TXT("__RECEIVEDFRIENDREQUEST");
                    break;
                default:
                    break;
            }
        }

        private void SwitchToTargetList()
        {
            // Hides the banner at once, which also ends any fade in progress, before switching the
            // world screen.
            gameObject.SetActive(false);

            switch (_CurrentNotiType)
            {
                case NotiType.FRIENDONOFF:
                    WorldManager.Instance.PushNext(WorldStage.FRIEND, false);
                    break;
                case NotiType.GUILDONOFF:
                    WorldManager.Instance.PushNext(WorldStage.GUILD, false);
                    break;
                case NotiType.ADDFRIEND:
                    WorldManager.Instance.PushNext(WorldStage.FRIEND, false);
                    //go to requests tab
                    WorldManager.Instance._UI._FriendView.ShowCorrespondingFriendPanel(1);
                    break;
                default:
                    break;
            }

        }

        private void ClearNotifications()
        {
            _FadingOut = false;
            // Deactivation stops Update, and the next InitFX resets the timer and flag again.
            gameObject.SetActive(false);
        }

    }
}
