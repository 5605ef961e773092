/*
 * One clickable avatar entry. InitAvatarItem gives it an id, a sprite and its owning AvatarViewUI.
 * ChooseAvatar reports the id back to the owner, which then swaps frame sprites through
 * ToggleSelectedAvatarUI.
 */
using FensaRo.Garrison.Common;
using UnityEngine;
using UnityEngine.UI;

namespace FensaRo.Garrison.World
{
    public class SingleAvatarItem : MonoBehaviour
    {
        public Sprite avatarNormalFrame;
        public Sprite avatarSelectedFrame;

        public Image avatarFrame;
        public Image avatarImage;

        AvatarViewUI _Parent;

        int ImageID;

        public void InitAvatarItem(int id, Sprite avatarSprite, AvatarViewUI parent)
        {
            ImageID = id;
            _Parent = parent;
            if (avatarImage != null)
                avatarImage.sprite = avatarSprite;
        }

        /// <summary>
        /// InitAvatarItem must run first, since _Parent is only set there.
        /// </summary>
        public void ChooseAvatar()
        {
            UnitySingleton<SoundManager>.Instance.PlayWorldUISound(MenuSFX.MENU_BUTTON_POSITIVE);
            _Parent.AvatarImageSelected(ImageID);
        }

        public void ToggleSelectedAvatarUI(bool isSelected)
        {
            // Only the frame changes; the avatar image itself stays as set at init.
            avatarFrame.sprite = isSelected ? avatarSelectedFrame : avatarNormalFrame;
        }
    }
}
