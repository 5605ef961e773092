/*
 * A UISound that plays the negative menu button sound through SoundManager.
 */
using UnityEngine;

using FensaRo.Garrison.Common;

public class UIButton3 : UISound
{
    public override void PlayUISound()
    {
        UnitySingleton<SoundManager>.Instance.PlayWorldUISound(MenuSFX.MENU_BUTTON_NEGATIVE);
    }
}
