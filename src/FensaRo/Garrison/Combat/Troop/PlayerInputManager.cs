/*
 * Turns touch input on the local player's selected troop into move, attack and skill orders. On a
 * short tap release, TargetSelected first checks for units on the Troops layer, then
 * DestinationSelected checks the terrain. Each one gives the order to the troop's AI, plays a
 * voice line and sends the order through Cmd_TroopMove, carrying either a target network id or a
 * position. SelectSkillTarget arms a skill by index, and later taps supply its target unit or
 * ground point. CastSkillUpdate then fires the skill on the first frame the troop is within the
 * skill radius, and clears the index.
 */
using FensaRo.Garrison.Common;
using static FensaRo.Garrison.Utils.MySqlSerialization;
using System;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

namespace FensaRo.Garrison.Combat.Troop {

    public class PlayerInputManager : MonoBehaviour {

		private bool isTroopSelected;

		private TroopUnit troop;
		private SkillTargetType skillTargetType;
		private UnitBase castSkillTarget = null;
		/// <summary>
		/// negativeInfinity means no ground point has been picked. Its distance to the troop is
		/// infinite, so the position branch of CastSkillUpdate cannot fire until a tap sets a
		/// point.
		/// </summary>
		private Vector3 castSkillPosition = Vector3.negativeInfinity;
		private float skillRadius;
		/// <summary>
		/// Index into TroopUnit.skills of the armed skill, or -1 when no skill is armed;
		/// ActiveSkillId exposes it.
		/// </summary>
		private int _skillIndex = -1;

		/// <summary>
		/// When true, taps no longer order moves or attacks, but they still pick targets for an
		/// armed skill.
		/// </summary>
		public bool DisablePlayerControl { get; set; }
		public bool IsTroopSelected { get { return this.isTroopSelected; } private set { this.isTroopSelected = value; } }
        public TroopUnit TroopUnit
        {
            get
            {
                // Caches the TroopUnit component on first access and throws if the GameObject has
                // none.
                if (this.troop == null) {
                    this.troop = this.gameObject.GetComponent<TroopUnit>();
                }

                if (this.troop == null) {
                    throw new UnityException(this + " failed to get the reference of [TroopUnit]");
                }

                return this.troop;
            }
        }

        private void OnPlayerFocus() {
            CameraController.Instance.Focus(false, this.transform.position, false);
        }

		public void OnPlayerSelected(bool isRespawn = false) {
			// A repeat selection is ignored. An armed skill gets its range indicator back, and
			// isRespawn suppresses the select voice line.
			if (this.IsTroopSelected)
				return;

			this.IsTroopSelected = true;

			if (_skillIndex >= 0) {
				this.ShowSkillRange(this.TroopUnit.skills[_skillIndex].Radius);
			}

			if (!isRespawn) {
				SoundManager.Instance.PlayCharacterVO(this.TroopUnit.TroopType, CharacterVO.SELECT, this.TroopUnit.gameObject);
			}
		}

		public void OnPlayerUnSelected() {
			this.IsTroopSelected = false;

			// Only the indicator is hidden. The armed skill stays, and CastSkillUpdate can still
			// fire it while the troop is unselected.
			if (_skillIndex >= 0) {
				this.HideRangeIndicator();
			}
		}

        private void OnPlayerReleased() {
			if (this.DisablePlayerControl && _skillIndex < 0) {
                return;
            }

			// A release distance above 10 counts as a drag and is ignored.
			if (CrossPlatformInput.Instance.TouchReleaseDistance > 10f) {
                return;
            }

			Vector3 targetPos = CrossPlatformInput.Instance.GetTouchPosition(LayerConst.Masks.Terrain);

			if (targetPos == CombatConst.INVALID_VECTOR3)
				return;

			// Terrain handling runs when the tap did not order anything through a unit and control
			// is enabled, or whenever a ground skill is armed so the tap can set its cast point.
			if ((this.TargetSelected() == false && !this.DisablePlayerControl) || (_skillIndex >= 0 && skillTargetType == SkillTargetType.GROUND)) {
				this.DestinationSelected(targetPos);
			}
		}

