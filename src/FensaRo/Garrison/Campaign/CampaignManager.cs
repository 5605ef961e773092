/*
 * Drives a single-player campaign battle on top of CombatManager: it runs the formation phase
 * before the battle and ends the match as a win or a loss. While enabled, it listens for
 * castle-destroyed, troop-dead and time-up notifications. The first two ask mapConfigMgr's
 * condition lists for a result, and time-up counts as a loss. Each outcome is reported through the
 * offline engine's CampaignGameOver. The formation phase focuses the camera on the local castle,
 * enables dragging and zooming, hooks up the start and quit buttons, and runs a countdown that
 * starts combat by itself when it expires.
 */
using UnityEngine;
using System.Collections;
using FensaRo.Garrison.Combat;
using FensaRo.Garrison.Combat.UI;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.LanvoFen;
using FensaRo.Garrison.Data;
using FensaRo.Garrison.Manager;
using FensaRo.Utils;

namespace FensaRo.Garrison.Campaign
{

    public class CampaignManager : CombatManager
    {
        /// <summary>
        /// Assigned in Awake, so it points to the most recently awakened manager.
        /// </summary>
        public static CampaignManager Instance { get; private set; }


        /// <summary>
        /// Time-up is a loss without consulting any lose condition.
        /// </summary>
        private void OnCombatTimeup(EventInfo obj)
        {
            Debug.Log("---> Time is up");
            OnLose();
        }

        private void OnCastleDestroyed(EventInfo obj)
        {
            // The team id is read from event argument 0 and used only for logging.
            int teamId = obj.Get<int>(0);
            Debug.Log("---> Castle Destroyed Team:" + teamId);
            WinLoseCheck();
        }

        private void OnTroopDead(EventInfo obj)
        {
            // For this event the team id is argument 1.
            int teamId = obj.Get<int>(1);
            Debug.Log("---> Troop Dead, team :" + teamId);
            WinLoseCheck();
        }

        /// <summary>
        /// A result of NA leaves the match running. Win is returned before Lose whenever both could
        /// apply, because UpdateResult checks the win conditions first.
        /// </summary>
        private void WinLoseCheck()
        {
            CombatResult finalResult = mapConfigMgr.UpdateResult();
            if(finalResult==CombatResult.Win)
            {
                OnWin();
            }else if(finalResult==CombatResult.Lose)
            {
                OnLose();
            }
        }

        private void OnLose()
        {
            UnitySingleton<NetworkManager>.Instance.offlineEngine.CampaignGameOver(false);
        }

        private void OnWin()
        {
            UnitySingleton<NetworkManager>.Instance.offlineEngine.CampaignGameOver(true);
        }

        public override void Awake()
        {
            base.Awake();
            Instance = this;
        }

        public override void Start()
        {
            base.Start();
        }

        /// <summary>
        /// Listeners are added here and removed in OnDisable, so a disabled manager ignores these
        /// events; the two lists must stay in step.
        /// </summary>
        public override void OnEnable()
        {
            base.OnEnable();
            Notification.AddListener("CLIENT_CASTLE_DESTROYED", OnCastleDestroyed);
            Notification.AddListener("COMBAT_TIMEUP", OnCombatTimeup);
            Notification.AddListener("CLIENT_TROOP_DEAD", OnTroopDead);
        }

        public override void OnDisable()
        {
            base.OnDisable();
            Notification.RemoveListener("CLIENT_CASTLE_DESTROYED", OnCastleDestroyed);
            Notification.RemoveListener("COMBAT_TIMEUP", OnCombatTimeup);
            Notification.RemoveListener("CLIENT_TROOP_DEAD", OnTroopDead);
        }

