/*
 * Applies a boss game mode reply. On success it unblocks the screen, replaces BossManager's stored
 * data with the level and boss IDs from the response, then refreshes the boss view according to
 * the reroll and reward flags. A failure is only logged, and the screen is not unblocked here.
 */
using UnityEngine;
using FensaRo.Utils;
using FensaRo.Garrison.LanvoFen;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Utils;
using FensaRo.Garrison.World;
using FensaRo.Garrison.Manager;

namespace FensaRo.Garrison.Network.ResponseHandlers
{
    public class OnGameModeActionHandler
    {
        public static void HandleEvent(NMOperation.GameModeAction evt) {
			
			if (evt.ReturnCode == ReturnCode.OK)
			{
                Debug.Log("Boss Manager Server Response!");
                //client unblock screen
                UIMessageView.ToggleBlockScreen(false);

                //my storage Data
                MySqlSerialization.BossMode_Data temp_data = new MySqlSerialization.BossMode_Data();
                // The stored level is one above the server's value, so Level 0 is stored as lvl 1.
                temp_data.lvl = evt.Response.Level + 1;
                temp_data.bossids = evt.Response.BossIDs;
                // MyData is replaced before any view call below, so the view methods run after the
                // new level and boss IDs are in place.
                BossManager.Instance.MyData = temp_data;

                //Respond Types
                if (evt.Response.BossModeRefresh)
                {
                    // The two flags are checked separately, so one reply can run both the reroll
                    // branch and the reward branch.
                    Debug.Log("Boss Reroll Response!");
                    WorldManager.Instance._UI._BossView.RerollResponse();
                }
                if (evt.Response.ClaimReward)
                {
                    Debug.Log("Claim Boss Reward Response!");
                    WorldManager.Instance._UI._BossView.ShowRewardsResponse(evt.Response.GetRewards());
                    WorldManager.Instance._UI._BossView.UpdateUI();
                }
                // UpdateUI runs here only when neither flag is set; a reroll-only reply never
                // calls it.
                if (!evt.Response.BossModeRefresh && !evt.Response.ClaimReward)
                {
                    Debug.Log ("BossManager Initial Response!");
				    WorldManager.Instance._UI._BossView.UpdateUI();
                }
            }
			else
			{
				Debug.LogErrorFormat("<color=maroon>RESPONSE: </color>failed game mode action: {0}", evt.ReturnCode);
			}
        }
    }
}
