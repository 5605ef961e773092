/*
 * On success, sends rank, rank stars and brave points to ProfileManager, and season, season end
 * time and reward ID to RankManager. It then refreshes the rank info on the profile view and the
 * season end time on the ranking view. Any failure code is logged, and a server error message is
 * shown whose one action quits the application.
 */
using UnityEngine;
using FensaRo.Utils;
using FensaRo.Garrison.LanvoFen;
using System.Collections.Generic;
using FensaRo.Garrison.World;
using FensaRo.Garrison.Common;

namespace FensaRo.Garrison.Network.ResponseHandlers
{
    public class OnUserRankActionHandler
    {
        public static void HandleEvent(NMOperation.UserRankAction evt)
        {
            if (evt.ReturnCode == ReturnCodes.OK)
            {
                Debug.Log("UserRankAction Response recieved!");
                GarrisonSingleton<Garrison.Manager.ProfileManager>.Instance.SyncPlayerRankResponse(evt.Response.Rank, evt.Response.RankStar, evt.Response.BravePoint);
                GarrisonSingleton<Garrison.Manager.RankManager>.Instance.UpdateSeasonInfo(evt.Response.Season, evt.Response.SeasonEndTime, evt.Response.RewardID);
                // Both views are refreshed only after both managers have been handed the new
                // values.
                WorldManager.Instance._UI._ProfileView.UpdateRankInfo();
                WorldManager.Instance._UI._RankingView.UpdateSeasonEndTime();
            }
            else
            {
                Debug.LogErrorFormat("<color=maroon>RESPONSE: </color>failed to process User Rank action: {0}", evt.ReturnCode);
                List<UnityEngine.Events.UnityAction> actions = new List<UnityEngine.Events.UnityAction>();
                actions.Add(() =>
                {
                    ClientUtils.QuitApplication();
                });
                UIMessageView.ShowServerError(actions);
            }
        }
    }
}
