/*
 * Handles a server reply to a single reward action. Outside the world stage, the reward ID is only
 * queued in RewardReceivedInCombat. In the world stage, the reward is looked up and then either
 * granted as a skill, with the tavern skills view refreshed, or marked finished and reported to
 * WorldManager. Any non-OK return code logs the error and shows a server-error dialog whose only
 * action quits the application.
 */
using System.Collections.Generic;
using FensaRo.Garrison.Manager;
using FensaRo.Garrison.LanvoFen;
using UnityEngine;
using FensaRo.Garrison.Combat;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.World;
using FensaRo.Garrison.Utils;

namespace FensaRo.Garrison.Network.ResponseHandlers
{
    internal class OnRewardActionHandler
    {
        public static void HandleEvent(NMOperation.RewardAction evt)
        {
            if (evt.ReturnCode == FensaRo.Utils.ReturnCodes.OK) 
            {
                // Any stage other than WORLD defers the reward by ID, not just combat.
                if (GameFlow.Instance.CurrentStage != OverallStage.WORLD)
                {
                    RewardManager.Instance.RewardReceivedInCombat.Add(evt.Response.RewardID);
                }
                else
                {
                    var reward = RewardManager.Instance.GetRewardById(evt.Response.RewardID);
                    if (reward == null)
                    {
                        Debug.LogWarning("Reward with ID " + evt.Response.RewardID + " can not be found!");
                    }
                    else
                    {
                        // The reward's element b1 is used as an item ID. A null item, or any item
                        // type other than Skills, takes the finished-claim path.
                        var item = ItemManager.Instance.GetItemById(reward.info.element.b1);
                        // this is a skill reward
                        if(item != null && item.itemType == MySqlSerialization.ItemType.Skills)
                        {
                            InventoryManager.Instance.AcquireNewSkill(reward.info.element.b1);
                            WorldManager.Instance._UI._TavernView.m_skillsView.UpdateTroopInfo(null, true);
                           
                        }
                        else
                        {
                            // Only this branch sets FINISHED; the skill branch leaves the reward's
                            // status unchanged.
                            reward.status = RewardStatus.FINISHED;
                            WorldManager.Instance.OnRewardClaimSucc(evt.Response.RewardID);
                        }
                        
                        
                        
                    }
                }
            }
            else
            {
                Debug.LogErrorFormat("<color=maroon>RESPONSE: </color>failed to process reward action: {0}", evt.ReturnCode);
                var actions = new List<UnityEngine.Events.UnityAction>();
                actions.Add(delegate
                {
                    ClientUtils.QuitApplication();
                });
                UIMessageView.ShowServerError(actions);
            }
        }
    }
}
