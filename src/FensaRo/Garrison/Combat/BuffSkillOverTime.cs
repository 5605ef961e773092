/*
 * Damage-over-time buff that sends a troop-attack request to the server once per interval, on
 * behalf of a given attacker and skill, until a set count of ticks is reached. It does not call
 * the base Execute. Its timer counts up and ignores the buff duration. Whether this client sends a
 * tick depends on the combat type and on who controls the owner.
 */
using System;
using FensaRo.Garrison.Combat;
using UnityEngine;
using FensaRo.Garrison.Combat.Troop;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.LanvoFen;
using static FensaRo.Garrison.Utils.MySqlSerialization;
using FensaRo.Utils;

namespace FensaRo.Garrison.Combat
{
	public class BuffSkillOverTime : UnitBuff
	{
		private int _attackerId;
		private int _damageAmount;
		private float _interval;

		private int _damageCount;

		
		private int _ownerId;
		private int _ownerTeamId;

		public BuffSkillOverTime(int attackerId, int skillId, int count, float interval) : base()
		{
			_attackerId = attackerId;
			_skillId = skillId;
			_damageAmount = count;
			_interval = interval;
		}

		public override void Execute(UnitBase unit, BuffInfo buff, int sourceId, int skillId)
		{
            isRunning = true;
            mTimer = 0;
			// Owner id and team are cached here so each tick can address the target without
			// reading owner again.
			_damageCount = 0;
			owner = unit;
			_ownerId = owner.NetworkID;
			_ownerTeamId = owner.TeamID;
            // With no buff data, an info of type NONE is built so that Type and Value have an info
            // to read.
            if (buff == null)
            {
                _info = new BuffInfo();
                _info.element = new FensaRo.Garrison.Utils.MySqlSerialization.Info_BuffElement();
                _info.element.buff_type = (int)BuffType.NONE;
            }
            else
            {
                _info = buff;
            }
		}

		public override void Update()
		{
			if(!isRunning)
				return;
                
            mTimer += Time.deltaTime;
			if(mTimer >= _interval)
			{
				_damageCount ++;
                // Subtracting the interval instead of zeroing the timer carries the leftover time
                // into the next tick.
                mTimer -= _interval;

				// The last tick ends the buff without damage. With count 3 and interval 1, hits
				// are sent at 1s and 2s, and the buff ends at 3s.
				if(_damageCount >= _damageAmount)
					Finish();
				else
					MakeDamage();	
			}
		}

		/// <summary>
		/// Unlike the base Finish, this does not report back to the source skill.
		/// </summary>
		public override void Finish()
		{
            isRunning = false;
		}

        private void MakeDamage()
        {
            switch (UnitySingleton<GameFlow>.Instance._CombatSettings.Type)
            {
                case CombatType.QUICKMATCH:
                // In these two modes the tick is always sent from this client.
                case CombatType.CAMPAIGN:
                    break;
                default:
                    // Allow self to send damage when the opponent left.
                    // Also allow robot's player to send the damage, because the robot not added yet at this point.
                    if (!owner.IsLocal && !CombatManager.Instance.IsOpponentLeft && !GameRoom.Instance.IsRobotPlaying)
                        return;
                    break;
            }

			var request = NMServerCommand<NMOperation.TroopAttack.EventRequest, NMOperation.TroopAttack.EventResponse>.CreateCommand<NMOperation.TroopAttack>();

			request.Request.SkillID = _skillId;
            request.Request.AttackerID = _attackerId;
			request.Request.DamageID = CombatUnitManager.Instance.GetAttackID(_ownerTeamId);

			var attacker = CombatUnitManager.Instance.GetTroopById (_attackerId);
            // If the attacker no longer exists, the buff ends and no request is sent.
            if (attacker == null)
            {
                Finish();
                return;
            }
			request.Request.FirstTime = false;

			request.Request.Attack (_ownerId, 1f);
			UnitySingleton<NetworkManager>.Instance.QueryServerEvent (request, false);
        }
	}
}
