/*
 * Keeps the timed-reward table loaded from a data file and tracks the player's energy, which
 * refills one unit per reward interval up to a cap. Create stores the server-sent per-reward
 * status and its receipt time before loading, because Load ends in InitEnergy, which reads both.
 * UpdateTimedRewardStatus rewrites that status in place. ConsumeEnergy and UpdateEnergy share the
 * energy count, the refill start time and a changed flag, so the first UpdateEnergy call after any
 * change reports true.
 */
#pragma warning disable 0168 // variable declared but not used.
#pragma warning disable 0219 // variable assigned but not used.
#pragma warning disable 0414 // private field assigned but not used.

using System;
using System.Collections.Generic;
using System.IO;
using FensaRo.Garrison.Common;
using static FensaRo.Garrison.Utils.MySqlSerialization;
using UnityEngine;
using FensaRo.Utils;

namespace FensaRo.Garrison.Manager
{
    public class TimedRewardManager : GarrisonSingleton<TimedRewardManager>
    {
        /// <summary>
        /// Maps a timed reward id to an int array: slot 0 holds a count and slot 1 a seconds value.
        /// </summary>
        public Dictionary <int, int[]> InfoTimedRewards {get; set;}
        public DateTime InfoReceivedTime {get; set;}

        /// <summary>
        /// One entry per table row, in file order; rows without item data are kept too.
        /// </summary>
        List <TimedRewardInfo> m_timedRewards = new List<TimedRewardInfo>();
        /// <summary>
        /// Point from which the current refill interval is measured.
        /// </summary>
        DateTime m_energyInitTime;
        TimedRewardInfo m_energyRewardInfo;
        int m_energyRewardDuration;
        int m_energyRewardLimit;
        /// <summary>
        /// Set whenever the energy count is reset from outside the timer, so UpdateEnergy reports
        /// the change once.
        /// </summary>
        bool m_energyUpdated = true;

        public int EnergyCount {get; set;}

        public static TimedRewardManager Create(string path, Dictionary <int, int[]> userTimedRewardInfo, DateTime infoReceivedTime)
        {
            // The status fields are set before Load because InitEnergy, called at the end of Load,
            // reads them.
            _this = new TimedRewardManager();
            _this.InfoTimedRewards = userTimedRewardInfo;
            _this.InfoReceivedTime = infoReceivedTime;

            // On failure the singleton is cleared, so the instance stays null rather than
            // half-built.
            if (!_this.Load(path))
            {
                Debug.LogError("Failed to initialize TimedRewardManager");
                _this = null;
                return null;
            }

            return _this;
        }

