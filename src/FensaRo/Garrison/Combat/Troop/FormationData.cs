/*
 * Serializable record of troop positions by troop type, kept as two parallel lists that
 * JsonUtility writes out together with MasterId.
 */
using UnityEngine;
using System.Collections.Generic;

namespace FensaRo.Garrison.Combat.Troop
{
    [System.Serializable]
    public class FormationData
    {
        public int MasterId;
        [SerializeField]
        private List<int> troopTypeList = new List<int>();
        [SerializeField]
        private List<Vector3> troopPosList = new List<Vector3>();

        public void Flush()
        {
            troopTypeList.Clear();
            troopPosList.Clear();
        }

        public void SaveTroopPosition(int troopType, Vector3 troopPosition)
        {
            troopTypeList.Add(troopType);
            troopPosList.Add(troopPosition);

            // Compares first occurrences, so a repeated type or position logs the error while the
            // entry is still added; e.g. saving (3, A) then (5, A) gives indices 1 and 0.
            if (troopTypeList.IndexOf(troopType) != troopPosList.IndexOf(troopPosition))
                Debug.LogError("The index of troopType and troopPosition should be matched");
        }

        public Vector3 LoadTroopPosition(int troopType)
        {
            Vector3 newPos = Common.CombatConst.INVALID_VECTOR3;
            int index = -1;

            // Returns the first saved position for the type, or INVALID_VECTOR3 when the type was
            // never saved.
            if (troopTypeList.Contains(troopType))
                index = troopTypeList.IndexOf(troopType);

            if (index == -1)
                return newPos;

            newPos = troopPosList[index];
            return newPos;
        }

        public string SaveToString()
        {
            return JsonUtility.ToJson(this);
        }
    }
}
