/*
 * Modal message dialog whose static methods all act on the last instance to run Awake. Show puts
 * Warning and Error messages in the warning window and every other icon type in the general
 * window. It fills in the texts, wires up the buttons and scales the window in with DOTween. If a
 * window is already open, the request is queued instead. HideMessage closes the open window and
 * shows the next queued one, keeping the mask on until the queue is empty. The invisible blocking
 * mask and the reconnecting window are switched on their own and are not part of the queue.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using FensaRo.Garrison.Manager;
using DG.Tweening;

namespace FensaRo.Garrison.Common
{
    public class UIMessageView : MonoBehaviour
    {
        /// <summary>
        /// Stored arguments of a Show call made while another window was open, replayed later by
        /// HideMessage.
        /// </summary>
        [System.Serializable]
        private class WindowData
        {
            public string title;
            public string body;
            public IconType icon;
            public bool showDefaultOKButton;
            public List<UnityAction> buttonActions = new List<UnityAction>();
        }
        /// <summary>
        /// Set in Awake; every static method uses it, so they need the view to have woken first.
        /// </summary>
        public static UIMessageView Instance;

        //Animation
        private const float ANIMATION_EASE_IN_DURATION = 0.25f;
        private const float ANIMATION_EASE_OUT_DURATION = 0.25f;

        [Header("Component Reference")]

        [SerializeField]
        GameObject mask;

        [SerializeField]
        GameObject invisibleMask;

        [SerializeField]
        GameObject warningWindow;

        [SerializeField]
        GameObject generalWindow;
        
        [SerializeField]
        GameObject reconnectingWindow;
        
        [SerializeField]
        Text warningTitle;

        [SerializeField]
        Text warningBody;

        [SerializeField]
        Text generalTitle;

        [SerializeField]
        Text generalBody;

        [SerializeField]
        RawImage icon;

        //Can be null
        [SerializeField]
        List<Button> warningButtons;

        //Can be null
        [SerializeField]
        List<Button> generalButtons;

        [SerializeField]
        private Text[] m_allLocalizationTextField;

        /// <summary>
        /// Waiting Show requests in first-in, first-out order.
        /// </summary>
        private Queue<WindowData> windowQueue = new Queue<WindowData>();
        private WaitForSeconds waitForEaseOut = new WaitForSeconds(ANIMATION_EASE_OUT_DURATION);

        void Awake()
        {
            Instance = this;
            warningWindow.SetActive(false);
            generalWindow.SetActive(false);
        }

        void Start()
        {
            LocalizeAllTexts();
        }

        /// <summary>
        /// Each listed Text gets the localized string whose key is "__" followed by the Text
        /// object's name.
        /// </summary>
        private void LocalizeAllTexts()
        {
            foreach(Text text in m_allLocalizationTextField)
            {
                text.text = LOC.TXT("__" + text.name);
            }
        }

        /// <summary>
        /// Writes the same label to the button at buttonIndex in both lists; nothing changes if
        /// either list is null or empty.
        /// </summary>
        public static void SetButtonText(int buttonIndex, string text)
        {
            if(Instance.warningButtons == null || Instance.warningButtons.Count == 0)
            {
                return;
            }

            if(Instance.generalButtons == null || Instance.generalButtons.Count == 0)
            {
                return;
            }
            
            Instance.warningButtons[buttonIndex].GetComponentInChildren<Text>().text = text;
            Instance.generalButtons[buttonIndex].GetComponentInChildren<Text>().text = text;
        }

        /// <summary>
        /// Buttons and actions pair by index: action i goes to button i of the chosen window.
        /// </summary>
        public static void Show(string title, string body, IconType icon = IconType.None, bool showDefaultOKButton = false, List<UnityAction> buttonActions = null)
        {
            // The mask is turned on before the queue check, so it covers queued requests as well.
            if(!Instance.mask.activeInHierarchy)
            {
                Instance.mask.SetActive(true);
            }

            //If there is an existing window shown
            if(Instance.warningWindow.gameObject.activeSelf || Instance.generalWindow.gameObject.activeSelf)
            {
                // The button action list is stored by reference, not copied.
                WindowData windowData = new WindowData()
                {
                    title = title,
                    body = body,
                    icon = icon,
                    showDefaultOKButton = showDefaultOKButton,
                    buttonActions = buttonActions
                };

                Instance.windowQueue.Enqueue(windowData);
                return;
            }

            // The title goes to both windows, but the body goes only to the window that will be
            // shown.
            Instance.warningTitle.text = title;

            Instance.generalTitle.text = title;

            if(icon == IconType.Warning || icon == IconType.Error)
            {
                Instance.warningBody.text = body;
            }

            else
            {
                Instance.generalBody.text = body;
            }

            //If the default OK button is set to true, the button action will be predefined as closing the message window
            if(showDefaultOKButton)
            {
                // Default OK mode: only the first button is shown, and it just closes the window
                // and plays the confirm sound; buttonActions is not used.
                if(icon == IconType.Warning || icon == IconType.Error)
                {
                    for(int i = 0; i < Instance.warningButtons.Count; i++)
                    {
                        if(i == 0)
                        {
                            Instance.warningButtons[i].gameObject.SetActive(true);
                            continue;
                        }

                        Instance.warningButtons[i].gameObject.SetActive(false);
                    }

                    Instance.warningButtons[0].onClick.RemoveAllListeners();
                    Instance.warningButtons[0].onClick.AddListener(() => Instance.HideMessage());
                    Instance.warningButtons[0].onClick.AddListener(() => UnitySingleton<SoundManager>.Instance.PlayWorldUISound(MenuSFX.MENU_BUTTON_POSITIVE));
                }

                else
                {
                    for(int i = 0; i < Instance.generalButtons.Count; i++)
                    {
                        if(i == 0)
                        {
                            Instance.generalButtons[i].gameObject.SetActive(true);
                            continue;
                        }

                        Instance.generalButtons[i].gameObject.SetActive(false);
                    }

                    Instance.generalButtons[0].onClick.RemoveAllListeners();
                    Instance.generalButtons[0].onClick.AddListener(() => Instance.HideMessage());
                    Instance.generalButtons[0].onClick.AddListener(() => UnitySingleton<SoundManager>.Instance.PlayWorldUISound(MenuSFX.MENU_BUTTON_POSITIVE));
                }

            }

            //Show button actions
            else if(icon == IconType.Warning || icon == IconType.Error)
            {
                // Custom mode hides every button first and then enables one per action, so with
                // null actions no buttons appear and only Hide or HideMessage can close the
                // window.
                for(int i = 0; i < Instance.warningButtons.Count; i++)
                {
                    Instance.warningButtons[i].gameObject.SetActive(false);
                }

                if(buttonActions != null)
                {
                    for(int i = 0; i < buttonActions.Count; i++)
                    {
                        Instance.warningButtons[i].gameObject.SetActive(true);
                        Instance.warningButtons[i].onClick.RemoveAllListeners();
                        // Listeners run in order: the caller's action, then HideMessage (which may
                        // open the next queued window), then the sound.
                        Instance.warningButtons[i].onClick.AddListener(buttonActions[i]);
                        Instance.warningButtons[i].onClick.AddListener(() => Instance.HideMessage());
                        Instance.warningButtons[i].onClick.AddListener(() => UnitySingleton<SoundManager>.Instance.PlayWorldUISound(MenuSFX.MENU_BUTTON_POSITIVE));
                    }
                }
            }

            else
            {
                for(int i = 0; i < Instance.generalButtons.Count; i++)
                {
                    Instance.generalButtons[i].gameObject.SetActive(false);
                }

                if(buttonActions != null)
                {
                    for(int i = 0; i < buttonActions.Count; i++)
                    {
                        Instance.generalButtons[i].gameObject.SetActive(true);
                        Instance.generalButtons[i].onClick.RemoveAllListeners();
                        Instance.generalButtons[i].onClick.AddListener(buttonActions[i]);
                        Instance.generalButtons[i].onClick.AddListener(() => Instance.HideMessage());
                        Instance.generalButtons[i].onClick.AddListener(() => UnitySingleton<SoundManager>.Instance.PlayWorldUISound(MenuSFX.MENU_BUTTON_POSITIVE));
                    }
                }
            }

            // The window starts at scale zero and grows to full size over
            // ANIMATION_EASE_IN_DURATION.
            if(icon == IconType.Warning || icon == IconType.Error)
            {
                Instance.warningWindow.gameObject.SetActive(true);
                Instance.warningWindow.transform.localScale = Vector3.zero;
                Instance.warningWindow.transform.DOScale(Vector3.one, ANIMATION_EASE_IN_DURATION);
            }

            else
            {
                Instance.generalWindow.gameObject.SetActive(true);
                Instance.generalWindow.transform.localScale = Vector3.zero;
                Instance.generalWindow.transform.DOScale(Vector3.one, ANIMATION_EASE_IN_DURATION);
            }
        }

        /// <summary>
        /// Uses the Error icon, so it opens the warning window with localized error texts and one
        /// button for each given action.
        /// </summary>
        public static void ShowServerError(List<UnityAction> actions)
        {
            Show(
                LOC.TXT("__ERROR"), 
                LOC.TXT("__INVALIDOPERATION"), 
                IconType.Error, 
                false, 
                actions);
        }

        public static void Hide()
        {
            Instance.HideMessage();
        }

        /// <summary>
        /// Closes the warning window first if it is open, otherwise the general one. Because the
        /// windows are then inactive, the dequeued Show call displays its window at once instead of
        /// queueing it again.
        /// </summary>
        public void HideMessage()
        {
            if(Instance.warningWindow.gameObject.activeSelf)
            {
                warningWindow.SetActive(false);
            }

            else if(Instance.generalWindow.gameObject.activeSelf)
            {
                generalWindow.SetActive(false);
            }

            // The mask is turned off only when no request is waiting.
            if(Instance.windowQueue.Count > 0)
            {
                WindowData windowData = Instance.windowQueue.Dequeue();
                UIMessageView.Show(windowData.title, windowData.body, windowData.icon, windowData.showDefaultOKButton, windowData.buttonActions);
            }

            else
            {
                Instance.mask.SetActive(false);
            }
        }

        /// <summary>
        /// Shows or hides the invisible mask without touching the message windows or the queue.
        /// </summary>
        public static void ToggleBlockScreen(bool blockScreen)
        {
            Instance.invisibleMask.SetActive(blockScreen);
        }

        
        /// <summary>
        /// Shows or hides the reconnecting window on its own, apart from the message queue.
        /// </summary>
        public static void ToggleReconnectingScreen(bool showReconnecting)
        {
            Instance.reconnectingWindow.SetActive(showReconnecting);
        }

        /// <summary>
        /// Reports the mask state, which Show turns on and HideMessage turns off once the queue is
        /// empty.
        /// </summary>
        public bool IsOnScreen()
        {
            return Instance.mask.activeSelf;
        }

        public enum IconType
        {
            None,
            Custom,
            Info,
            Warning,
            Error,
            /// <summary>
            /// Aliases that share values with None and Warning, so comparisons treat both spellings
            /// the same.
            /// </summary>
            NONE = None,
            WARNING = Warning,
        }
    }
}