		private bool TargetSelected() {

			RaycastHit hit;
			Ray ray = Camera.main.ScreenPointToRay(CrossPlatformInput.Instance.TouchPositionOnScreen(0)); // 0: left finger

			int layer = LayerConst.Masks.Troops;
            if (Physics.Raycast(ray, out hit, 1000f, layer)) {
                UnitBase unit = hit.transform.GetComponent<UnitBase>();

                if (unit == null) {
                    return false;
                }

				// With a ground skill armed, tapping a unit uses that unit's position as the cast
				// point. Otherwise, a unit the armed skill accepts becomes the cast target.
				if (_skillIndex >= 0 && skillTargetType == SkillTargetType.GROUND) {
					castSkillPosition = unit.transform.position;
				}
				else if (_skillIndex >= 0 && this.TroopUnit.skills[_skillIndex].IsValidTarget(this.TroopUnit, unit)) {
					castSkillTarget = unit;
				}

				// Past this point the tap is an order, so with control disabled and no skill armed
				// nothing more happens.
				if (this.DisablePlayerControl && _skillIndex < 0) {
					return false;
				}

				// Tapping the troop itself uses up the tap without giving any order.
				if (unit == this.TroopUnit) {
                    return true;
                }

                if (!this.TroopUnit.TroopAI.IsValidTarget(unit)) {
                    return false;
                }
                this.TroopUnit.TroopAI.OnPlayerCommandSetTarget(unit);
				// With several heroes selected, only the first hero's troop speaks, so a group
				// order plays one voice line.
				if (troop.team.SelectedHeroes.Count > 1) {
					if (troop.TroopType == troop.team.SelectedHeroes[0].TroopType) {
						SoundManager.Instance.PlayCharacterVO(this.TroopUnit.TroopType, CharacterVO.ATTACK, this.TroopUnit.gameObject);
					}
				}
				else {
					SoundManager.Instance.PlayCharacterVO(this.TroopUnit.TroopType, CharacterVO.ATTACK, this.TroopUnit.gameObject);
				}

				// Attack orders send INVALID_VECTOR3 plus the target's network id, which
				// PlayerInputObserver reads as a target order.
				CombatUnitManager.Instance.Cmd_TroopMove(this.TroopUnit, CombatConst.INVALID_VECTOR3, unit.NetworkID);

				return true;
			}

			return false;
		}

		private bool DestinationSelected(Vector3 destination) {

			RaycastHit hit;
			Ray ray = Camera.main.ScreenPointToRay(CrossPlatformInput.Instance.TouchPositionOnScreen(0)); // 0: left finger

			int layer = LayerConst.Masks.Troops;
            if (Physics.Raycast(ray, out hit, 1000f, layer)) {
                UnitBase unit = hit.transform.GetComponent<UnitBase>();
				// A tap on a unit is left to TargetSelected unless a skill is armed.
				if (unit != null && _skillIndex < 0) {
					return false;
				}
			}

			var distance = Vector3.Distance(destination, this.transform.position);

            // Taps within 1.5 units of the troop are ignored.
            if (distance <= 1.5f) {
                return false;
            }

			NavMeshHit nMeshHit = new NavMeshHit();

			// The tap point must have a NavMesh point within 1 unit, although the troop is sent to
			// the tap point itself.
			bool isValid = NavMesh.SamplePosition(destination, out nMeshHit, 1.0f, NavMesh.AllAreas);

			if (!isValid) {
				return false;
			}

			if (_skillIndex >= 0 && skillTargetType == SkillTargetType.GROUND) {
				castSkillPosition = destination;
			}

			this.TroopUnit.TroopAI.OnPlayerCommandMove(destination);
			if (troop.team.SelectedHeroes.Count > 1) {
				if (troop.TroopType == troop.team.SelectedHeroes[0].TroopType) {
					SoundManager.Instance.PlayCharacterVO(this.TroopUnit.TroopType, CharacterVO.MOVE, this.TroopUnit.gameObject);
				}
			}
			else {
				SoundManager.Instance.PlayCharacterVO(this.TroopUnit.TroopType, CharacterVO.MOVE, this.TroopUnit.gameObject);
			}

			// Move orders send the position with target id 0.
			CombatUnitManager.Instance.Cmd_TroopMove(this.TroopUnit, destination, 0);

			return true;
		}

