/*
 * Forwards game events to Unity Analytics and the Facebook SDK. Callers pass an enum value plus
 * loosely typed object arguments, and each reporting method switches on the enum, builds a
 * parameter dictionary and makes one AnalyticsEvent or FB.LogAppEvent call. The component also
 * times PvP waiting: StartPvPWaiting resets and arms a counter that Update advances every frame,
 * and StopPvPWaiting reports the rounded seconds through GameProgressAnalytics before clearing it.
 * Enum values with no matching case send nothing.
 */
using Facebook.Unity;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Manager;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.Analytics;

/// <summary>
/// Update, and with it the PvP wait timer, only runs while this component is on an active
/// GameObject.
/// </summary>
public class UnityAnalyticsHelper : MonoBehaviour
{
    /// <summary>
    /// Only StartPvPWaiting and StopPvPWaiting change this flag; while it is true, Update keeps
    /// adding to PvPWaitTime.
    /// </summary>
    private bool PvPisWaiting;
    /// <summary>
    /// Elapsed wait in seconds of scaled game time, since it sums Time.deltaTime. It is reset to 0
    /// both on start and after a stop.
    /// </summary>
    public float PvPWaitTime;

    /// <summary>
    /// Runs once per frame and adds that frame's duration, so the total follows Time.timeScale and
    /// stops growing while the game is paused with a zero time scale.
    /// </summary>
    private void Update()
    {
        if (this.PvPisWaiting)
        {
            this.PvPWaitTime += Time.deltaTime;
        }
    }

    public void StartPvPWaiting()
    {
        this.PvPisWaiting = true;
        // Resetting here keeps a restarted wait from including time left over from an earlier one.
        this.PvPWaitTime = 0f;
    }

    /// <summary>
    /// A call without a prior start still sends a pvp_wait event, carrying whatever PvPWaitTime
    /// holds, which is 0 after any previous stop. For example, a 12.4 s wait is reported as 12.
    /// </summary>
    public void StopPvPWaiting()
    {
        this.PvPisWaiting = false;
        // The rounded value is passed as a boxed int, which is the type the pvp_wait case unboxes.
        this.GameProgressAnalytics(Analytics_GameProgress.pvp_wait, Mathf.RoundToInt(this.PvPWaitTime));
        this.PvPWaitTime = 0f;
    }

    /// <summary>
    /// For the combat cases, value must be a boxed int, or the unboxing cast throws.
    /// tutorial_combat_start with 2 reports the tutorial name "Combat2". tutorial_ui_complete
    /// ignores value.
    /// </summary>
    public void OnboardingAnalytics(Analytics_Onboarding type, object value)
    {
        switch (type)
        {
            case Analytics_Onboarding.tutorial_combat_start:
                AnalyticsEvent.TutorialStart("Combat" + ((int)value).ToString());
                break;
            case Analytics_Onboarding.tutorial_combat_skip:
                AnalyticsEvent.TutorialSkip("Combat" + ((int)value).ToString());
                break;
            case Analytics_Onboarding.tutorial_combat_step:
                // Unlike the other combat cases, the step number goes in as the step index with a
                // fixed "Combat" name, rather than being appended to the name.
                AnalyticsEvent.TutorialStep((int)value, "Combat");
                break;
            case Analytics_Onboarding.tutorial_combat_complete:
                AnalyticsEvent.TutorialComplete("Combat" + ((int)value).ToString());
                break;
            case Analytics_Onboarding.tutorial_ui_complete:
                Dictionary<string, object> parameters = new Dictionary<string, object> {
            { 
                "tutorial_id",
                "UI"
            }
        };
                AnalyticsEvent.Custom("tutorial_ui_completed", parameters);
                break;
        }
    }

