using System;
using System.Collections.Generic;
using UnityEngine;

namespace FensaRo.Garrison.Combat
{
    /// <summary>
    /// A path of a map config: its id and its waypoints, listed from team 1's side to team 2's.
    /// </summary>
    [Serializable]
    public class PathAtrribute
    {
        public int id;

        public List<Vector3> points = new List<Vector3>();
    }
}
