/*
 * Physics layer lookups resolved once. The static fields hold layer indices from
 * LayerMask.NameToLayer, and the shared Masks instance holds bitmasks from LayerMask.GetMask for
 * raycasts and overlap queries.
 */
using UnityEngine;

namespace FensaRo.Garrison.Common
{
    public class LayerConst
    {
        /// <summary>
        /// NameToLayer returns -1 for a layer name that is not defined in the project's layer
        /// settings.
        /// </summary>
        public static readonly int Terrain = LayerMask.NameToLayer("Terrain");
        public static readonly int Troops = LayerMask.NameToLayer("Troops");
        public static readonly int Sensor = LayerMask.NameToLayer("Sensor");
        public static readonly int SpawnArea = LayerMask.NameToLayer("SpawnArea");
        public static readonly int Environment = LayerMask.NameToLayer("Environment");
        public static readonly int PathNode = LayerMask.NameToLayer("PathNode");
        public static readonly int FormationArea = LayerMask.NameToLayer("FormationArea");

        public static LayerMasks Masks = new LayerMasks();
        public class LayerMasks
        {
            public int Terrain = LayerMask.GetMask("Terrain");
            public int Troops = LayerMask.GetMask("Troops");            
            public int SpawnArea = LayerMask.GetMask("SpawnArea");
            public int PathNode = LayerMask.GetMask("PathNode");  
            /// <summary>
            /// Obstacles and TroopAndObstacles each combine several layers into one mask, so a
            /// single query can hit environment and water colliders together.
            /// </summary>
            public int Obstacles = LayerMask.GetMask("Environment", "Water");
            public int FormationArea = LayerMask.GetMask("FormationArea");   
            public int TroopAndObstacles = LayerMask.GetMask("Troops", "Environment", "Water");   
        }        
    }
}
