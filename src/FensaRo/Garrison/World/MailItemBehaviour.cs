/*
 * Drives one mailbox list entry. InitMailItem binds an InGameMail record and its parent
 * MailboxViewUI. The indicator image then shows one of four states: selected, unread, read with
 * goods still to collect, or hidden. Selection is forwarded to the parent view and read requests
 * go through MailManager. MarkMailAsRead and MailRewardIsClaimed change the bound mail record that
 * IsCollectable and the indicator read.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace FensaRo.Garrison.World
{
    public class MailItemBehaviour : MonoBehaviour
    {
        [Header("UI Elements")]
        [SerializeField]
        private Text mailHeaderText;

        [SerializeField]
        private Image mailIndicator;

        [Header("Art Assets")]
        public Sprite mailReading;
        public Sprite mailNotRead;
        public Sprite mailNotCollect;

        private MailboxViewUI _ParentView;
        private Data.InGameMail _MyData;
        public Data.InGameMail InGameMailData
        {
            get { return _MyData; }
        }

        /// <summary>
        /// Both arguments must be non-null; otherwise a warning is logged and the item stays
        /// unbound with its active state unchanged. The indicator is set to its unselected state
        /// before the object is activated.
        /// </summary>
        public void InitMailItem(Data.InGameMail data, MailboxViewUI parent)
        {
            if(data == null || parent == null)
            {
                Debug.LogWarning(name + ": null mailData");
                return;
            }

            _ParentView = parent;

            //Initialize Mail
            _MyData = data;

            setupIndicator(false);

            //Setup Content
            mailHeaderText.text = data.Title;

            //Activate
            gameObject.SetActive(true);
        }

        //Callback
        public void OnSelected()
        {
            _ParentView.UpdateActiveMail(this);
        }

        public void MailButtonToggleActive(bool isActive)
        {
            if (_MyData == null)
            {
                Debug.LogError(name + " does not have MailDATA!");
                return;
            }

            setupIndicator(isActive);
        }

        /// <summary>
        /// True only when Goods has at least one entry and IsColl is false; a null Goods list
        /// counts as nothing to collect.
        /// </summary>
        public bool IsCollectable()
        {
            return (_MyData.Goods != null) && ((_MyData.Goods.Count > 0) && (!_MyData.IsColl));
        }

        /// <summary>
        /// Selected always shows the reading sprite at 1.2 scale. Unselected, unread mail shows the
        /// not-read sprite, read mail with uncollected goods shows the not-collect sprite, and read
        /// mail with nothing to collect hides the indicator. Both visible unselected branches reset
        /// the scale to 1, because an earlier selection leaves it at 1.2.
        /// </summary>
        void setupIndicator(bool onsel)
        {
            if (onsel)
            {
                float scaleFactor = 1.2f;
                mailIndicator.transform.localScale = new Vector3(scaleFactor, scaleFactor, 1f);
                mailIndicator.gameObject.SetActive(true);
                mailIndicator.sprite = mailReading;
            }
            else //Unselected
            {
                if (_MyData.IsRead)
                {
                    if (IsCollectable())
                    {
                        mailIndicator.transform.localScale = new Vector3(1f, 1f, 1f);
                        mailIndicator.gameObject.SetActive(true);
                        mailIndicator.sprite = mailNotCollect;
                    }
                    else
                        mailIndicator.gameObject.SetActive(false);
                }
                else
                {
                    mailIndicator.transform.localScale = new Vector3(1f, 1f, 1f);
                    mailIndicator.gameObject.SetActive(true);
                    mailIndicator.sprite = mailNotRead;
                }
            }
        }

        /// <summary>
        /// Already-read mail sends no request. The read flag is not set here; MarkMailAsRead sets
        /// it.
        /// </summary>
        public void ReadMailRequest()
        {
            if (_MyData == null || _MyData.IsRead)
                return;

            Manager.MailManager.Instance.ReadMailRequest(_MyData);
        }

        /// <summary>
        /// Changes only the data. The indicator keeps its current sprite until setupIndicator runs
        /// again through MailButtonToggleActive or InitMailItem.
        /// </summary>
        public void MarkMailAsRead()
        {
            _MyData.IsRead = true;
        }

        public void MailRewardIsClaimed(bool isClaimed)
        {
            _MyData.IsColl = isClaimed;
        }
    }
}
