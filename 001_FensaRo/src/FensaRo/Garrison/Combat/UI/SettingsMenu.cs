using UnityEngine;
using DG.Tweening;
using AudioType = FensaRo.Garrison.Common.AudioType;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Utils.GarrisonManagers;
using UnityEngine.UI;

namespace FensaRo.Garrison.Combat.UI
{
    /// <summary>
    /// Closing this screen goes straight back to GAMING, not back to the pause menu.
    /// </summary>
    public class SettingsMenu : ScreenElement
    {
        public void OnCloseClosed()
        {
            CombatManager.Instance.PushNext(CombatStage.GAMING);
        }
    }
}
