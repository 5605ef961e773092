/*
 * A UISound that plays the rune selection sound through SoundManager.
 */
using UnityEngine;

using FensaRo.Garrison.Common;

public class UIButtonRuneForge : UISound
{
    public override void PlayUISound()
    {
        UnitySingleton<SoundManager>.Instance.PlayWorldUISound(MenuSFX.MENU_RUNE_SELECT);
    }
}
