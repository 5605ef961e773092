/*
 * Serializable reward records. RewardInfo ties a reward table element, its reward type and group
 * type to the list of items granted, each an ItemData with quantity, and RewardData pairs that
 * info with a status.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using static FensaRo.Garrison.Utils.MySqlSerialization;

namespace FensaRo.Garrison.Common
{
        [Serializable]
        public class RewardInfo
        {
            public Info_RewardElement element;
            public RewardType rewardType;
            public RewardGroupType rewardGroupType;
            public List<ItemData> rewards;
        }

        [Serializable]
        public class RewardData
        {
            public RewardInfo info;
            public RewardStatus status;
        }

        /// <summary>
        /// TimedRewardInfo keeps the timed table element next to the single item, quantity and
        /// limit given by its TimedData.
        /// </summary>
        [Serializable]
        public class TimedRewardInfo
        {
            public Info_TimedTable element;
            public TimedData timedData;
        }

        [Serializable]
        public class TimedData
        {
            public ItemInfo info;
            public int quantity;
            public int limit;
        }
}
