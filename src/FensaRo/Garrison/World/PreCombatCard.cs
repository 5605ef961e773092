/*
 * Shows one troop card in the pre-combat view: an icon, a frame chosen by troop role, and lock,
 * selection and full overlays. InitCard stores the item and its owner view, and InitParentClick
 * wires the parent object's button to OnCardClicked. Clicks report to the owner through
 * UserSelectOwnedCard. Temporary notices are hidden again by timed Invoke calls that name methods
 * by string, so those method names must stay as written.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using FensaRo.Garrison.Common;

namespace FensaRo.Garrison.World
{
    public class PreCombatCard : MonoBehaviour
    {
        [Header("UI Elements")]
        public RawImage TroopIcon;

        public Text TroopLevel;

        [Header("Sprite Resource")]
        [SerializeField]Texture2D UnknownSprite;
        public Image frame;
        public RawImage[] ImagesToGrayOnLock;
        public Material UIGrayscale;
        public Image imageSelected;
        public Image imageCheck;

        [HideInInspector]
        public InventoryItem MyItem;
        private PreCombatViewUI _ViewParent;

        [HideInInspector] 
        public int PanelIndex;
        public GameObject lockedNotice;
        public GameObject fullNotice;
        public GameObject lockMask;
        public GameObject fullMask;
        public List<Sprite> frameSprites = new List<Sprite>();

        public bool IsLocked = true;
        public int CardID { get; protected set; }

        /// <summary>
        /// Only TroopItem entries get an icon and frame, and frameSprites is indexed by the troop's
        /// role value, so it needs an entry for every role. A missing icon falls back to
        /// UnknownSprite. Locked cards hide the frame, gray the icon and show the lock mask; Unlock
        /// undoes exactly these three changes.
        /// </summary>
        public void InitCard(PreCombatViewUI parent,InventoryItem cardItem, Texture troopIcon, bool locked=false)
        {
            _ViewParent = parent;
            MyItem = cardItem;
            CardID = cardItem.ItemId;

            TroopItem troopInfo = cardItem as TroopItem;

            if (troopInfo != null)
            {
                if (troopIcon != null)
                {
                    TroopIcon.texture = troopIcon;
                    TroopIcon.gameObject.SetActive(true);
                }
                else
                {
                    TroopIcon.texture = UnknownSprite;
                    Debug.Log(troopInfo.TroopType.ToString() + " is not here!");
                }
                frame.sprite = frameSprites[troopInfo.troopInfo.element.role];
            }

            IsLocked = locked;

            if(IsLocked){

                 frame.gameObject.SetActive(false);
                TroopIcon.material = UIGrayscale;
                lockMask.SetActive(true);
            }
           
        }

         /// <summary>
         /// Existing listeners on the parent's button are removed first, so repeated calls leave a
         /// single click handler; a Button is added when the parent has none.
         /// </summary>
         public void InitParentClick ()
       {
            var btn = transform.parent.GetComponent<Button>();
            if (btn)
            {
            btn.onClick.RemoveAllListeners();
            btn.onClick.AddListener(() => OnCardClicked() );
            }
            else
            {
                transform.parent.gameObject.AddComponent<Button>().onClick.AddListener(() => OnCardClicked());
            }
            
    }

        /// <summary>
        /// Clicks before InitCard are ignored. The owner is notified before the check mark and lock
        /// notice change. For a locked card it plays the negative sound and hides the notice after
        /// 3 seconds. CancelInvoke with no arguments cancels every pending Invoke on this
        /// component, including the full-notice timer.
        /// </summary>
        public void OnCardClicked()
        {
            if (MyItem == null) return;

            _ViewParent.UserSelectOwnedCard(this);

            imageCheck.gameObject.SetActive(true);
            lockedNotice.SetActive(IsLocked);

            if (IsLocked){
                
                UnitySingleton<SoundManager>.Instance.PlayWorldUISound(MenuSFX.MENU_BUTTON_NEGATIVE);
                CancelInvoke();
                Invoke("DisableLockNotic",3f);
            }

           

        }
        public void Unlock(){
            frame.gameObject.SetActive(true);
            TroopIcon.material = null;
            lockMask.SetActive(false);
            IsLocked = false;
        }

        public void ToggleBackgroundBG(bool isOn)
        {
           return;
        }

        public void ToggleCardSelectedUI(bool isSelected)
        {
            imageSelected.gameObject.SetActive(isSelected);
        }

        private void DisableLockNotic(){
            lockedNotice.SetActive(false);
        }

        /// <summary>
        /// Shows the full mask and notice for one second, cancelling all pending Invokes on this
        /// component before rescheduling.
        /// </summary>
        public void EnablFulNotice(){
            fullMask.SetActive(true);
            fullNotice.SetActive(true);
            CancelInvoke();
            Invoke("DisableFullNotice",1f);
        }

        private void DisableFullNotice(){
             fullMask.SetActive(false);
            fullNotice.SetActive(false);
        }
    }
}
