/*
 * Spawns enemy troops once per second when the room is flagged as a match against a robot. On
 * combat start it copies the item IDs from team 2's troop collection. A coroutine then picks one
 * of those IDs at random each second and asks CombatManager to create that troop for team 2. The
 * match-end notification stops the coroutine.
 */
using FensaRo.Garrison.Combat;
using FensaRo.Garrison.Common;
using UnityEngine;

namespace FensaRo.Garrison.Manager
{
    public class RobotManager : MonoBehaviour
    {
        public static RobotManager Instance;
        public TeamManager RobotTeamManager { get; set; }
        System.Collections.Generic.List<int> troopCollection = new System.Collections.Generic.List<int>();
        WaitForSeconds waitForSeconds = new WaitForSeconds(1f);

        private void OnCombatStart(EventInfo obj)
        {
            // A room without the isRobotEnemy variable is treated the same as one where it is
            // false.
            if (!GameRoom.Instance.RoomVar.ContainsKey("isRobotEnemy")) return;
            bool isRobotEnemy = (bool)GameRoom.Instance.RoomVar["isRobotEnemy"].Value;
            if (!isRobotEnemy) return;
            var robotTeam = CombatManager.Instance.GetTeamManagerById(2);
            troopCollection.Clear();
            foreach (var item in robotTeam.TeamTroopCollection)
            {
                troopCollection.Add(item.ItemId);
            }
            // The coroutine is started by name so that OnMatchEnd can stop it using the same name.
            StartCoroutine("AutoGenerateRobot");
        }
        
        private void OnMatchEnd(EventInfo obj)
        {
            StopCoroutine("AutoGenerateRobot");
        }

        System.Collections.IEnumerator AutoGenerateRobot()
        {
            while (true)
            {
                // The wait comes before each spawn, so the first troop appears one second after
                // combat starts.
                yield return waitForSeconds;
                GenerateRobot();
            }
        }

        private void GenerateRobot()
        {
            int robotRngIndex = Random.Range(0, troopCollection.Count);
            int troopId = troopCollection[robotRngIndex];
            // For example, troop 7 gets instance ID 10007, and 7 is also passed on as the troop
            // ID.
            int fakeId = 10000 + troopId;
            int teamId = 2;
            CombatManager.Instance.CreateTroopInstance(false, fakeId, teamId, Vector3.zero, 0, Vector3.one, troopId);
        }

        void Awake()
        {
            // Deactivating here keeps OnEnable from registering listeners, but Instance is still
            // assigned.
            if (!GameSettings.Instance.EnableRobot)
                gameObject.SetActive(false);
            Instance = this;
        }

        void OnEnable()
        {
            Notification.AddListener("COMBAT_START", OnCombatStart);
            Notification.AddListener("CLIENT_MATCH_END", OnMatchEnd);
        }

        void OnDisable()
        {
            Notification.RemoveListener("COMBAT_START", OnCombatStart);
            Notification.RemoveListener("CLIENT_MATCH_END", OnMatchEnd);
        }
    }
}