    /// <summary>
    /// The type of value depends on the case. player_level_up, pvp_quit and pvp_wait need a boxed
    /// int, and pvp_complete_win/lose need a boxed float. Other cases ignore it. The wrong boxed
    /// type throws InvalidCastException, and null for those cases throws NullReferenceException.
    /// </summary>
    public void GameProgressAnalytics(Analytics_GameProgress type, object value = null)
    {
        Dictionary<string, object> parameters;
        switch (type)
        {
            case Analytics_GameProgress.player_level_up:
                parameters = new Dictionary<string, object> {
            { 
                "playerlevel_num",
                (int) value
            }
        };
                AnalyticsEvent.Custom("player_level", parameters);
                break;

            case Analytics_GameProgress.pvp_start:
                // Every mode's start event is a standard GameStart, told apart only by the
                // game_type parameter.
                parameters = new Dictionary<string, object>();
                parameters.Add("game_type", "pvp");
                AnalyticsEvent.GameStart(parameters);
                break;

            case Analytics_GameProgress.quickmatch_start:
                parameters = new Dictionary<string, object>();
                parameters.Add("game_type", "quickmatch");
                AnalyticsEvent.GameStart(parameters);
                break;

            case Analytics_GameProgress.siegemode_start:
                parameters = new Dictionary<string, object>();
                // Siege mode is reported under the label "rankmatch", so in the collected data it
                // cannot be told apart from anything else sent with that label.
                parameters.Add("game_type", "rankmatch");
                AnalyticsEvent.GameStart(parameters);
                break;

            case Analytics_GameProgress.pve_start:
                parameters = new Dictionary<string, object>();
                parameters.Add("game_type", "pve");
                AnalyticsEvent.GameStart(parameters);
                break;

            case Analytics_GameProgress.pvp_quit:
                parameters = new Dictionary<string, object>();
                parameters.Add("game_type", "pvp");
                // Only the PvP quit carries a game_time, and it must be an int here, while the PvP
                // completion cases expect a float.
                parameters.Add("game_time", (int)value);
                AnalyticsEvent.Custom("quit_game", parameters);
                break;

            case Analytics_GameProgress.quickmatch_quit:
                parameters = new Dictionary<string, object>();
                parameters.Add("game_type", "quickmatch");
                AnalyticsEvent.Custom("quit_game", parameters);
                break;

            case Analytics_GameProgress.siegemode_quit:
                parameters = new Dictionary<string, object>();
                parameters.Add("game_type", "rankmatch");
                AnalyticsEvent.Custom("quit_game", parameters);
                break;

            case Analytics_GameProgress.pve_quit:
                parameters = new Dictionary<string, object>();
                parameters.Add("game_type", "pve");
                AnalyticsEvent.Custom("quit_game", parameters);
                break;

            case Analytics_GameProgress.pvp_complete_win:
                parameters = new Dictionary<string, object>();
                parameters.Add("game_type", "pvp");
                parameters.Add("result", "win");
                // value must be a boxed float, because a boxed int would fail this cast. It is
                // rounded to whole seconds, so 95.4f is sent as 95.
                parameters.Add("game_time", Mathf.RoundToInt((float)value));
                // No level name or index is given; the outcome is carried only in the parameters.
                AnalyticsEvent.GameOver(null, parameters);
                break;

            case Analytics_GameProgress.pvp_complete_lose:
                parameters = new Dictionary<string, object>();
                parameters.Add("game_type", "pvp");
                parameters.Add("result", "lose");
                parameters.Add("game_time", Mathf.RoundToInt((float)value));
                AnalyticsEvent.GameOver(null, parameters);
                break;

            // The non-PvP completion events send game type and result but no game_time.
            case Analytics_GameProgress.quickmatch_complete_win:
                parameters = new Dictionary<string, object>();
                parameters.Add("game_type", "quickmatch");
                parameters.Add("result", "win");
                AnalyticsEvent.GameOver(null, parameters);
                break;

            case Analytics_GameProgress.quickmatch_complete_lose:
                parameters = new Dictionary<string, object>();
                parameters.Add("game_type", "quickmatch");
                parameters.Add("result", "lose");
                AnalyticsEvent.GameOver(null, parameters);
                break;

            case Analytics_GameProgress.siegemode_complete_win:
                parameters = new Dictionary<string, object>();
                parameters.Add("game_type", "rankmatch");
                parameters.Add("result", "win");
                AnalyticsEvent.GameOver(null, parameters);
                break;

            case Analytics_GameProgress.siegemode_complete_lose:
                parameters = new Dictionary<string, object>();
                parameters.Add("game_type", "rankmatch");
                parameters.Add("result", "lose");
                AnalyticsEvent.GameOver(null, parameters);
                break;

            case Analytics_GameProgress.pve_complete_win:
                parameters = new Dictionary<string, object>();
                parameters.Add("game_type", "pve");
                parameters.Add("result", "win");
                AnalyticsEvent.GameOver(null, parameters);
                break;

            case Analytics_GameProgress.pve_complete_lose:
                parameters = new Dictionary<string, object>();
                parameters.Add("game_type", "pve");
                parameters.Add("result", "lose");
                AnalyticsEvent.GameOver(null, parameters);
                break;

            case Analytics_GameProgress.pvp_wait:
                // Expects the int seconds that StopPvPWaiting passes.
                parameters = new Dictionary<string, object> { 
                    { "pvp_wait_time", (int) value }
                };
                AnalyticsEvent.Custom("pvp_wait", parameters);
                break;
        }
    }

