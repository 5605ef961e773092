/*
 * Runs a capturable resource point building. On spawn it sets up stats, defense values and a stone
 * material effect, then it reacts to ResourcePointInfo updates passed to UpdateInfo. When an
 * update carries a new MasterID, Take moves the point to that player's team, resets and refills
 * its HP from that team's resource point level, and starts a capture bar that UpdateUI fills each
 * frame. Enemy hits reset the bar while it is recovering, and a finished building switches the
 * point to PRODUCING.
 */
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Data;
using FensaRo.Garrison.Manager;
using static FensaRo.Garrison.Utils.MySqlSerialization;
using FensaRo.Garrison.VisualEffect;
using UnityEngine;
using UnityEngine.UI;

namespace FensaRo.Garrison.Combat
{
    public class ResUnit : BuildingUnit
    {
        [Header("Manual Setup")]
        [SerializeField] private Image captureImage;
        [SerializeField] private GameObject captureProgressBar;
		[SerializeField] private MaterialEffect stoneEffect;

        private int curHp;
        private int m_recoverGap;
        private int maxRecoverHP;
        private int maxHP;
        private int recoverAmount;
        /// <summary>
        /// Fill fraction of the capture bar, starting at 0; Take resets it, and so does any enemy
        /// hit while RECOVERING.
        /// </summary>
        private float captureProgress;

        /// <summary>
        /// Last info passed to UpdateInfo. It is null until the first call, so the first update
        /// only records the owner and never calls Take.
        /// </summary>
        private ResourcePointInfo config;

        public enum ResUnitState
        {
            NEUTRAL,
            RECOVERING,
            PRODUCING,
        }

		/// <summary>
		/// Starts as NEUTRAL, the enum's default value, until UpdateInfo or Take changes it.
		/// </summary>
		private ResUnitState state;
		private UnitUIManager _resPointUI;

		public override void Initialize(bool isLocal, int networkId, int teamId, TroopItem item) {
			base.Initialize(isLocal, networkId, teamId, item);

			_resPointUI = this.GetComponentInChildren<UnitUIManager>();

			unitStats.ApplyTroopData(item);

			this.info_TroopsElement = GarrisonSingleton<TroopsManager>.Instance.GetTroopElementByIdAndLevel(itemId, item.level);
			this.captureProgressBar.SetActive(false);

			// InitializeHP runs after ApplyTroopData and applies the level-1 resource point HP on
			// top of it.
			this.InitializeHP();
			DmgCal.init(GarrisonSingleton<GameSettingsManager>.Instance.Settings.defformula,
				(float)GarrisonSingleton<GameSettingsManager>.Instance.Settings.deffactor,
				(float)info_TroopsElement.def, 0f, 0f, info_TroopsElement.healing, 0, 0);

			// Collects a Renderer from every CreateTeamColour child, inactive ones included, so
			// the stone effect covers the whole model. The effect runs with a 9999 second duration
			// and is ended by Finish in Take.
			CreateTeamColour[] CTCs = GetComponentsInChildren<CreateTeamColour>(true);
			Renderer[] CTRs = new Renderer[CTCs.Length];

			for (int i = 0; i < CTCs.Length; i++) {
				CTRs[i] = CTCs[i].GetComponent<Renderer>();
			}
			stoneEffect.duration = 9999f;
			stoneEffect.Play(CTRs);

			SetBuildingStates(BuildingState.Normal);
        }

		public override void InitTeamColor(int teamId) {
			// Calls the bool overload with true for team 0 or the local player's team, and false
			// for any other team.
			InitTeamColor(teamId == 0 || teamId == GameRoom.Instance.LocalTeamId);
		}

		private void InitializeHP() {
			// Always reads level 1, whatever item.level is. If no such config exists, the HP set
			// by ApplyTroopData is left unchanged.
			TroopInfo troopInfo = GarrisonSingleton<TroopsManager>.Instance.GetTroopByTypeAndLevel(ItemIDRef.RESOURCEPOINT, 1);
			if (troopInfo != null) {
				unitStats.ApplyGameRoomData(troopInfo.element.hp);
			}
		}

