/*
 * A UISound that plays the positive menu button sound through SoundManager.
 */
using UnityEngine;

using FensaRo.Garrison.Common;

public class UIButton : UISound
{
    public override void PlayUISound()
    {
        UnitySingleton<SoundManager>.Instance.PlayWorldUISound(MenuSFX.MENU_BUTTON_POSITIVE);
    }
}
