/*
 * Runs a troop's automatic attack and sends its attack requests to the server. Update counts a
 * cooldown of AttackInterval seconds. While attacking, it casts a cloned skill at the current
 * target whenever the cooldown is clear and then raises OnTroopAttack. ApplySkillData must run
 * before any cast, CanAttack or SkillTargetType, because it creates the skill instance.
 * DamageRequest decides from the combat type and ownership whether this client reports the attack,
 * then builds a TroopAttack server command listing each target known on the client with a hit
 * value.
 */
using UnityEngine;
using System.Collections.Generic;
using FensaRo.Utils;
using static FensaRo.Garrison.Utils.MySqlSerialization;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Data;
using FensaRo.Garrison.Combat.Skill;
using static FensaRo.Garrison.LanvoFen.NMOperation;

namespace FensaRo.Garrison.Combat.Troop {

	public class TroopAttack : MonoBehaviour {

		public bool IsAttacking { get; private set; }
		public float AttackInterval { get; set; }
		public float Accuracy { get; set; }

		#region Event
		private event System.Action OnTroopAttack;
		/// <summary>
		/// Removing before adding keeps a listener from being subscribed twice.
		/// </summary>
		public void AddListener_OnTroopAttack(System.Action listener) {
			OnTroopAttack -= listener;
			OnTroopAttack += listener;
		}

		public void RemoveListener_OnTroopAttack(System.Action listener) {
			OnTroopAttack -= listener;
		}
		#endregion

		#region Property
		/// <summary>
		/// Looked up lazily on the same GameObject; throws when no UnitBase is there.
		/// </summary>
		public UnitBase Owner {
			get {
				if (owner == null) {
					owner = gameObject.GetComponent<UnitBase> ();
				}
				if (owner == null) {
					throw new UnityException (this.ToString () + " failed to get the reference");
				}
				return owner;
			}
		}

		public UnitBase Target {
			get {
				return curTarget;
			}
		}

        #endregion

        #region Editor para
		[Header ("Manual Setup Reference")]
		[SerializeField]
		private Skill.Skill attackSkill;

        [Header ("Dynamic Reference")]
		private UnitBase owner;

		[SerializeField]
		private bool isCooling = false;
		[SerializeField]
		private float counter = 0f;

        private UnitBase curTarget;

		private Skill.Skill skillInstance;
	    private int m_attackId;
        #endregion

        /// <summary>
        /// The cooldown check runs first, so the frame that clears isCooling can cast again in the
        /// same Update. With an interval of 1 at 60 fps, counter passes 1 after about 60 frames and
        /// resets on the next one.
        /// </summary>
        protected virtual void Update() {
			if (isCooling) {
				if (counter < AttackInterval) {
					counter += Time.deltaTime;
				} else {
					counter = 0f;
					isCooling = false;
				}
			}
			if (IsAttacking) {
				ScheduleAutoAttack (Time.deltaTime, AttackInterval);
			}
		}

		/// <summary>
		/// A null or dead target resets the counter and ends attacking. Otherwise a cast happens
		/// only while not cooling, and isCooling is set before casting so that the next frame
		/// starts the cooldown.
		/// </summary>
		protected virtual void ScheduleAutoAttack(float deltaTime, float attackInterval) {
			if (curTarget == null || curTarget.UnitStats.IsDead) {
				counter = 0f;
				Stop ();
				return;
			}

			if (!isCooling) {
				isCooling = true;
				skillInstance.Cast (Owner, curTarget, this.transform.position, true, true);
				if (OnTroopAttack != null) {
					OnTroopAttack ();
				}
			}
		}

		public bool CanAttack (UnitBase target)
		{
			return skillInstance.CanCast (Owner, target, Owner.transform.position);
		}

		public void MakeDamage() {
			skillInstance.SendDamageRequest ();
		}

		public void SyncDamageId(int damageId) {
			skillInstance.SyncDamageId (damageId);
		}

		/// <summary>
		/// The attack ID comes from CombatUnitManager per team, or is 1 when no manager exists, and
		/// it is returned on every path. Casual, quick-match and campaign combat always proceed. In
		/// other types, a non-local owner sends nothing unless the opponent has left or a robot is
		/// playing. A dead owner stops attacking and sends nothing.
		/// </summary>
		public int DamageRequest(List<UnitBase> targets, Vector3 selectCenter, int skillId, Vector3 castPosintion, List<Vector3> targetsPosition, bool castSkill = true) {
		    int attackId = CombatUnitManager.Instance != null
		        ? CombatUnitManager.Instance.GetAttackID(Owner.TeamID)
		        : 1;
			switch (GameFlow.Instance._CombatSettings.Type) {
				case CombatType.CASUAL:
				case CombatType.QUICKMATCH:
				case CombatType.CAMPAIGN:
					break;
				default:
					if (!Owner.IsLocal && !CombatManager.Instance.IsOpponentLeft && !GameRoom.Instance.IsRobotPlaying) {
						return attackId;
					}
					break;
			}
			if (Owner.UnitStats.IsDead) {
				Stop ();
				return attackId;
			}
			SendAttackReq (targets, selectCenter, skillId, attackId, targetsPosition, castSkill);
		    return attackId;
		}

