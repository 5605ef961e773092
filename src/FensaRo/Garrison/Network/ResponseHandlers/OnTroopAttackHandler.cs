/*
 * Routes a successful TroopAttack response either to live combat sync or to
 * OnDumpCombatInfoHandler, and only logs responses that failed.
 */
using UnityEngine;
using FensaRo.Utils;
using FensaRo.Garrison.LanvoFen;

namespace FensaRo.Garrison.Network.ResponseHandlers
{
    public class OnTroopAttackHandler
    {
        public static void HandleEvent(NMOperation.TroopAttack evt)
        {
            if (evt.ReturnCode == ReturnCodes.OK)
            {
                // The attack goes to OnDumpCombatInfoHandler.HandleTroopAttak in two cases: when
                // no CombatManager exists, or when combat is still LOADING. It reaches
                // CombatUnitManager.OnAttackSync only once combat has left the LOADING stage.
                if (Combat.CombatManager.Instance == null)
                {
                    OnDumpCombatInfoHandler.HandleTroopAttak(evt);
                }
                else
                {
                    if (Combat.CombatManager.Instance.CurrentCombat != Common.CombatStage.LOADING)
                    {
                        Combat.CombatUnitManager.Instance.OnAttackSync(evt.Response);
                    }
                    else
                    {
                        OnDumpCombatInfoHandler.HandleTroopAttak(evt);
                    }
                }
            }
            else
            {
                Debug.LogErrorFormat("<color=maroon>RESPONSE: </color>failed TroopAttack: {0}", evt.ReturnCode);
            }
        }
    }
}