    /// <summary>
    /// Returns silently when the Facebook SDK is not yet initialised, so the event is dropped
    /// rather than queued. Unlike the other Facebook methods, the ID arrives as a string here.
    /// </summary>
    public void RegisterGame(string masterID)
    {
        if (!FB.IsInitialized)
            return;
        Dictionary<string, object> parameters = new Dictionary<string, object> {
            { 
                "GameID",
                masterID
            }
        };
        // The value 1 counts the registration as a single occurrence.
        FB.LogAppEvent("Registration", 1f, parameters);
    }

    public void TutorialComplete(int masterID)
    {
        if (!FB.IsInitialized)
            return;
        // The Facebook event has the same shape as RegisterGame, with an int ID.
        Dictionary<string, object> parameters = new Dictionary<string, object> {
            { 
                "GameID",
                masterID
            }
        };
        FB.LogAppEvent("TutorialComplete", 1f, parameters);
    }

    /// <summary>
    /// The span is sent twice: as the event's numeric value, cast to float, and as the double
    /// "Time" parameter. A stay of 2 min 30 s gives 150 for both.
    /// </summary>
    public void LogStayTime(int masterID, TimeSpan span)
    {
        if (!FB.IsInitialized)
            return;
        Dictionary<string, object> parameters = new Dictionary<string, object> {
            { 
                "GameID",
                masterID
            },
            { 
                "Time",
                span.TotalSeconds
            }
        };
        FB.LogAppEvent("LoginStayTime", (float)span.TotalSeconds, parameters);
    }

    /// <summary>
    /// value is a string item type in every handled case. value1 is an item id for store clicks and
    /// acquisitions, but a spent amount for the spend cases. value2 is a string for the click and
    /// acquire cases.
    /// </summary>
    public void MonetizationAnalytics(Analytics_Monetization type, object value, int value1 = -1, object value2 = null)
    {
        switch (type)
        {
            case Analytics_Monetization.store_opened_premium:
                Dictionary<string, object> parameters = new Dictionary<string, object> {
            { 
                "store_item_type",
                (string) value
            }
        };
                AnalyticsEvent.StoreOpened(StoreType.Premium, parameters);
                break;

            case Analytics_Monetization.store_opened_soft:

                parameters = new Dictionary<string, object>();
                parameters.Add("store_item_type", (string)value);
                AnalyticsEvent.StoreOpened(StoreType.Soft, parameters);
                break;

            case Analytics_Monetization.store_item_click_premium:
                parameters = new Dictionary<string, object>();
                parameters.Add("store_item_type", (string)value);
                // value1 becomes the item id as text, and value2 the item name.
                AnalyticsEvent.StoreItemClick(StoreType.Premium, value1.ToString(), (string)value2, parameters);
                break;

            case Analytics_Monetization.store_item_click_soft:
                parameters = new Dictionary<string, object>();
                parameters.Add("store_item_type", (string)value);
                AnalyticsEvent.StoreItemClick(StoreType.Soft, value1.ToString(), (string)value2, parameters);
                break;

            case Analytics_Monetization.item_acquired_premium:
                // value1 must identify a store item that has at least one entry in items, because
                // the amount is read from items[0]. value2 becomes the transaction context, value1
                // the item id and value the item type. Level, transaction id and extra data are
                // left null.
                AnalyticsEvent.ItemAcquired(AcquisitionType.Premium, (string)value2, (float)GarrisonSingleton<StoreItemManager>.Instance.GetStoreItemById(value1).items[0].quantity, value1.ToString(), (string)value, null, null, null);
                break;

            case Analytics_Monetization.item_acquired_soft:
                AnalyticsEvent.ItemAcquired(AcquisitionType.Soft, (string)value2, (float)GarrisonSingleton<StoreItemManager>.Instance.GetStoreItemById(value1).items[0].quantity, value1.ToString(), (string)value, null, null, null);
                break;

            case Analytics_Monetization.item_spent_premium:
                parameters = new Dictionary<string, object>();
                parameters.Add("spend_type", "premium");
                parameters.Add("spend_item_type", (string)value);
                // Here value1 is the amount spent; it is reported as an int, not converted to
                // text.
                parameters.Add("spend_amount", value1);
                AnalyticsEvent.Custom("spend_item", parameters);
                break;

            case Analytics_Monetization.item_spent_soft:
                parameters = new Dictionary<string, object>();
                parameters.Add("spend_type", "soft");
                parameters.Add("spend_item_type", (string)value);
                parameters.Add("spend_amount", value1);
                AnalyticsEvent.Custom("spend_item", parameters);
                break;

            case Analytics_Monetization.iap_transaction:
                break;
        }
    }

