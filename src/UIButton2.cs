/*
 * A UISound that plays the menu back-button sound through SoundManager.
 */
using UnityEngine;

using FensaRo.Garrison.Common;

public class UIButton2 : UISound
{
    public override void PlayUISound()
    {
        UnitySingleton<SoundManager>.Instance.PlayWorldUISound(MenuSFX.MENU_BUTTON_BACK);
    }
}
