using System.Collections.Generic;
using FensaRo.Garrison.Combat;
using UnityEngine;

namespace FensaRo.Garrison.Common
{
    /// <summary>
    /// One waypoint of a path for one team's troops; next lists the waypoints that follow it.
    /// </summary>
    public class PathNode : MonoBehaviour
    {
        public List<PathNode> next = new List<PathNode>();

        public int teamId;

        public Path path;

        public PathNodeType nodeType = PathNodeType.Normal;

        public Vector3 Position
        {
            get { return transform.position; }
        }
    }
}
