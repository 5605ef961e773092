/*
 * Turns a successful VerifySettings response into work for the loading screen. Each true flag on
 * the response adds the file name of one settings JSON table to a list, which is handed to
 * LoadingViewUI.OnVerifyJsonFinished. The profile, troop, login, friend, guild, timed reward and
 * mail data from the response are then stored on LoadingViewUI. The handler also records when the
 * data arrived and the offset between the server clock and the local clock on GameFlow. A failure
 * code is logged, and a server error is shown whose only action quits the application.
 */
using UnityEngine;
using FensaRo.Utils;
using FensaRo.Garrison.LanvoFen;
using FensaRo.Garrison.World;
using FensaRo.Garrison.Common;
using System;
using System.Collections.Generic;

namespace FensaRo.Garrison.Network.ResponseHandlers
{
    public class OnVerifySettingsHandler
    {
        public static void HandleEvent(NMOperation.VerifySettings evt)
        {
            if (evt.ReturnCode == ReturnCodes.OK)
            {
                // File names are added in the fixed order of the checks below. A response with
                // every flag false yields an empty list, which is still passed on.
                List<String> jsonList = new List<String>();
                if(evt.Response.Itemtable)
                {
                    jsonList.Add("info_itemtable.json");
                }
                if(evt.Response.Troops)
                {
                    jsonList.Add("info_troops.json");
                }
                if(evt.Response.Store)
                {
                    jsonList.Add("info_store.json");
                }
                if(evt.Response.Language)
                {
                    jsonList.Add("info_languages.json");
                }
                if(evt.Response.Rewards)
                {
                    jsonList.Add("info_rewards.json");
                }
                if(evt.Response.Combine)
                {
                    jsonList.Add("info_combine.json");
                }
                if(evt.Response.RuneUpgrade)
                {
                    jsonList.Add("info_runeupgrade.json");
                }
                if(evt.Response.AttrList)
                {
                    jsonList.Add("info_attrlist.json");
                }
                if(evt.Response.GameSettings)
                {
                    jsonList.Add("info_gamesettings.json");
                }
                if(evt.Response.TimedTable)
                {
                    jsonList.Add("info_timed.json");
                }
                if(evt.Response.PlayerXP)
                {
                    jsonList.Add("info_playerxp.json");
                }
                // File names do not always follow the flag names: BufList maps to
                // info_bufflist.json, SkillList to info_skill.json and TimedTable to
                // info_timed.json.
                if(evt.Response.BufList)
                {
                    jsonList.Add("info_bufflist.json");
                }
                if(evt.Response.SkillList)
                {
                    jsonList.Add("info_skill.json");
                }
                if(evt.Response.RuneWords)
                {
                    jsonList.Add("info_runewords.json");
                }
                if(evt.Response.RuneAttr)
                {
                    jsonList.Add("info_runeattr.json");
                }
                if(evt.Response.LootTable)
                {
                    jsonList.Add("info_loottable.json");
                }
                if(evt.Response.LootSet)
                {
                    jsonList.Add("info_lootset.json");
                }
                if(evt.Response.BossStats)
                {
                    jsonList.Add("info_bossstats.json");
                }
                if(evt.Response.BossRewards)
                {
                    jsonList.Add("info_bossrewards.json");
                }
                // The PRODUCTS flag maps to the singular info_product.json.
                if(evt.Response.PRODUCTS)
                {
                    jsonList.Add("info_product.json");
                }
                if(evt.Response.RankUpgrade)
                {
                    jsonList.Add("info_rankupgrade.json");
                }
                // OnVerifyJsonFinished is called before the Info properties below are assigned.
                // Any read of those properties made inside that call sees the values from before
                // this response.
                LoadingViewUI.Instance.OnVerifyJsonFinished(jsonList);
                LoadingViewUI.Instance.InfoProfile = evt.Response.InfoProfile;
                LoadingViewUI.Instance.InfoTroops = evt.Response.InfoTroops;
                LoadingViewUI.Instance.ContinuousLogin = evt.Response.ContinuousLogin;
                LoadingViewUI.Instance.InfoFriends = evt.Response.InfoFriends;
                LoadingViewUI.Instance.InfoGuild = evt.Response.InfoGuild;
                LoadingViewUI.Instance.InfoTimedRewards = evt.Response.TimedStatus;
                // InfoReceivedTime is taken from the local clock, the same clock the offset below
                // is measured against.
                LoadingViewUI.Instance.InfoReceivedTime = DateTime.Now;
                LoadingViewUI.Instance.InfoMails = evt.Response.InfoMails;
                // ServerTime is decoded with DateTime.FromBinary. ClientServerTimeDiff is server
                // time minus local time, so adding it to DateTime.Now estimates server time.
                // Example: a server clock 5 seconds ahead of the local clock gives a diff of +5
                // seconds.
                DateTime dateTime = DateTime.FromBinary(evt.Response.ServerTime);
                UnitySingleton<GameFlow>.Instance.ClientServerTimeDiff = dateTime.Subtract(DateTime.Now);
            }
            else
            {
                Debug.LogErrorFormat("<color=maroon>RESPONSE: </color>failed to verify settings: {0}", evt.ReturnCode);
                List<UnityEngine.Events.UnityAction> actions = new List<UnityEngine.Events.UnityAction>();
                // The single callback quits the application. It is the only action handed to
                // ShowServerError.
                actions.Add(() =>
                {
                    ClientUtils.QuitApplication();
                });
                UIMessageView.ShowServerError(actions);
            }
        }
    }
}
