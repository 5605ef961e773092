/*
 * Serialized data describing one campaign level. CampaignConfig is a ScriptableObject asset that
 * holds the level map, the mini-map sprite, the combat time, the starting resources and resource
 * rate, the enemy unit list, monster ids and paths. It also holds the win and lose condition enums
 * that MapConfigManager turns into condition objects. UnitData is one serializable entry of the
 * enemy list. ConfigTroopData is a serializable troop record that can be filled from a
 * RoomTroopData.
 */
using UnityEngine;
using FensaRo.Garrison.Combat;
using System.Collections.Generic;
using static FensaRo.Garrison.Utils.MySqlSerialization;
using FensaRo.Garrison.Data;

namespace FensaRo.Garrison.Campaign
{
    public class CampaignConfig : ScriptableObject
    {
        [Header("Campaign Level Id")]
        public int CampaignLevelId;

        [Header("Level Map")]
        public GameObject Map;

        public bool RunTimeLoadMap = true;

        [Header("Mini Map Texture")]
        public Sprite MiniMap;

        [Header("Combat Time")]
        public int CombatTime = 120;

        public int startResource;

        public int resourceRate;

        public bool EnableTroopRespawn = true;

        [Header("Enemy troop data list")]
        public List<UnitData> npcDataList = new List<UnitData>();

        public List<WinCondition> WinConditions = new List<WinCondition>();

        public List<LoseCondition> LoseConditions = new List<LoseCondition>();

        public List<int> monsterIds = new List<int>();

        public List<PathAtrribute> paths;
    }
    [System.Serializable]
    public class UnitData
    {
        public ItemIDRef type;
        public int level;
        public string abilities;
        public Vector3 position;
        public int id = 0;
        public int patrolPath = -1;
    }
    [System.Serializable]
    public class ConfigTroopData
    {
        public int ItemID;
        public float HitPoints;
        public string RunesEquipped;
        public string Skills;
        public int Level;
        public string FragsEquipped;

        /// <summary>
        /// Overwrites every field of this record with the matching field of data; Level goes
        /// through an explicit int cast.
        /// </summary>
        public void CloneRoomTroopData(RoomTroopData data)
        {
            ItemID = data.ItemID;
            HitPoints = data.HitPoints;
            RunesEquipped = data.RunesEquipped;
            Skills = data.Skills;
            Level = (int)data.Level;
            FragsEquipped = data.FragsEquipped;
        }
    }
}
