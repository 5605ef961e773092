/*
 * Shows a set of avatar choices built from the art list and tracks which one is selected,
 * highlighting it through each item's frame. Items are created once, on the first enable, and
 * stored by id. Each item calls back into AvatarImageSelected when clicked. Confirming sends the
 * chosen id to the profile view and hides the page.
 */
using FensaRo.Garrison.Common;
using System.Collections.Generic;
using UnityEngine;

namespace FensaRo.Garrison.World
{
    public class AvatarViewUI : MonoBehaviour
    {
        public AvatarImageObject avatarArt;
        public GameObject avatarInstance;
        public Transform avatarInstanceParent;

        /// <summary>
        /// Starts at 1 so the first deselect in AvatarImageSelected has a key to look up, which
        /// means an asset with id 1 must exist.
        /// </summary>
        private int _CurrentSelectedAvatarID = 1;
        private Dictionary<int, SingleAvatarItem> _ActiveAvatarChoices = new Dictionary<int, SingleAvatarItem>();

        void OnEnable()
        {

            if (_ActiveAvatarChoices.Count > 0)
            {
                //if we already have data, only refresh
                AvatarImageSelected(1);
                return;
            }

            foreach (var artAsset in avatarArt.imgList)
            {
                GameObject tmpGO = Instantiate(avatarInstance);
                SingleAvatarItem tmpAvatarItem = tmpGO.GetComponent<SingleAvatarItem>();
                if (tmpAvatarItem)
                {
                    tmpAvatarItem.InitAvatarItem(artAsset.id, artAsset.AvatarImage, this);
                    tmpAvatarItem.transform.SetParent(avatarInstanceParent, false);
                    // Add throws if two assets share an id.
                    _ActiveAvatarChoices.Add(artAsset.id, tmpAvatarItem);
                }
            }

            AvatarImageSelected(1);
            return;
        }


        public void AvatarImageSelected(int ID)
        {
            // Both the old and new ids must be keys here, or the lookup throws.
            _ActiveAvatarChoices[_CurrentSelectedAvatarID].ToggleSelectedAvatarUI(false);
            _CurrentSelectedAvatarID = ID;
            _ActiveAvatarChoices[_CurrentSelectedAvatarID].ToggleSelectedAvatarUI(true);
        }

        public void ConfirmAvatarChoice()
        {
            WorldManager.Instance._UI._ProfileView.SendAvatarUpdate(_CurrentSelectedAvatarID);
            HideAvatarPage();
        }
        

        /// <summary>
        /// After this, the next OnEnable takes the refresh path and resets the selection to id 1.
        /// </summary>
        public void HideAvatarPage()
        {
            gameObject.SetActive(false);
        }
    }
}
