/*
 * A UISound that plays the first menu tab sound through SoundManager.
 */
using UnityEngine;

using FensaRo.Garrison.Common;

public class UITab : UISound
{
    public override void PlayUISound()
    {
        UnitySingleton<SoundManager>.Instance.PlayWorldUISound(MenuSFX.MENU_TAB_1);
    }
}