		void SendAttackReq (List<UnitBase> targets, Vector3 selectCenter, int skillId, int damageId, List<Vector3> targetsPosition, bool castSkill) {
			FensaRo.Garrison.LanvoFen.NMOperation.TroopAttack EventReq = NMServerCommand<FensaRo.Garrison.LanvoFen.NMOperation.TroopAttack.EventRequest, FensaRo.Garrison.LanvoFen.NMOperation.TroopAttack.EventResponse>.CreateCommand<FensaRo.Garrison.LanvoFen.NMOperation.TroopAttack>();
			EventReq.Request.SkillID = skillId;
			EventReq.Request.AttackerID = Owner.NetworkID;
			EventReq.Request.DamageID = damageId;
			EventReq.Request.AttackPosition (selectCenter.toFloatArray());
			EventReq.Request.FirstTime = castSkill;

			for (int i = 0; i < targets.Count; i++) {
				UnitBase target = targets [i];
				// Targets not found on the client are skipped. Index i still pairs each target
				// with targetsPosition[i], so a non-empty position list must follow the order of
				// targets.
				if (CombatUnitManager.Instance.IsTroopExistOnClient (target.NetworkID)) {
					// The hit value is 0 only for an invincible unit on another team. Teammates
					// always get 1.
					float hit = (!target.Invincible || (target.TeamID == Owner.TeamID)) ? 1f : 0f;
					EventReq.Request.Attack (target.NetworkID, hit);
					if (targetsPosition != null && targetsPosition.Count > 0) { 
						EventReq.Request.PairTargetLocation (target.NetworkID, targetsPosition [i].toFloatArray());
					}
					if (curTarget != null) {
						// Written once for each sent target, but the entry names curTarget rather
						// than the target being iterated.
						string log = string.Format ("[{0}] - {1} - Request attack - {2} - damageId - {3}", System.DateTime.Now, this.name, curTarget.name, owner.TeamID + "_" + damageId);
						GameFlow.Logger.AddEntry (log);
					}
				}
			}
			NetworkManager.Instance.QueryServerEvent (EventReq);
		}

		/// <summary>
		/// Publishes the caster's network ID and skill ID as the "castSkill" room variable through
		/// an UpdateRoomVariables command.
		/// </summary>
		void SendCastSkillReq (int skillId) {
			FensaRo.Network.Variables.CastSkill variable = new FensaRo.Network.Variables.CastSkill ();
			variable.NetworkID = Owner.NetworkID;
			variable.SkillID = skillId;

			RoomVariable roomVariable = new RoomVariable ("castSkill", variable.Data);
			UpdateRoomVariables request = NMServerCommand<UpdateRoomVariables.EventRequest,UpdateRoomVariables.EventResponse>.CreateCommand<UpdateRoomVariables>();
			request.Request.AddVariable (roomVariable);
			NetworkManager.Instance.QueryServerEvent (request);
		}

		/// <summary>
		/// The counter always restarts. Defense towers keep their cooling flag, so a tower that was
		/// cooling waits a full AttackInterval after retargeting, while other troops can fire on
		/// the next Update.
		/// </summary>
		public virtual void Attack (UnitBase target) {
			curTarget = target;
			IsAttacking = true;
			counter = 0f;
			if (owner.TroopType != ItemIDRef.DEFENSETOWER) {
				isCooling = false;
			}
		}

		public virtual void Stop() {
			curTarget = null;
			IsAttacking = false;
		}

		/// <summary>
		/// The skill prefab is cloned only once and parented with its local transform kept. Later
		/// calls only reapply the config to that same instance.
		/// </summary>
		public void ApplySkillData(SkillInfo config) {
			if (skillInstance == null) {
				skillInstance = Object.Instantiate (attackSkill) as Skill.Skill;
				skillInstance.transform.SetParent (this.transform, false);
			}
			skillInstance.Apply(config, Owner);
		}

		public SkillTargetType SkillTargetType {
			get {
				return skillInstance.AttackTargetType;
			}
		}
	}
}
