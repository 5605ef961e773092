/*
 * A UISound that plays the rune tab sound through SoundManager.
 */
using UnityEngine;
using FensaRo.Garrison.Common;

public class UITabRuneForge : UISound
{
    public override void PlayUISound()
    {
        UnitySingleton<SoundManager>.Instance.PlayWorldUISound(MenuSFX.MENU_RUNE_TAB);
    }
}
