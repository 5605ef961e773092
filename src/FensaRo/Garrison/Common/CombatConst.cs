using UnityEngine;
using static FensaRo.Garrison.Utils.MySqlSerialization;

namespace FensaRo.Garrison.Common
{
    /// <summary>
    /// Combat tuning values, plus the prefab names and Resources paths the combat scene loads.
    /// </summary>
    public class CombatConst
    {
        public const int CAMPAIGN_NPC_TEAMID                    = 0;

        /// <summary>
        /// The span is the total, so a target up to 90 degrees to either side of the facing
        /// direction falls inside it.
        /// </summary>
        public const float TROOP_ATTACK_CONE_RANGE              = 180f; // Total span in degrees for cone shaped range attack
        public const float TROOP_ATTACK_RANGE_HEIGHT            = 20f;  // canvas height for cone shaped range attack

        public const float TROOP_AI_UPDATE_INTERVAL             = 0.1f; // interval for checking next move destination
        public const float TROOP_AI_DESTINATION_VALIDATION_CHECK_RADIUS = 2f;   // radius of spherecast for checking if next detination is blocked by an obstacle
        public const float TROOP_AI_DESTINATION_VALIDATION_CHECK_HEIGHT = 50f;    // raise the shooting height of spherecast for checking if next detination is blocked by an obstacle
        public const float TROOP_AI_DESTINATION_VALIDATION_CHECK_LENGTH = 100f;   // length of spherecast for checking if next detination is blocked by an obstacle
        public const float INPUT_IGNORE_DRAG_THRESHOLD          = 10f;
        public const float INPUT_IGNORE_TROOP_MOVE_THRESHOLD    = 1.5f;   // pixel radius where warriors (or soldiers) won't move even if tap position is at one of their positions

        /// <summary>
        /// Sentinel meaning "no position". It is static readonly rather than const because C# only
        /// allows const for built-in types, not Vector3.
        /// </summary>
        public static readonly Vector3 INVALID_VECTOR3 = new Vector3(-9999, -9999, -9999);
        public const float TROOP_GOTO_WAYPOINT_OFFSET           = 1.0f;
        public const float TROOP_GOTO_ENEMY_OFFSET              = 2.0f;
        public const float TROOP_ARRIVE_DEST_OFFSET             = 1.5f;
        public const float TROOP_DISAPPEAR_DELAY                = 3f;   // time after castle died before any troop in scene disappears
        public const float FORMATION_TROOP_COLLIDER_CENTER_HEIGHT = 1.5f;
        public const float FORMATION_TROOP_COLLIDER_RADIUS      = 1.5f;
        public const float FORMATION_TROOP_COLLIDER_HEIGHT      = 4.5f;
        public const float OBSTACLE_AVOID_DISTANCE_ATTACK        = 6f;  // distance from obstacle center for attacking form
        public const float OBSTACLE_AVOID_DISTANCE_MARCH        = 3f;   // distance from obstacle center for march form
        public const float AVOID_AI_DETECTION_OFFSET            = 1.5f; // y-axis offset used to extend detection shooting height
        // extend offset and/or increase object detection radius when detection_radius + ignore_distance_threshold gets larger
        // it normalizes detection for obstacles that are near target location
        public const float AVOID_AI_DETECTION_OFFSET_INCREMENT  = 0.5f;
        public const float AVOID_AI_DETECTION_MAX_ITERATION     = 2;
        public const float AVOID_AI_DETECTION_RADIUS            = 1f; // radius of object detection wedge
        public const float AVOID_AI_ARRIVE_DESTINATION_OFFSET   = .1f; // offset added to detection when arriving destination
        public const float AVOID_AI_OBSTACLE_AROUND_RADIUS      = 5f;   // radius of object detection around a corner obstacle

        /// <summary>
        /// NPC network IDs count from this value; changing it shifts every NPC ID.
        /// </summary>
        public const int NPC_NETWORKID_START                    = 10000;

        public static class PrefabName
        {
            public static class CONFIG
            {
                /// <summary>
                /// This is only a prefix; the full config name is formed by appending to it.
                /// </summary>
                public const string CAMPAIGN_CONFIG = "campaign_config_";
            }
            public static class MAP
            {
                public const string MAP_PVP                         = "map_pvp";
                public const string MAP_QUICKMATCH                  = "map_quickmatch";

            }
            public static class TROOP
            {
                /// <summary>
                /// Troop prefab names are upper case whatever the casing of the field name. Lookups
                /// must use the values exactly as written.
                /// </summary>
                public const string Castle                          = "CASTLE";
                public const string ResPoint                        = "RESOURCEPOINT";
                public const string FootSoldier                     = "FOOTSOLDIER";
                public const string DEFENSETOWER                    = "DEFENSETOWER";
                public const string WARRIOR                         = "WARRIOR";
                public const string GLADIATOR                       = "GLADIATOR";
                public const string HUNTER                          = "HUNTER";
                public const string MAGE                            = "MAGE";
                public const string PRIEST                          = "PRIEST";
            }
            public static class UI
            {
                public const string FormationIndicator              = "FormationIndicator";
                public const string QMFormationGrid                 = "FormationGrid";
            }
        }

        public static class PrefabPath
        {
            public const string PVPMapView                          = "Prefabs/Combat/CombatMap1vs1";
            public const string QuickMatchMapView                   = "Prefabs/Combat/QuickMatchMap";
            public const string SpawnCursor                         = "Prefabs/Combat/SpawnCursor";
            public const string DirectionCursor                     = "Prefabs/Combat/DirectionCursor";
            public const string MarchCursor                         = "Prefabs/Combat/MarchCursor";
            public const string QMFormationRange                    = "Prefabs/Combat/QMFormationRange";     

            public static class SKILLS
            {
                public const string Statue                          = "Prefabs/Combat/Skills/Statue";
                public const string CommonDeath                     = "Prefabs/Combat/Skills/CommonDeath";
                public const string SpawnFootSoldier                = "Prefabs/Combat/Skills/SpawnFootSoldier";                
            }

            public static class UI
            {
                public const string WaitForOpponent                 = "Prefabs/Combat/UI/WaitForOpponent";                 
                public const string SettingsMenu                    = "Prefabs/Combat/UI/SettingsMenu";
                public const string PauseMenu                       = "Prefabs/Combat/UI/PauseMenu";                 
                public const string MatchEndMenu                    = "Prefabs/Combat/UI/MatchEndMenu";
                public const string StatsView                       = "Prefabs/Combat/UI/CombatStatsView";

                public const string CombatView                      = "Prefabs/Combat/UI/CombatView";
                /// <summary>
                /// Unlike their siblings, these two are bare names, not paths under
                /// Prefabs/Combat/UI.
                /// </summary>
                public const string MarchIndicator                  = "MarchIndicator";
                public const string UnitUI                          = "UnitUI";
                public const string UnitUI_Castle                   = "Prefabs/Combat/UI/UnitUI_Castle";
                public const string FormationMenu                   = "Prefabs/Combat/UI/FormationMenu";
                public const string FormationChecker                = "Prefabs/Combat/UI/FormationChecker";
            }
        }
    }    


}