        /// <summary>
        /// Draws two buttons near the top-left corner that end the campaign as a win or a loss
        /// directly, skipping the condition checks.
        /// </summary>
        void OnGUI()
        {
            if (GUI.Button(new Rect(0, 30, 100, 30), "Win"))
            {
                UnitySingleton<NetworkManager>.Instance.offlineEngine.CampaignGameOver(true);
            }
            if (GUI.Button(new Rect(0, 60, 100, 30), "Lose"))
            {
                UnitySingleton<NetworkManager>.Instance.offlineEngine.CampaignGameOver(false);
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
        }

        /// <summary>
        /// Camera bounds and the focus point on the local team's castle are set before the button
        /// listeners and the countdown start.
        /// </summary>
        protected override void OnFormationBegin()
        {
            base.OnFormationBegin();

            CameraController.Instance.UseBounds(true, bounds);

            Vector3 point = combatMap.GetCastlePoint(LocalTeam.TeamId).position;

            CameraController.Instance.Focus(false, point, false, false);

            CrossPlatformInput.Instance.EnableGesture(CrossPlatformInput.GestureType.Drag, true, null);
            CrossPlatformInput.Instance.EnableGesture(CrossPlatformInput.GestureType.Zoom, true, null);

            AddBtnListener();
            

            StartCoroutine(FormationCountDown());

        }

        /// <summary>
        /// Each pass waits a frame, then subtracts that frame's time. Example: with formationtimer
        /// at 90, after 0.5 s the remaining 89.5 rounds up to 90 and shows "01:30". The final pass
        /// shows "00:00". A timer of zero or less starts combat right away.
        /// </summary>
        IEnumerator FormationCountDown()
        {
            var uiManager = (CampaignUIManager)CombatUIManager.Instance;

            var timerText = uiManager._FormationMenu.TimerText;

            float maxFormationTime = GameSettingsManager.Instance.Settings.formationtimer;

            float remainingTime = maxFormationTime;

            while (remainingTime > 0)
            {
                yield return waitForEndOfFrame;
                remainingTime -= Time.deltaTime;
                timerText.text = (Mathf.CeilToInt(remainingTime) / 60).ToString("00") + ":" + (Mathf.CeilToInt(remainingTime) % 60).ToString("00");
            }

            // Automatically enter combat after period
            OnClickStartCombat();
        }

        /// <summary>
        /// The buttons are unhooked here, so Start or Quit cannot fire again once formation has
        /// ended.
        /// </summary>
        protected override void OnFormationFinished()
        {
            base.OnFormationFinished();
            CrossPlatformInput.Instance.ResetInput();
            RemoveBtnListener();
        }


        /// <summary>
        /// Asks the server to remove the room, then ends combat locally and leaves the match.
        /// </summary>
        public void OnClickQuitCombat()
        {
            UnityEngine.Debug.LogError("TODO: addvariable should not be true");
            var request = NMOperation.UpdateRoomVariables.CreateCommand<NMOperation.UpdateRoomVariables>();
            request.Request.AddVariable(new RoomVariable((byte)RoomVariableIndex.REMOVE_ROOM, true));

            // Query the quit command.
            UnitySingleton<NetworkManager>.Instance.QueryServerEvent(request, true);

            // Stops the countdown, so it cannot call OnClickStartCombat after the player has quit.
            StopAllCoroutines();

            // NOTE: Due to the current server issue about endmatch trigger, we will call EndCombat() directly here.
            EndCombat();
            UnitySingleton<GameFlow>.Instance.QuitMatch();
        }


        /// <summary>
        /// Reached either from the Start button or from the countdown expiring. The countdown is
        /// stopped first, formation is closed in the UI and in this manager, and only then is
        /// READY_START sent to the server.
        /// </summary>
        public void OnClickStartCombat()
        {
            StopAllCoroutines();

            CampaignUIManager uiManager = (CampaignUIManager)CombatUIManager.Instance;

            uiManager._FormationMenu.ReadyToStartMatch();

            OnFormationFinished();

            var request = NMOperation.UpdateRoomPlayerVariables.CreateCommand<NMOperation.UpdateRoomPlayerVariables>();
            request.Request.AddVariable(new RPVariable((byte)RPIndex.READY_START, true));

            UnitySingleton<NetworkManager>.Instance.QueryServerEvent(request, true);
        }


        /// <summary>
        /// Must be matched by RemoveBtnListener, or a later formation would add a second copy of
        /// each handler.
        /// </summary>
        void AddBtnListener()
        {
            CampaignUIManager uiManager = (CampaignUIManager)CombatUIManager.Instance;
            uiManager._FormationMenu.Btn_Start.onClick.AddListener(OnClickStartCombat);
            uiManager._FormationMenu.Btn_Quit.onClick.AddListener(OnClickQuitCombat);
        }

        void RemoveBtnListener()
        {
            CampaignUIManager uiManager = (CampaignUIManager)CombatUIManager.Instance;
            uiManager._FormationMenu.Btn_Start.onClick.RemoveListener(OnClickStartCombat);
            uiManager._FormationMenu.Btn_Quit.onClick.RemoveListener(OnClickQuitCombat);
        }

        /// <summary>
        /// Tears down the offline engine that CampaignGameOver and the combat checks rely on.
        /// </summary>
        public void EndCombat()
        {
            UnitySingleton<NetworkManager>.Instance.DestroyOfflineEngine();

        }
    }

}
