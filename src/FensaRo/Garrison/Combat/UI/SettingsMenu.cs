/*
 * Closes the combat settings screen by moving the combat flow back to the GAMING stage.
 */
using UnityEngine;
using DG.Tweening;
using FensaRo.Garrison.Common;
using UnityEngine.UI;

namespace FensaRo.Garrison.Combat.UI
{
    public class SettingsMenu : ScreenElement
    {
        public void OnCloseClosed()
        {
            CombatManager.Instance.PushNext(CombatStage.GAMING);
        }
    }
}
