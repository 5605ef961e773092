/*
 * Turns a leaderboard reply into a map from board type to entry arrays and hands it to the
 * leaderboard view. Fields 2, 3 and 4 feed the quick match, PVP and boss boards, and each present
 * field's text is parsed as JSON into entries. A nonzero return code only logs an error and leaves
 * the view uncalled.
 */
using UnityEngine;
using FensaRo.Utils;
using FensaRo.Garrison.LanvoFen;

using System.Collections.Generic;
using FensaRo.Garrison.World;
using static FensaRo.Garrison.Utils.MySqlSerialization;

using FensaRo.Garrison.Common;


namespace FensaRo.Garrison.Network.ResponseHandlers {
    public class OnLeaderboardActionHandler {

        public OnLeaderboardActionHandler() {

        }

        public static void HandleEvent(NMOperation.LeaderboardAction evt) {
            if (evt.ReturnCode == 0) {
                // Only boards whose field is present get a key, so the view can receive one, two,
                // three or no entries.
                Dictionary<LeaderboardUIType, LeaderboardInfo[]> leaderboardDict = new Dictionary<LeaderboardUIType, LeaderboardInfo[]>();
                if (evt.Response.Exist(2)) {
                    if (string.IsNullOrEmpty(evt.Response.QM )) {
                        Debug.Log("Empty QM Leaderboard!");
                        // A present but empty field still gets a key with a zero-length array,
                        // unlike an absent one, which gets no key.
                        leaderboardDict.Add(LeaderboardUIType.QUICKMATCH, new LeaderboardInfo[0]);
                    } else {
                        leaderboardDict.Add(LeaderboardUIType.QUICKMATCH, JsonHelper.FromJson<LeaderboardInfo>(evt.Response.QM));
                    }
                }
                if (evt.Response.Exist(3)) {
                    if (string.IsNullOrEmpty(evt.Response.PVP)) {
                        Debug.Log("Empty PVP Leaderboard!");
                        leaderboardDict.Add(LeaderboardUIType.PVP, new LeaderboardInfo[0]);
                    } else {
                        leaderboardDict.Add(LeaderboardUIType.PVP, JsonHelper.FromJson<LeaderboardInfo>(evt.Response.PVP));
                    }
                }
                if (evt.Response.Exist(4)) {
                    if (string.IsNullOrEmpty(evt.Response.Boss)) {
                        Debug.Log("Empty BOSS Leaderboard!");
                        leaderboardDict.Add(LeaderboardUIType.BOSS, new LeaderboardInfo[0]);
                    } else {
                        leaderboardDict.Add(LeaderboardUIType.BOSS, JsonHelper.FromJson<LeaderboardInfo>(evt.Response.Boss));
                    }
                }


                WorldManager.Instance._UI._LeaderboardView.LeaderboardResponse(leaderboardDict);
            } else {
                Debug.LogErrorFormat("<color=maroon>RESPONSE: </color>failed to receive leaderboard info: {0}", evt.ReturnCode);
            }
        }
    }
}