		public void UpdateInfo(ResourcePointInfo info)
        {
			if (info == null)
				return;

			if (info.BuildingFinished) {
				state = ResUnitState.PRODUCING;
				this.captureProgressBar.SetActive(false);
				SetBuildingStates(BuildingState.Normal);

				if (teamId == CombatManager.Instance.LocalTeam.TeamId) {
					SoundManager.Instance.PlayCombatFX(this, CombatFX.DESTROY, 0, this.gameObject);
				}
            }

            // A change of owner is found by comparing MasterID with the previous info. The
            // matching room player is then looked up and passed to Take.
            if (config != null && info.MasterID != config.MasterID)
            {
                Take(GameRoom.Instance.CurrentRoomPlayers.Find(o => o.MasterID == info.MasterID));
            }

            config = info;
        }
        public void Take(RoomPlayerInfo newTeam) {
			// This runs before teamId is overwritten, so the loss announcement plays for the team
			// that owned the point and is now losing it.
			if (teamId == CombatManager.Instance.LocalTeam.TeamId) {
				SoundManager.Instance.PlayAnnouncerSound(AnnouncerVO.POINT_LOSS);
			}

			// Max HP comes from the new team's resource point level. Adding MaxHp minus CurHp then
			// refills HP to full; for example, max 800 with 300 left adds 500.
			unitStats.ApplyGameRoomData(GetMaxHp(newTeam)) ;
			unitStats.HP_Increase(unitStats.MaxHp - unitStats.CurHp);

			// Gets the old team id, because the field is only set to the new team on the next
			// line.
			CombatManager.Instance.RespointChangeTeams(this, this.teamId, newTeam.TeamID);
			this.teamId = newTeam.TeamID;

			state = ResUnitState.RECOVERING;
			captureProgressBar.SetActive(true);
			SetTeamColor(teamId);
			captureProgress = 0;

			UnitBaseInfo info = CombatUnitManager.Instance.GetTroopBaseInfoById(NetworkID);
			TroopItem newTroop = CombatManager.Instance.GetTeamManagerById(newTeam.TeamID).TeamTroopCollection.Find(o => o.TroopType == ItemIDRef.RESOURCEPOINT);
			if (newTroop != null) _resPointUI.SetLevelText(newTroop.level);
			_resPointUI.InitTeamColors(newTeam.TeamID);
			info.MAXHP = unitStats.MaxHp;
			info.ClearAllHit();

            Notification.PostEvent("CLIENT_RESPOINT_DESTROYED", networkId, teamId, TroopType);

			stoneEffect.Finish();
			InitTeamColor(teamId);
		}

		/// <summary>
		/// Finds the resource point level among the new team's room troops and returns that level's
		/// HP. It returns 0 and logs an error when either the troop or the level config is missing.
		/// </summary>
		private int GetMaxHp(RoomPlayerInfo newTeam) {
			RoomTroopData roomTroop = newTeam.Troops.Find(o => o.ItemID == (int)ItemIDRef.RESOURCEPOINT);

			if (roomTroop == null) {
				Debug.LogError("Unable to find resource point in team id: " + newTeam.TeamID);
				return 0;
			}

			TroopInfo troopInfo = GarrisonSingleton<TroopsManager>.Instance.GetTroopByTypeAndLevel(ItemIDRef.RESOURCEPOINT, roomTroop.Level);
			if (troopInfo == null) {
				Debug.LogError("Unable to find resource point at level: " + roomTroop.Level);
				return 0;
			}

			return troopInfo.element.hp;
		}

		public override void TakeDamage(float amount, int attackerId, int skillId, bool isCritical) {
			// Hits from units on this point's own team are dropped before any damage is applied.
			UnitBaseInfo attackerInfo = CombatUnitManager.Instance.GetTroopBaseInfoById(attackerId);
            if (attackerInfo.TeamID == TeamID) {
                return;
            }

			base.TakeDamage(amount, attackerId, skillId, isCritical);

            // Any enemy hit while recovering sends the capture bar back to zero, so a capture
            // needs an unbroken stretch with no hits.
            if (state == ResUnitState.RECOVERING)
            {
                captureProgress = 0;
            }

			// The attack effect plays only while producing, on the frame the building state
			// changes from Normal to Damage.
			if (state == ResUnitState.PRODUCING && previousState == BuildingState.Normal && currentState == BuildingState.Damage) {
				SoundManager.Instance.PlayCombatFX(this, CombatFX.ATTACK, 0, this.gameObject);
			}
		}

		public override void Update() {
			base.Update();
			this.UpdateUI();
		}

        #region Presentation functions
        private void UpdateUI()
        {

			if (state == ResUnitState.RECOVERING)
			{
				// Each second adds 1/MaxCapture to the fill. With MaxCapture 10 at 60 frames a
				// second, that is about 0.0017 per frame, reaching full after ten seconds.
				captureProgress += Time.deltaTime * (1f / config.MaxCapture);
				captureImage.fillAmount = captureProgress;

				Color teamColor = CombatManager.Instance.GetTeamColor(this.teamId);
				captureImage.color = teamColor;
			}
		}

		private void SetTeamColor(int teamId) {
		}
        #endregion
    }
}
