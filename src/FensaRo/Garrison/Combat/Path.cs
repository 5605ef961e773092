using System.Collections.Generic;
using FensaRo.Garrison.Common;
using UnityEngine;

namespace FensaRo.Garrison.Combat
{
    /// <summary>
    /// A lane troops march along. Each team has its own chain of nodes under the path: team 1
    /// walks the points in order, team 2 and the computer's team 0 walk them backwards.
    /// </summary>
    public class Path : MonoBehaviour
    {
        public int ID;

        private static readonly int[] TEAMS = { 0, 1, 2 };

        /// <summary>
        /// Builds a path object with one node chain per team from a map config entry.
        /// </summary>
        public static Path CreatePath(PathAtrribute data)
        {
            GameObject go = new GameObject("Path_" + data.id);
            Path path = go.AddComponent<Path>();
            path.ID = data.id;
            foreach (int team in TEAMS)
            {
                PathNode previous = null;
                int count = data.points.Count;
                for (int i = 0; i < count; i++)
                {
                    Vector3 point = team == 1 ? data.points[i] : data.points[count - 1 - i];
                    GameObject nodeGo = new GameObject(string.Format("Node_team{0}_{1}", team, i));
                    nodeGo.layer = LayerConst.PathNode;
                    nodeGo.AddComponent<SphereCollider>();
                    nodeGo.transform.SetParent(go.transform, false);
                    nodeGo.transform.position = point;
                    PathNode node = nodeGo.AddComponent<PathNode>();
                    node.teamId = team;
                    node.path = path;
                    node.nodeType = i == 0 ? PathNodeType.StartPoint : (i == count - 1 ? PathNodeType.EndPoint : PathNodeType.Normal);
                    if (previous != null)
                        previous.next.Add(node);
                    previous = node;
                }
            }
            return path;
        }

        /// <summary>
        /// The nodes a team's troop walks from the entry node to the end of its chain, the entry
        /// included. Null when the entry is not one of this team's nodes of this path.
        /// </summary>
        public List<PathNode> GetPath(int teamId, PathNode entryNode)
        {
            if (entryNode == null || entryNode.path != this || entryNode.teamId != teamId)
                return null;
            List<PathNode> result = new List<PathNode>();
            PathNode node = entryNode;
            while (node != null && !result.Contains(node))
            {
                result.Add(node);
                node = node.next.Count > 0 ? node.next[0] : null;
            }
            return result;
        }
    }
}