    /// <summary>
    /// Only screen_visit is reported, and value must be the screen name as a string.
    /// </summary>
    public void ApplicationNavigationAnalytics(Analytics_ApplicationNavigation type, object value)
    {
        if (type != Analytics_ApplicationNavigation.screen_visit)
        {
            return;
        }
        AnalyticsEvent.ScreenVisit((string)value);
    }

    public void EngagementAnalytics(Analytics_Engagement type, object value = null, object value1 = null)
    {
        switch (type)
        {
            case Analytics_Engagement.add_friend_request:
                // The friend type is fixed at "request" whatever is passed in.
                Dictionary<string, object> parameters = new Dictionary<string, object> {
            { 
                "add_friend_type",
                "request"
            }
        };
                AnalyticsEvent.Custom("add_friend", parameters);
                break;

            case Analytics_Engagement.click_create_guild:
                // The guild events carry no parameters, only the event name.
                AnalyticsEvent.Custom("click_create_guild", null);
                break;

            case Analytics_Engagement.create_guild_success:
                AnalyticsEvent.Custom("create_guild_success", null);
                break;

            case Analytics_Engagement.join_guild:
                AnalyticsEvent.Custom("join_guild", null);
                break;
        }
    }

    /// <summary>
    /// Selects the event for ApplicationNavigationAnalytics.
    /// </summary>
    public enum Analytics_ApplicationNavigation
    {
        screen_visit
    }

    /// <summary>
    /// Selects the event for EngagementAnalytics; only the friend request and guild members are
    /// reported there.
    /// </summary>
    public enum Analytics_Engagement
    {
        chat_msg_sent,
        achievement_step,
        achievement_unlocked,
        quest_unlocked,
        add_friend_request,
        add_friend_accept,
        add_friend_decline,
        join_guild,
        click_create_guild,
        create_guild_success
    }

    /// <summary>
    /// Each member is handled by GameProgressAnalytics, with start, quit and win/lose events for
    /// each of the four modes.
    /// </summary>
    public enum Analytics_GameProgress
    {
        pvp_wait,
        pvp_start,
        pvp_quit,
        pvp_complete_win,
        pvp_complete_lose,
        quickmatch_start,
        quickmatch_quit,
        quickmatch_complete_win,
        quickmatch_complete_lose,
        siegemode_start,
        siegemode_quit,
        siegemode_complete_win,
        siegemode_complete_lose,
        pve_start,
        pve_quit,
        pve_complete_win,
        pve_complete_lose,
        player_level_up
    }

    /// <summary>
    /// Selects the event for MonetizationAnalytics, where store_item_sucpurchase_* and
    /// iap_transaction produce no event.
    /// </summary>
    public enum Analytics_Monetization
    {
        store_opened_premium,
        store_opened_soft,
        store_item_click_premium,
        store_item_click_soft,
        store_item_sucpurchase_premium,
        store_item_sucpurchase_soft,
        iap_transaction,
        item_acquired_premium,
        item_acquired_soft,
        item_spent_premium,
        item_spent_soft
    }

    /// <summary>
    /// Selects the event for OnboardingAnalytics; tutorial_ui_stepsleft and tutorial_ui_click have
    /// no case there.
    /// </summary>
    public enum Analytics_Onboarding
    {
        tutorial_combat_start,
        tutorial_combat_step,
        tutorial_combat_skip,
        tutorial_combat_complete,
        tutorial_ui_stepsleft,
        tutorial_ui_complete,
        tutorial_ui_click
    }
}