        bool Load(string path)
        {
            if (!File.Exists(path))
            {
                Debug.LogErrorFormat("Can't find data. Path '{0}'", path);
                return false;
            }

            try
            {
                // With the encryption setting on, the file is read as bytes and decompressed;
                // otherwise it is read as plain text.
                string text = GameSettings.Instance.UseEncryption ? NMCompress.Decompress(File.ReadAllBytes(path)) : File.ReadAllText(path);
                Info_TimedTable[] infoArray = JsonHelper.FromJson<Info_TimedTable>(text);
                // If anything throws partway through, rows already added stay in the list, but
                // Load still returns false.
                foreach (Info_TimedTable timedReward in infoArray)
                {
                    TimedRewardInfo timedRewardInfo = new TimedRewardInfo {
                        element = timedReward
                    };
                    PopulateTimedData(timedRewardInfo, timedReward);
                    m_timedRewards.Add(timedRewardInfo);
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("Failed to load info_timed.json: " + ex.Message);
                return false;
            }

            // Runs outside the try block, so an exception here is not caught by the handler above.
            InitEnergy();

            return true;
        }

        private void PopulateTimedData(TimedRewardInfo timedRewardInfo, Info_TimedTable timedReward)
        {
            int acquireItemId = 0;
            int acquireItemQuantity = 0;
            int uplimitQuantity = 0;

            acquireItemId = timedReward.acquireid;
            acquireItemQuantity = timedReward.acquirequt;
            uplimitQuantity = timedReward.uplimit;

            // Item data is attached only when the item id, quantity and cap are all nonzero;
            // otherwise timedData keeps its default.
            if (acquireItemId != 0 && acquireItemQuantity != 0 && uplimitQuantity != 0)
            {
                ItemInfo itemInfo = ItemManager.Instance.GetItemById(acquireItemId);
                // An unknown item only logs a warning; the row is still added to the list without
                // item data.
                if (itemInfo == null)
                {
                    Debug.LogWarning("Timed Reward ItemId: " + acquireItemId + " not found in ItemManager (info_itemtable.json)!");
                    return;
                }

                TimedData timedData = new TimedData {
                    info = itemInfo,
                    quantity = acquireItemQuantity,
                    limit = uplimitQuantity
                };
                timedRewardInfo.timedData = timedData;
            }
        }

        public void UpdateTimedRewardStatus(int timedRewardID, int count, int remainTime)
        {
            if (!InfoTimedRewards.ContainsKey(timedRewardID))
            {
                Debug.LogWarning("Can not find stats of this timed reward with ID " + timedRewardID.ToString());
                return;
            }

            // Writes into the existing array, so anyone holding that array sees the new values.
            InfoTimedRewards[timedRewardID][0] = count;
            InfoTimedRewards[timedRewardID][1] = remainTime;

            // Resetting the receipt time makes later elapsed-time calculations start from this
            // update.
            InfoReceivedTime = DateTime.Now;
        }

        /// <summary>
        /// Returns the internal list itself, so changes made by callers change this manager's data.
        /// </summary>
        public List <TimedRewardInfo> GetTimedRewards()
        {
            return m_timedRewards;
        }

        public TimedRewardInfo GetTimedRewardById(int id)
        {
            return m_timedRewards.Find(o => o.element.timedid == id);
        }

        /// <summary>
        /// Find returns the first match in file order.
        /// </summary>
        public TimedRewardInfo GetTimedRewardByItemId(int itemId)
        {
            return m_timedRewards.Find(o => o.timedData.info.element.itemid == itemId);
        }

        public List <TimedRewardInfo> GetTimedRewardsByDuration(int duration)
        {
            return m_timedRewards.FindAll(o => o.element.dur == duration);
        }

        public List <TimedRewardInfo> GetTimedRewardByType(ItemType type)
        {
            return m_timedRewards.FindAll(o => o.timedData.info.itemType == type);
        }

        public void InitEnergy()
        {
            m_energyRewardInfo = GetTimedRewardByItemId((int)ItemIDRef.ENERGY);
            m_energyRewardDuration = m_energyRewardInfo.element.dur;
            m_energyRewardLimit = m_energyRewardInfo.timedData.limit;

            // Assumes the status dictionary has an entry for the energy reward's id.
            int[] timedInfo = InfoTimedRewards[m_energyRewardInfo.element.timedid];
            if (timedInfo.Length < 2)
            {
                Debug.LogError("Energy timed reward info is not complete!");
                return;
            }
            EnergyCount = (int)timedInfo[0];
            int timeElapsed = timedInfo[1];
            // The start is moved back by one full interval minus slot 1, so the next unit arrives
            // slot 1 seconds after receipt: with a 5-minute interval and 120, the start is 180 s
            // before receipt.
            m_energyInitTime = InfoReceivedTime.Subtract(new TimeSpan(0, 0, m_energyRewardDuration * 60 - timeElapsed));
            
            m_energyUpdated = true;
        }

        public void ConsumeEnergy(int count)
        {
            // At the cap no time accumulates, so spending from a full bar restarts the refill
            // interval now.
            if (EnergyCount >= m_energyRewardLimit)
            {
                m_energyInitTime = DateTime.Now;
            }
            if (count > 0)
            {
                SDKManager.Instance.UnityAnalyticsSDK.MonetizationAnalytics(UnityAnalyticsHelper.Analytics_Monetization.item_spent_soft, "Energy", count, null);
            }
            EnergyCount -= count;
            // Spending more than is held leaves the count at 0, never negative.
            EnergyCount = Mathf.Max(EnergyCount, 0);

            m_energyUpdated = true;
        }

        public bool UpdateEnergy()
        {
            // Reports a pending change once and skips the refill check on that call.
            if (m_energyUpdated)
            {
                m_energyUpdated = false;
                return true;
            }

            // Full energy gains nothing, and the start time is left alone.
            if (EnergyCount >= m_energyRewardLimit) return false;

            int elapsedSeconds = (int)((DateTime.Now - m_energyInitTime).TotalSeconds);
            // Only whole intervals count: with a 5-minute interval and 700 s elapsed, 2 units are
            // added.
            int newCount = EnergyCount + elapsedSeconds / (m_energyRewardDuration * 60);

            // Clamping keeps the count within 0 and the cap however long the player was away.
            newCount = Mathf.Clamp(newCount, 0, m_energyRewardLimit);

            if (newCount != EnergyCount)
            {
                EnergyCount = newCount;
                // The timer restarts at now, so seconds beyond the last whole interval are not
                // carried over.
                m_energyInitTime = DateTime.Now;
                return true;
            }

            return false;
        }
    }
}