		private void Start() {
			switch (GameFlow.Instance._CombatSettings.Type) {
				case CombatType.CASUAL:
				case CombatType.PVP:
				case CombatType.CAMPAIGN:
					break;
				case CombatType.QUICKMATCH:
					// Quick matches turn off direct control; skills can still be armed and cast.
					DisablePlayerControl = true;
					break;
			}

		}

		private void Update() {
            this.PlayerInputListener();

			// Runs whether or not the troop is selected, so an armed skill keeps waiting for range
			// after deselection.
			if (_skillIndex >= 0) {
				CastSkillUpdate();
			}
		}

		private void CastSkillUpdate() {
			// A silenced troop keeps the skill armed and tries again on the next frame.
			if (this.TroopUnit.Silenced)
				return;

			if (castSkillTarget != null && Vector3.Distance(transform.position, castSkillTarget.transform.position) <= this.skillRadius) {
				// A dead target is dropped while the skill stays armed, ready for a new target or
				// a ground point.
				if (castSkillTarget.UnitStats.IsDead) {
					castSkillTarget = null;
					return;
				}

				CombatManager.Instance._UI._CombatView.CastUnitSkillAndShowUIFX(this.TroopUnit, _skillIndex, castSkillTarget, castSkillTarget.transform.position);
				// Clearing the index stops any repeat cast. If the target is another unit, the
				// troop is then ordered to attack it.
				_skillIndex = -1;
				if (this.IsTroopSelected) {
					this.HideRangeIndicator();
				}
				if (this.TroopUnit != castSkillTarget) {
					this.TroopUnit.TroopAI.OnPlayerCommandSetTarget(castSkillTarget);
					CombatUnitManager.Instance.Cmd_TroopMove(this.TroopUnit, CombatConst.INVALID_VECTOR3, castSkillTarget.NetworkID);
				}
			}
			else if (Vector3.Distance(transform.position, castSkillPosition) <= this.skillRadius) {
				CombatManager.Instance._UI._CombatView.CastUnitSkillAndShowUIFX(this.TroopUnit, _skillIndex, null, castSkillPosition);
				_skillIndex = -1;
				if (this.IsTroopSelected) {
					this.HideRangeIndicator();
				}
			}
		}

		private void PlayerInputListener() {
			if (!this.IsTroopSelected)
                return;

			if (this.TroopUnit.UnitStats.IsDead) {
				// A dead troop cancels its armed skill.
				if (_skillIndex >= 0) {
					this.CancelSkill();
				}
				return;
			}

			if (CrossPlatformInput.Instance.IsTouchEnd(true, 0)) {
				this.OnPlayerReleased();
			}

		}

		public void SelectSkillTarget(int skillIndex) {
			// Arming a different skill clears the stored target and point; arming the same skill
			// again keeps them.
			if (skillIndex != _skillIndex) {
				castSkillPosition = Vector3.negativeInfinity;
				castSkillTarget = null;
			}

			_skillIndex = skillIndex;

			skillTargetType = this.TroopUnit.skills[skillIndex].SelectTargetType;

			this.ShowSkillRange(troop.skills[skillIndex].Radius);
		}

		public void CancelSkill() {
			_skillIndex = -1;
			skillRadius = 0f;

			this.HideRangeIndicator();
		}

		public int ActiveSkillId {
			get {
				return _skillIndex;
			}
		}


		public void ShowSkillRange(float radius) {
			// A radius of zero or less leaves both the indicator and skillRadius unchanged.
			if (radius <= 0) {
				return;
			}

			this.skillRadius = radius;
			// The indicator is shared through CombatManager and reparented to this troop, one unit
			// above it. Its size is the radius plus 0.5, so a radius of 3 gives 3.5. Cyan marks
			// ground skills and yellow marks unit skills.
			var r = CombatManager.Instance.skillRangeIndicator;
			r.transform.parent = this.transform;
			r.gameObject.SetActive(true);
			r.orthographicSize = radius + 0.5f;
			r.transform.localPosition = Vector3.zero + Vector3.up;
			r.material.color = skillTargetType == SkillTargetType.GROUND ? Color.cyan : Color.yellow;
		}

		public void HideRangeIndicator() {
			CombatManager.Instance.skillRangeIndicator.gameObject.SetActive(false);
			CombatManager.Instance._UI._CombatView.HideSkillHighlight();
		}
    }
}
