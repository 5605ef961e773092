// Stand-in for UnityEngine.Analytics.AnalyticsEvent (Unity Analytics): each standard or custom event is
// written to the console with its parameters; nothing is sent.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine.Analytics
{
    public static class AnalyticsEvent
    {
        /// <summary>
        /// Returns nothing in this stub, unlike Unity's, which returns an AnalyticsResult.
        /// </summary>
        public static void Custom(string eventName, IDictionary<string, object> eventData = null)
        {
            StringBuilder line = new StringBuilder("[Analytics] ").Append(eventName);
            if (eventData != null)
            {
                foreach (KeyValuePair<string, object> p in eventData)
                {
                    line.Append(' ').Append(p.Key).Append('=').Append(p.Value);
                }
            }
            Debug.Log(line.ToString());
        }

        private static IDictionary<string, object> With(IDictionary<string, object> eventData, params object[] pairs)
        {
            Dictionary<string, object> all = new Dictionary<string, object>();
            for (int i = 0; i < pairs.Length; i += 2)
            {
                if (pairs[i + 1] != null)
                {
                    all[(string)pairs[i]] = pairs[i + 1];
                }
            }
            if (eventData != null)
            {
                foreach (KeyValuePair<string, object> p in eventData)
                {
                    all[p.Key] = p.Value;
                }
            }
            return all;
        }

        public static void TutorialStart(string tutorialId)
        {
            Custom("tutorial_start", With(null, "tutorial_id", tutorialId));
        }

        public static void TutorialSkip(string tutorialId)
        {
            Custom("tutorial_skip", With(null, "tutorial_id", tutorialId));
        }

        public static void TutorialStep(int stepIndex, string tutorialId)
        {
            Custom("tutorial_step", With(null, "step_index", stepIndex, "tutorial_id", tutorialId));
        }

        public static void TutorialComplete(string tutorialId)
        {
            Custom("tutorial_complete", With(null, "tutorial_id", tutorialId));
        }

        public static void GameStart(IDictionary<string, object> eventData = null)
        {
            Custom("game_start", eventData);
        }

        public static void GameOver(string levelName = null, IDictionary<string, object> eventData = null)
        {
            Custom("game_over", With(eventData, "level_name", levelName));
        }

        public static void StoreOpened(StoreType storeType, IDictionary<string, object> eventData = null)
        {
            Custom("store_opened", With(eventData, "type", storeType));
        }

        public static void StoreItemClick(StoreType storeType, string itemId, string itemName = null, IDictionary<string, object> eventData = null)
        {
            Custom("store_item_click", With(eventData, "type", storeType, "item_id", itemId, "item_name", itemName));
        }

        public static void ItemAcquired(AcquisitionType currencyType, string transactionContext, float amount, string itemId,
            string itemType = null, string level = null, string transactionId = null, IDictionary<string, object> eventData = null)
        {
            Custom("item_acquired", With(eventData, "currency_type", currencyType, "transaction_context", transactionContext,
                "amount", amount, "item_id", itemId, "item_type", itemType, "level", level, "transaction_id", transactionId));
        }

        public static void ScreenVisit(string screenName)
        {
            Custom("screen_visit", With(null, "screen_name", screenName));
        }
    }
}
