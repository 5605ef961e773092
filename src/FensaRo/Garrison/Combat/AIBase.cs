using UnityEngine;
using System.Collections.Generic;
using FensaRo.Garrison.Combat.Troop;
using FensaRo.Garrison.Common;

namespace FensaRo.Garrison.Combat
{
    namespace Troop
    {
        /// <summary>
        /// AIBase
        /// </summary>
        public class AIBase : MonoBehaviour
        {

            /// <summary>
            /// Maps attacker network id to a hate value, written by Attacked.
            /// </summary>
            protected Dictionary<int,int> hateTable = new Dictionary<int, int>();



            /// <summary>
            /// Pause this instance.
            /// </summary>
            public virtual void Pause() { }

            /// <summary>
            /// Resume this instance.
            /// </summary>
            public virtual void Resume() { }

            
            /// <summary>
            /// get the hate table from ai
            /// </summary>
            public Dictionary<int,int> GetHateTable()
            {
                // Returns the live dictionary, so edits by callers change this AI's own table.
                return this.hateTable;
            }

            /// <summary>
            /// determine is attacked by other troop
            /// </summary>
            public bool IsAttacked { get; protected set; }


            /// <summary>
            /// Attacked report while recived damage(not empty)
            /// </summary>
            /// <param name="attackerId">attacker id </param>
            public void Attacked(int attackerId)
            {
                // Set on every hit, even from towers or from ids the unit manager cannot find.
                IsAttacked = true;
                UnitBase target = CombatUnitManager.Instance.GetTroopById(attackerId);
                // Recorde the last attacker
                if (target == null || target is DefenseTowerUnit) return;

                // Each hit resets the value to 120 instead of adding to it, and a repeat attacker
                // keeps a single entry.
                if (hateTable.ContainsKey(attackerId))
                    hateTable[attackerId] = 120;
                else
                    hateTable.Add(attackerId, 120);
            }
        }
    }
}
