/*
 * Collects the BuildingBehaviour components found on the direct children of BuildingAnchor, on
 * first access, and caches the list. Children without the component are skipped, grandchildren are
 * not searched, and children added after the first access are not picked up.
 */
using FensaRo.Garrison.Common;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace FensaRo.Garrison.World
{
    public class WorldMap : ScreenElement
    {
        public GameObject BuildingAnchor;

        List<BuildingBehaviour> buildings;
        public List<BuildingBehaviour> BuildingBehaviors
        {
            get
            {
                // A null list means no one has read the property yet. BuildingAnchor must be
                // assigned by then.
                if (buildings == null)
                {
                    buildings = new List<BuildingBehaviour>();
                    foreach (Transform child in BuildingAnchor.transform)
                    {
                        BuildingBehaviour building = child.gameObject.GetComponent<BuildingBehaviour>();
                        if (building != null)
                            buildings.Add(building);
                    }
                }
                return buildings;
            }
        }

        void Awake()
        {
        }
    }
}
