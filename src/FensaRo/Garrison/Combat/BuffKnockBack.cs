/*
 * Buff that pushes a unit in a straight line toward a destination at a fixed speed, freezing
 * troops while they move. Execute records the start, direction and distance, then nudges the unit
 * 0.5 along the direction. Update moves it each frame and clamps it at the destination, where the
 * buff finishes.
 */
using FensaRo.Garrison.Combat;
using UnityEngine;
using FensaRo.Garrison.Combat.Troop;
using FensaRo.Garrison.Common;

namespace FensaRo.Garrison.Combat
{
	public class BuffKnockBack : UnitBuff
	{
		private Vector3 _dir;

		private float _speed;
		private float _distant;
		private Vector3 _startPos;
		private Vector3 _dest;

		public BuffKnockBack(Vector3 dest, float speed)
		{
			_speed = speed;
			_dest = dest;
		}

		public override void Execute(UnitBase unit, BuffInfo buff, int sourceId, int skillId)
		{
			// The duration is forced to 3 seconds, so the base timer ends the push if the unit has
			// not arrived by then.
			buff.element.buff_duration = 3f;
			base.Execute(unit, buff, sourceId, skillId);

			if (unit is TroopUnit)
                (unit as TroopUnit).Freeze();

			_startPos = unit.transform.position;

			_dir = (_dest-_startPos).normalized;
			_distant = (_dest-_startPos).magnitude;

			unit.transform.position = unit.transform.position+_dir*0.5f;
		}

		public override void Update ()
		{
			base.Update();
			if(!isRunning)
				return;

			Vector3 vec = owner.transform.position + _dir * _speed * Time.deltaTime;
			// Squared lengths are compared: with distance 4, a step is taken only while the
			// squared offset stays under 16.
			if( (vec- _startPos).sqrMagnitude < _distant*_distant)
				owner.transform.position = vec;
			else
			{
				owner.transform.position = _startPos + _dir * _distant;
				Finish();
			}
		}

		public override void Finish()
		{
			base.Finish();
            if (owner is TroopUnit)
                (owner as TroopUnit).UnFreeze();
		}
	}
}
