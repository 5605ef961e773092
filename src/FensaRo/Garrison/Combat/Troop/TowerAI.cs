/*
 * Picks and attacks targets for a defense tower every frame. Update first drops a target that is
 * dead or has left view. Then, whenever there is no target or the attack component is idle, it
 * stops the attack and takes the nearest living enemy reported by the attack sensor, skipping
 * castles and resource points. The view sensor radius is set to ViewRange when combat starts, and
 * the attack sensor radius is set through AttackRange. GrayOutDefenseTower takes the tower out of
 * play.
 */
using System;
using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using FensaRo.Garrison.Combat.Sensor;
using FensaRo.Garrison.Common;
using UnityEngine;
using UnityEngine.AI;

namespace FensaRo.Garrison.Combat.Troop {
    public class TowerAI : AIBase {

        [Header("Manual Setup Reference")]
        [SerializeField] private ViewSensorManager viewSensorManager;
        [SerializeField] private AttackSensorManager attackSensorManager;
		[SerializeField] private NavMeshObstacle navMeshObstacle;
		[SerializeField] private GameObject[] disableWhenGrayOut;

        [Header("Behavior Tree Reference")]
        [SerializeField] private BehaviorTree bTree;

        [Header("Dynamic Reference")]
        [SerializeField] private UnitBase targetUnit;

		/// <summary>
		/// Cached by the DefenseTowerUnit property, which throws when the component is missing.
		/// </summary>
		private DefenseTowerUnit towerUnit;

		public DefenseTowerUnit DefenseTowerUnit {
			get {
				if (this.towerUnit == null) {
					this.towerUnit = this.gameObject.GetComponent<DefenseTowerUnit>();
				}

				if (this.towerUnit == null) {
					throw new UnityException(this + " failed to get the reference of [TroopUnit]");
				}

				return this.towerUnit;
			}
		}

        #region Animation callback Functions

        /// <summary>
        /// Registered with TroopAttack in OnEnable, and applies the hit through MakeDamage when
        /// TroopAttack raises its attack callback.
        /// </summary>
        private void OnTowerAttack() {
			this.DefenseTowerUnit.TroopAttack.MakeDamage();
		}
        #endregion

        #region Event callback Functions

        private void OnCombatStart(EventInfo obj) {
			this.viewSensorManager.SetViewSensorRadius(this.DefenseTowerUnit.UnitStats.ViewRange);
		}
        #endregion

        private void OnEnable()
        {
            // Each listener added here is removed in OnDisable, so registrations follow the
            // component's enabled state.
            Notification.AddListener("COMBAT_START", this.OnCombatStart);
            this.DefenseTowerUnit.TroopAttack.AddListener_OnTroopAttack(this.OnTowerAttack);
        }

        private void OnDisable()
        {
            Notification.RemoveListener("COMBAT_START", this.OnCombatStart);
            this.DefenseTowerUnit.TroopAttack.RemoveListener_OnTroopAttack(this.OnTowerAttack);
        }

		private void Update() {
			this.RemoveInvalidTarget();

			// An idle attack also starts a fresh search, so between attacks the tower can switch
			// to a closer enemy.
			if (this.targetUnit == null || DefenseTowerUnit.TroopAttack.IsAttacking == false) {
				this.DefenseTowerUnit.TroopAttack.Stop();
				this.targetUnit = this.SeekEnemy();
				if (this.targetUnit != null && this.DefenseTowerUnit.TroopAttack.IsAttacking == false) {
					DefenseTowerUnit.TroopAttack.Attack(this.targetUnit);
				}
			}
		}

        public float AttackRange {
            set {
				this.attackSensorManager.SetAttackSensorRadius(value);
            }
        }

        public UnitBase TargetUnit {
            get {
                return this.targetUnit;
            }
        }

        private void RemoveInvalidTarget() {
            if (this.targetUnit == null) {
                return;
            }

            if (this.targetUnit.UnitStats.IsDead) {
                this.targetUnit = null;
                return;
            }

            var distance = Vector3.Distance(this.targetUnit.transform.position, this.transform.position);
            // A target beyond ViewRange is kept only while the view sensor still lists it.
            if (distance > this.DefenseTowerUnit.UnitStats.ViewRange) {
                var vEnemies = this.viewSensorManager.GetEnemies();
                if (!vEnemies.Contains(this.targetUnit)) {
                    this.targetUnit = null;
                }
            }
        }

		private UnitBase SeekEnemy() {
			UnitBase selectedEnemy = null;
			List<UnitBase> enemies = attackSensorManager.GetEnemies();

			if (enemies == null || enemies.Count == 0) {
				return selectedEnemy;
			}

			selectedEnemy = SelectEnemyByPriority(enemies);

			return selectedEnemy;
		}

		private UnitBase SelectEnemyByPriority(List<UnitBase> list) {
			UnitBase selectedEnemy = null;

			Vector3 pos = transform.position;
			// Sorting by squared distance gives the same order as true distance without square
			// roots, nearest first.
			list.Sort(delegate (UnitBase a, UnitBase b) {
				float valueA = (a.transform.position - pos).sqrMagnitude;
				float valueB = (b.transform.position - pos).sqrMagnitude;
				return valueA.CompareTo(valueB);
			});

			if (list == null || list.Count == 0) {
				return selectedEnemy;
			}

			// Nulls, castles, resource points and dead units are removed after sorting, so the
			// first entry left is the nearest valid enemy.
			list.RemoveAll(x => x == null);
			list.RemoveAll(x => x.TroopType == Utils.MySqlSerialization.ItemIDRef.CASTLE);
			list.RemoveAll(x => x.TroopType == Utils.MySqlSerialization.ItemIDRef.RESOURCEPOINT);
			list.RemoveAll(x => x.UnitStats.IsDead);

			if (list == null || list.Count == 0) {
				return selectedEnemy;
			}

			selectedEnemy = list[0];

			return selectedEnemy;
		}

        public void RemoveTarget() {
			// Clears the current target, so the next Update searches again.
			this.targetUnit = null;
		}

		public void GrayOutDefenseTower() {
			if (navMeshObstacle != null) {
				// An enabled NavMeshObstacle makes agents route around the tower.
				navMeshObstacle.enabled = true;
			}
			// Moving to the Environment layer and disabling TroopAttack and DefenseTowerUnit takes
			// the tower out of combat. Each object in disableWhenGrayOut is also deactivated.
			this.gameObject.layer = LayerConst.Environment;
			this.DefenseTowerUnit.TroopAttack.enabled = false;
			this.DefenseTowerUnit.enabled = false;

			foreach (var go in disableWhenGrayOut) {
				go.SetActive(false);
			}
		}
    }


}
