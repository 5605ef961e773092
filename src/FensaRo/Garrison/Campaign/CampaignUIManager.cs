/*
 * Campaign-mode combat UI. After the base Start, it checks at each end of frame until the base
 * class's _CombatView is assigned, and only then runs its campaign initialisation step.
 */
using System.Collections;
using FensaRo.Garrison.Combat.UI;
using FensaRo.Garrison.Common;
using UnityEngine;

namespace FensaRo.Garrison.Campaign
{
    public class CampaignUIManager : CombatUIManager
    {

        public override void Start()
        {
            base.Start();
            
            StartCoroutine(InitializeCampaignUI());
        }

        IEnumerator InitializeCampaignUI()
        {
            while (this._CombatView == null)
            {
                yield return new WaitForEndOfFrame();
            }

            Debug.LogError("TODO: Initialize UI for campaign mode");


        }
    }
}
