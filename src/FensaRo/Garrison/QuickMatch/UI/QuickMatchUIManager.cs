/*
 * Quick-match version of the combat UI manager. After the base start it checks once per frame
 * until the combat view exists, then initializes that view for quick match.
 */
using FensaRo.Garrison.Combat.UI;
using static FensaRo.Garrison.Utils.MySqlSerialization;
using FensaRo.Utils;
using System.Collections;
using UnityEngine;

namespace FensaRo.Garrison.QuickMatch.UI
{
    public class QuickMatchUIManager : CombatUIManager
    {
        public override void Start()
        {
            base.Start();
            StartCoroutine(InitializeQuickMatchUI());
        }

        private IEnumerator InitializeQuickMatchUI()
        {
            while (_CombatView == null)
            {
                yield return new WaitForEndOfFrame();
            }
            _CombatView.InitializeCombatUI(CombatType.QUICKMATCH);
        }
    }
}
