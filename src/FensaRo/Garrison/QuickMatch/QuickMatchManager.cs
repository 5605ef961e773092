/*
 * Drives a quick match on top of CombatManager: the formation phase, handing the chosen formation
 * to the server, detecting the end of the match, and leaving or swapping the opponent.
 * OnFormationBegin starts FormationCountDown, and when the countdown runs out it calls
 * OnClickStartCombat, the same path as a manual start. That path sends the formation and ready
 * flag and then runs OnFormationFinished to tear down the grids and formation helpers.
 * InitFormation loads the two formation grids asynchronously, and InitTroopPosByFormation waits
 * for them before placing troops. Troop-destroy notifications start WinLoseCheck, and together
 * with the weekly-siege timer in Update they share the combatFin flag, so the game-over result is
 * reported once.
 */
using FensaRo.Garrison.Combat;
using FensaRo.Garrison.Combat.Troop;
using FensaRo.Garrison.Combat.UI;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Data;
using FensaRo.Garrison.Manager;
using static FensaRo.Garrison.LanvoFen.NMOperation;
using FensaRo.Garrison.QuickMatch.UI;
using static FensaRo.Garrison.Utils.MySqlSerialization;
using FensaRo.Utils;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace FensaRo.Garrison.QuickMatch
{
    public class QuickMatchManager : CombatManager
    {
        /// <summary>
        /// Local team's placement grid; it is set only by the asset-load callback in
        /// FormationGridSwitch, so it stays null until the asset has loaded.
        /// </summary>
        private FormationGrid formationGrid;
        /// <summary>
        /// Second copy of the same grid prefab, with its anchor mirrored in x and tinted red for
        /// the enemy side.
        /// </summary>
        private FormationGrid formationGridEnemy;

        /// <summary>
        /// Assigned in Awake, so it holds the most recently awoken instance and is unset before any
        /// has awoken.
        /// </summary>
        public static QuickMatchManager Instance
        { get; private set; }

        /// <summary>
        /// Set to true by OnClickRefreshOpponent; nothing in this class sets it back to false.
        /// </summary>
        public bool IsRefreshedOpponent
        { get; private set; }

        public void OnClickQuitCombat()
        {
            // Tells the server to close the room before tearing down locally; the request is
            // queued before the local state is cleared.
            var command = UpdateRoomVariables.CreateCommand<UpdateRoomVariables>();
            //close room and end game
            command.Request.AddVariable(new RoomVariable((byte)27, true));
            UnitySingleton<NetworkManager>.Instance.QueryServerEvent(command, true);

            // Stops the formation countdown and any pending WinLoseCheck, so neither can report a
            // result after the player has quit.
            StopAllCoroutines();
            EndCombat();
            UnitySingleton<GameFlow>.Instance.QuitMatch();
        }

        public void OnClickStartCombat()
        {
            // Also stops FormationCountDown, which matters on a manual start so the countdown
            // cannot call this method a second time when it expires.
            StopAllCoroutines();

            var formation = LocalTeam.TeamFormationString();
            var command = UpdatePlayerVariables.CreateCommand<UpdatePlayerVariables>();
            // The formation request is queued before the ready flag below, so the server gets the
            // formation before the player is marked ready.
            command.Request.AddVariable(new PlayerVariable((byte)1, formation));
            UnitySingleton<NetworkManager>.Instance.QueryServerEvent(command, true);

            var combatUI = (QuickMatchUIManager)CombatUIManager.Instance;
            combatUI._FormationMenu.ReadyToStartMatch();
            // Hides the grids and formation helpers before the ready flag goes out.
            OnFormationFinished();
            var cmd = UpdateRoomPlayerVariables.CreateCommand<UpdateRoomPlayerVariables>();
            cmd.Request.AddVariable(new RPVariable((byte)0, true));
            UnitySingleton<NetworkManager>.Instance.QueryServerEvent(cmd, true);
        }

        /// <summary>
        /// The energy cost depends on the match type: STANDARD uses qmcost, DAILY_SIEGE_MATCH uses
        /// rankedcost and WEEKLY_SIEGE_MATCH costs 0. An unknown type logs an error and consumes 0.
        /// </summary>
        private static void ConsumeEnergy()
        {
            int usage = 0;
            switch (UnitySingleton<GameFlow>.Instance._CombatSettings.MatchType)
            {
                case MatchType.STANDARD:
                    usage = GarrisonSingleton<GameSettingsManager>.Instance.Settings.qmcost;
                    break;

                case MatchType.WEEKLY_SIEGE_MATCH:
                    usage = 0;
                    break;

                case MatchType.DAILY_SIEGE_MATCH:
                    usage = GarrisonSingleton<GameSettingsManager>.Instance.Settings.rankedcost;
                    break;

                default:
                    Debug.LogError("Unknown QM MatchType!");
                    break;
            }
            GarrisonSingleton<TimedRewardManager>.Instance.ConsumeEnergy(usage);
        }

        /// <summary>
        /// Swaps the opponent by clearing the current teams and the enemy room player, asking the
        /// server for a new one, and returning to the LOADING stage.
        /// </summary>
        public void OnClickRefreshOpponent()
        {
            IsRefreshedOpponent = true;
            StopAllCoroutines();
            CombatCleanUp();

            var command = InGameAction.CreateCommand<InGameAction>();
            command.Request.QuickMatchNewPlayer = true;
            UnitySingleton<NetworkManager>.Instance.QueryServerEvent(command, true);

            PushNext(CombatStage.LOADING, false);
        }

        private void CombatCleanUp()
        {
            // Lets each team run its own quick-match cleanup before the opponent is removed from
            // the room list.
            foreach (var team in Teams)
            {
                team.QuickMatchCleanUp();
            }
            // Find returns only the first room player whose MasterID differs from the local
            // client's. If there is none, Remove gets null and the list stays as it is.
            var enemy = GameRoom.Instance.CurrentRoomPlayers.Find(x => x.MasterID != UnitySingleton<NetworkManager>.Instance.Client.MasterID);
            GameRoom.Instance.CurrentRoomPlayers.Remove(enemy);
            foreach (var team in teams)
            {
                if (team!=null)
                    team.UnRegisterEvent();
            }
        }

        private void OnTroopDead(EventInfo obj)
        {
            // Index 1 of the notification payload is read as the id of the team that lost the
            // troop; it also indexes Teams below.
            var teamId = obj.Get<int>(1);
            StartCoroutine(WinLoseCheck(teamId));
        }

        /// <summary>
        /// Each destroyed troop starts its own check. Waiting until the end of the frame lets every
        /// death in that frame land before the team state is tested.
        /// </summary>
        private IEnumerator WinLoseCheck(int teamId)
        {
            yield return waitForEndOfFrame;
            // Several checks can be pending after deaths in the same frame. The first one to
            // report sets combatFin and stops the others, so the result is sent once.
            if(combatFin == true)
            {
                yield break;
            }
            if (UnitySingleton<GameFlow>.Instance._CombatSettings.MatchType == MatchType.DAILY_SIEGE_MATCH)
            {
                // In a daily siege the two team ids are judged differently: team 2 is beaten only
                // when it has no defense towers left and all its heroes are dead, which reports a
                // win. Team 1 loses as soon as all its heroes are dead. Any other id is ignored.
                if (teamId == 2)
                {
                    if (Teams[teamId].TeamDefenseTowerCount == 0 && Teams[teamId].AllHeroDead())
                    {
                        StopAllCoroutines();
                        UnitySingleton<NetworkManager>.Instance.offlineEngine.QMGameOver(true);
                        combatFin = true;
                    }
                }
                else if(teamId == 1)
                {
                    if (Teams[teamId].AllHeroDead())
                    {
                        StopAllCoroutines();
                        UnitySingleton<NetworkManager>.Instance.offlineEngine.QMGameOver(false);
                        combatFin = true;
                    }
                }
            }
            else if (Teams[teamId].AllHeroDead())
            {
                // For every other match type, the local player wins when the team whose heroes all
                // died is not the local team.
                bool win = LocalTeam.TeamId == teamId ? false : true;
                StopAllCoroutines();
                UnitySingleton<NetworkManager>.Instance.offlineEngine.QMGameOver(win);
                combatFin = true;
            }
        }

        public override void Awake()
        {
            base.Awake();
            Instance = this;
        }

        public override void OnEnable()
        {
            base.OnEnable();
            // Paired with the removal in OnDisable, so a disabled manager receives no troop
            // deaths.
            Notification.AddListener("CLIENT_TROOP_DESTROY", OnTroopDead);
        }

        public override void OnDisable()
        {
            base.OnDisable();
            Notification.RemoveListener("CLIENT_TROOP_DESTROY", OnTroopDead);
        }

        public override void Start()
        {
            base.Start();
        }

        public override void Update()
        {
            base.Update();

            //only for practice
            if (UnitySingleton<GameFlow>.Instance._CombatSettings.MatchType == MatchType.WEEKLY_SIEGE_MATCH)
            {
                // In a weekly siege, time running out while combat is still unresolved counts as a
                // loss.
                if (IsCombatStarted == true && (combatTimer <= 0 && combatFin == false))
                {
                    StopAllCoroutines();
                    UnitySingleton<NetworkManager>.Instance.offlineEngine.QMGameOver(false);
                    combatFin = true;
                }
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
        }

        protected override void OnFormationBegin()
        {
            base.OnFormationBegin();
            // Restricts the camera to the formation bounds and turns on formation and drag
            // gestures for placing troops, then starts the countdown that ends the phase.
            CameraController.Instance.UseBounds(true, bounds);

            UnitySingleton<CrossPlatformInput>.Instance.EnableGesture(CrossPlatformInput.GestureType.Formation, true, null);
            UnitySingleton<CrossPlatformInput>.Instance.EnableGesture(CrossPlatformInput.GestureType.Drag, true, null);
            StartCoroutine(FormationCountDown());
        }

        /// <summary>
        /// Triggers the asynchronous grid load and switches on the formation helpers for every
        /// non-NPC team. Troop placement runs in its own coroutine because the grid may not exist
        /// yet.
        /// </summary>
        public IEnumerator InitFormation()
        {
            FormationGridSwitch(true);
            foreach (var team in Teams)
            {
                if (team == null || team.TeamId == NPCTeam.TeamId)
                {
                    continue;
                }
                team.TroopFormationHelperSwitch(true);
            }
            // The coroutine runs on this manager, so StopAllCoroutines elsewhere in this class
            // also cancels it if the grid has not loaded yet.
            StartCoroutine(InitTroopPosByFormation());
            yield return new WaitForEndOfFrame();
        }

        private IEnumerator InitTroopPosByFormation()
        {
            // Polls once per frame until the asset callback has created the local grid and the
            // grid reports GridCreated.
            while (formationGrid == null || !formationGrid.GridCreated)
            {
                yield return new WaitForEndOfFrame();
            }

            foreach (var team in Teams)
            {
                if (team == null || team.TeamId == NPCTeam.TeamId)
                {
                    continue;
                }
                InitTeamTroopPos(team, team.TeamId == LocalTeam.TeamId);
            }            
        }

        /// <summary>
        /// Places one team's heroes on the local grid and mirrors the enemy across x = 0. A hero
        /// without a formation helper ends the method before anything is placed. A hero without
        /// troop data is logged and skipped.
        /// </summary>
        private void InitTeamTroopPos(TeamManager team, bool isLocalTeam)
        {
            foreach (var tu in team.Heroes)
            {
                if (!team.TroopFormations.ContainsKey(tu.ItemID))
                {
                    Debug.LogError("Local team does not contain formation help for this troop!");
                    return;
                }

                var data = team.TeamTroopData.Find(x => x.itemid == tu.ItemID);

                if (data == null)
                {
                    Debug.LogError("Local team does not contain troop data!");
                    continue;
                }

                if (string.IsNullOrEmpty(data.formation))
                {
                    continue;
                }

                // Passes the saved formation string and the side flag to the troop's formation
                // helper.
                var pos = team.TroopFormations[tu.ItemID].GetCoordinateByString(data.formation, isLocalTeam);
            }

            // The grid arranges any troops of this team that the loop above did not position.
            formationGrid.ArrangeRemainingTroopsByTeam(team);

            FormationHelper selectedHelper = null;

            foreach (var kvp in team.TroopFormations)
            {
                var tu = team.Heroes.Find(x => x.ItemID == kvp.Key);

                if (tu == null)
                {
                    Debug.LogError("Can not find troop unit from formation.");
                    continue;
                }

                // The helper's coordinate is read as two grid indices and converted to a world
                // position by the local grid.
                var coord = kvp.Value.Coordinate;
               
                var pos = formationGrid.GridPosToWorldPos(coord[0], coord[1]);
                if (isLocalTeam)
                {
                    tu.transform.position = pos;
                }
                else
                {
                    // The enemy uses the same grid cell with x negated, for example (3, 0, 5)
                    // becomes (-3, 0, 5), so the two sides face each other across x = 0.
                    tu.transform.position = new Vector3(-pos.x, pos.y, pos.z);

                    if (UnitySingleton<GameFlow>.Instance._CombatSettings.MatchType == MatchType.WEEKLY_SIEGE_MATCH)
                    {
                        // In a weekly siege the mirrored position is replaced, and every enemy
                        // troop is put on the enemy grid's anchor.
                        tu.transform.position = formationGridEnemy.gridAnchor.position;
                    }
                }

                // Turns each troop toward the x = 0 line at its own depth, so both sides face the
                // centre.
                tu.transform.LookAt(new Vector3(0, 0, tu.transform.position.z));

                // The first local helper in dictionary order becomes the selected troop.
                if (isLocalTeam && selectedHelper == null)
                {                    
                    selectedHelper = kvp.Value;
                }
            }

            if (selectedHelper != null)
            {
                selectedHelper.SelectThisTroop();
            }
        }

        private IEnumerator FormationCountDown()
        {
            var uiManager = (QuickMatchUIManager)QuickMatchUIManager.Instance;
            var timerText = uiManager._FormationMenu.TimerText;
            // The countdown length comes from game settings, in seconds, and is decreased by frame
            // time.
            float maxFormationTime = GarrisonSingleton<GameSettingsManager>.Instance.Settings.formationtimer;
            float remainingTime = maxFormationTime;

            while (remainingTime > 0)
            {
                yield return waitForEndOfFrame;
                remainingTime -= Time.deltaTime;

                // Shows the remaining time as whole minutes and seconds rounded up, for example
                // 75.3 gives 76, which is 1 minute and 16 seconds and shows as "01:16". A small
                // negative remainder rounds to 0 and shows "00:00".
                timerText.text = (((int)Mathf.CeilToInt(remainingTime)) / 60).ToString("00") + ":" + ((int)Mathf.CeilToInt(remainingTime) % 60).ToString("00");
            }

            UnitySingleton<SoundManager>.Instance.PlayBattleBeginSound();
            // Time running out starts combat through the same path as the player's start button.
            OnClickStartCombat();

            yield break;
        }

        protected override void OnFormationFinished()
        {
            base.OnFormationFinished();
            // Destroys both grids and resets input before the formation helpers are switched off.
            FormationGridSwitch(false);
            UnitySingleton<CrossPlatformInput>.Instance.ResetInput();

            foreach (var team in Teams)
            {
                if (team == null || team.TeamId == NPCTeam.TeamId)
                {
                    continue;
                }
                team.TroopFormationHelperSwitch(false);
            }
            SaveFormation();
        }

        public void EndCombat()
        {
            UnitySingleton<NetworkManager>.Instance.DestroyOfflineEngine();
        }

        private void CombatViewSwitch(bool display)
        {
            // Shows or hides the combat view of the current combat UI manager.
            UIUtils.UIElementDisplaySwitch(CombatUIManager.Instance._CombatView.gameObject, display);
        }

        private void FormationGridSwitch(bool enable)
        {
            if (enable)
            {
                // The prefab is loaded only when no grid exists. Unity's overloaded null check
                // treats a destroyed grid as null, so enabling again after a disable loads a fresh
                // pair.
                if (formationGrid == null)
                {
                    string gameObjectName = "FormationGrid";
                    UnitySingleton<AssetsMgr>.Instance.LoadAsset<GameObject>(gameObjectName, (obj, result) =>
                    {
                        var go = Instantiate(obj, Vector3.zero, Quaternion.identity) as GameObject;
                        formationGrid = go.GetComponent<FormationGrid>();
                        // If the prefab has no FormationGrid, the enemy grid is never created and
                        // formationGridEnemy stays unset.
                        if (!formationGrid)
                        {
                            Debug.LogError("Formation grid inited wrong!");
                            return;
                        }
                        //need a enemy grid
                        go = Instantiate(obj, Vector3.zero, Quaternion.identity) as GameObject;
                        formationGridEnemy = go.GetComponent<FormationGrid>();
                        var pos = formationGridEnemy.gridAnchor.localPosition;
                        pos.x = -pos.x;
                        formationGridEnemy.gridAnchor.localPosition = pos;

                        var projector = formationGridEnemy.GetComponentInChildren<Projector>();
                        // Copies the projector material before tinting it, so the red color
                        // changes only the enemy grid and not the material it shares with the
                        // local grid.
                        var mat = Instantiate(projector.material);
                        mat.color = UnityEngine.Color.red;
                        projector.material = mat;
                    }, this);
                }
            }
            else
            {
                // Only the local grid is checked. The enemy grid is assumed to exist whenever the
                // local one does, because the load callback creates them together.
                if (formationGrid != null)
                {
                    Destroy(formationGrid.gameObject);
                    Destroy(formationGridEnemy.gameObject);
                }
            }
        }

        private void SaveFormation()
        {

        }

        private void LoadFormation()
        {

        }
    }
}
