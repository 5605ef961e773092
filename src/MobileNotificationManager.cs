/*
 * Schedules local Android notifications for when the game is paused: full energy, a timed chest
 * filling up and the next daily login. Init registers the channel with id "1" that
 * SendNotification posts to, so it is meant to run first. FetchGameNoitifications builds the list
 * from the timed-reward, profile and localisation singletons, and SendGamePauseNoitfications posts
 * each item. SendNotification returns without posting when push notifications are turned off in
 * settings.
 */
#pragma warning disable 0168 // variable declared but not used.
#pragma warning disable 0219 // variable assigned but not used.
#pragma warning disable 0414 // private field assigned but not used.

using System;
using System.Collections.Generic;
using UnityEngine;
using Unity.Notifications.Android;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Manager;
using static FensaRo.Garrison.Utils.MySqlSerialization;

public class MobileNotificationManager: UnitySingleton<MobileNotificationManager>
{
    AndroidNotificationChannel androidChannel;

    public void Init()
    {
        // The id "1" must match the channel id used in SendNotification.
        androidChannel = new AndroidNotificationChannel()
        {
            Id = "1",
            Name = "Default Channel",
            Importance = Importance.High,
            Description = "Generic notifications"
        };

        AndroidNotificationCenter.RegisterNotificationChannel(androidChannel);
    }

    public void SendNotification(string title, string desc, int fireSeconds, string icon="")
    {
        // This check runs on every notification, so turning push off suppresses all of them.
        if (!GarrisonSingleton<GameSettingsManager>.Instance.Settings.PushNotificationEnabled)
        {
            return;
        }
        int id = AndroidNotificationCenter.SendNotification(new AndroidNotification()
        {
            Title = title,
            Text = desc,
            FireTime = System.DateTime.Now.AddSeconds(fireSeconds),
            SmallIcon = icon
        }, "1");
    }

    public List <MobileNoitfication> FetchGameNoitifications()
    {
        List <MobileNoitfication> noitifications = new List<MobileNoitfication>();

        // Fill up Energy
        int energyLimit =  GarrisonSingleton<TimedRewardManager>.Instance.GetTimedRewardByItemId((int) ItemIDRef.ENERGY).timedData.limit;
        // Reads energy from the profile rather than from TimedRewardManager's EnergyCount.
        int energyCount = GarrisonSingleton<ProfileManager>.Instance.Info.energy;
        int energyMissing = energyLimit - energyCount;
        if (energyMissing>0)
        {
            MobileNoitfication noitification = new MobileNoitfication();
            TimedRewardInfo energyTimedInfo = GarrisonSingleton<TimedRewardManager>.Instance.GetTimedRewardByItemId((int) ItemIDRef.ENERGY);
            int energyReplenishTime = energyTimedInfo.element.dur;
            // Counts a full interval for every missing unit: a cap of 20, a count of 15 and 6
            // minutes per unit give 1800 s.
            noitification.fireTime = energyMissing * energyReplenishTime * 60;
            noitification.desc = LOC.TXT("__PUSH_NOTIFICATION_ENERGY_FULL");
            noitification.title = string.Empty;
            noitifications.Add(noitification);
        }
        
        // Timed Chest
        List <TimedRewardInfo> timedBoxes = GarrisonSingleton<TimedRewardManager>.Instance.GetTimedRewardByType(ItemType.TimedItem);
        // Sorting by cap in descending order makes index 1 the timed item with the second-largest
        // cap.
        timedBoxes.Sort((x, y) => y.timedData.limit.CompareTo(x.timedData.limit));
        int [] timedInfo = GarrisonSingleton<TimedRewardManager>.Instance.InfoTimedRewards[timedBoxes[1].element.timedid];
        if (timedInfo[0] < timedBoxes[1].timedData.limit)
        {
            int capDuration = timedBoxes[1].timedData.limit;
            MobileNoitfication noitification = new MobileNoitfication();
            int elapsedSeconds = (int)((DateTime.Now - GarrisonSingleton<TimedRewardManager>.Instance.InfoReceivedTime).TotalSeconds);
            // Remaining units times the interval in seconds, minus time since the status was
            // received: an interval of 60, a cap of 3 and a count of 1 give 7200 s minus the
            // elapsed seconds.
            int timeUntilFull = (timedBoxes[1].element.dur * (capDuration - timedInfo[0]) * 60 - elapsedSeconds);
            // A non-positive time means the chest is already due, so no notification is added.
            if (timeUntilFull > 0)
            {
                noitification.fireTime = timeUntilFull;
                noitification.desc = LOC.TXT("__PUSH_NOTIFICATION_REWARD_CHEST");
                noitification.title = string.Empty;
                noitifications.Add(noitification);
            }
        }

        // Free Chest
        MobileNoitfication noitificationFreeChest = new MobileNoitfication();
        noitificationFreeChest.title = string.Empty;
        noitificationFreeChest.desc = LOC.TXT("__PUSH_NOTIFICATION_DAILY_LOGIN");
        // Seconds left until the next local midnight.
        noitificationFreeChest.fireTime = (int)(DateTime.Today.AddDays(1) - DateTime.Now).TotalSeconds;
        noitifications.Add(noitificationFreeChest);

        return noitifications;
    }

    public void SendGamePauseNoitfications()
    {
        List <MobileNoitfication> noitifications = FetchGameNoitifications();
        foreach (MobileNoitfication noitification in noitifications)
        {
            // The icon comes from the notification item; none of the items built above set it.
            SendNotification(noitification.title, noitification.desc, noitification.fireTime, noitification.icon);
        }
    }

    public void CancelAllNoitification()
    {
        // Clears every notification this app has scheduled or shown.
        AndroidNotificationCenter.CancelAllNotifications();
    }
}
