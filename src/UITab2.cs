/*
 * A UISound that plays the second menu tab sound through SoundManager.
 */
using UnityEngine;
using FensaRo.Garrison.Common;

public class UITab2 : UISound
{
    public override void PlayUISound()
    {
        UnitySingleton<SoundManager>.Instance.PlayWorldUISound(MenuSFX.MENU_TAB_2);
    }
}
