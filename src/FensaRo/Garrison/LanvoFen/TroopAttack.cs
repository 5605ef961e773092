/*
 * Defines command 203 for a troop attack. The request collects target ids with a damage ratio for
 * each target, flattened target positions, and paired target ids with their positions. Package
 * writes each group to its keys only when the group has content, and the read helpers rebuild the
 * lists from received data. The response carries EffectInfo records per target plus the same
 * position and pair data. Positions are sent as x and z only and are rebuilt as three-element
 * arrays with y set to 0.
 */
using FensaRo.Garrison.Data;
using FensaRo.Utils;
using System.Collections.Generic;
using System.Linq;

namespace FensaRo.Garrison.LanvoFen {
	public static partial class NMOperation {
		public class TroopAttack : NMServerCommand< TroopAttack.EventRequest, TroopAttack.EventResponse > {
			public override byte Code {
				get {
					return 203;
				}
			}

			public static class IDs {
				public const byte Targets = 0;
				public const byte SkillID = 1;
				public const byte AttackerID = 2;
				public const byte DamageID = 3;
				public const byte Position = 4;
				public const byte FirstTime = 5;
				public const byte PairTarget = 6;
				public const byte PairPosition = 7;
				public const byte DamageRatio = 8;
			}

			public class EventRequest : NMData {
				/// <summary>
				/// The add methods are the only writers of these local lists, and Package is their
				/// only reader. The Get methods read the packed keys instead, so for data built
				/// locally they return empty results until Package has run.
				/// </summary>
				List<int> _TargetList = new List<int>();
				List<float> _TargetPosition = new List<float>();

				List<int> _PairTargets = new List<int>();
				List<float> _PairPosition = new List<float>();

				List<float> _DamageRatio = new List<float>();

				/// <summary>
				/// Targets and damage ratios are appended together, so index i in each array refers
				/// to the same target.
				/// </summary>
				public void Attack( int tar, float damageRatio ) {
					_TargetList.Add( tar );
					_DamageRatio.Add( damageRatio );
				}

				public List<int> GetAttackList() {
					if ( base.Exist( IDs.Targets ) == true ) {
						int[] ary = _Data.GetValue<int[]>( IDs.Targets );
						return ary.ToList();
					}
					return new List<int>();
				}

				public List<float> GetDamageRatios() {
					if ( base.Exist( IDs.DamageRatio ) == true ) {
						float[] ary = _Data.GetValue<float[]>( IDs.DamageRatio );
						return ary.ToList();
					}
					return new List<float>();
				}

				/// <summary>
				/// Only three-element arrays are accepted, and any other length is dropped
				/// silently. For [3, 1, 4], the values 3 and 4 are stored and the middle value is
				/// discarded.
				/// </summary>
				public void AttackPosition( float[] tar ) {
					if ( tar.Length == 3 ) {
						_TargetPosition.Add( tar[0] );
						_TargetPosition.Add( tar[2] );						
					}
				}
				
				public List<float[]> GetAttackPositionList() {
					if ( base.Exist( IDs.Position ) == true ) {
						float[] ary = _Data.GetValue<float[]>( IDs.Position );
						// An odd length yields an empty list. For example, [3, 4, 5, 6] yields [3,
						// 0, 4] and [5, 0, 6].
						if ( ary.Length % 2 == 0 ) {
							List<float[]> rValue = new List<float[]>();
							for ( int i = 0;i < ary.Length ;i = i + 2 ) {
								rValue.Add( new float[] { ary[i], 0, ary[i + 1] } );
							}
							return rValue;
						}
					}
					return new List<float[]>();
				}

				/// <summary>
				/// The id is recorded only when its position is accepted, which keeps exactly two
				/// floats per id.
				/// </summary>
				public void PairTargetLocation( int netID, float[] tar ) {
					if ( tar.Length == 3 ) {
						_PairPosition.Add( tar[0] );
						_PairPosition.Add( tar[2] );

						_PairTargets.Add( netID );
					}
				}

				public Dictionary<int, float[]> GetPairLocation() {
					Dictionary<int, float[]> rValue = new Dictionary<int, float[]>();
					if ( Exist( IDs.PairTarget ) == true && Exist( IDs.PairPosition ) == true ) {
						int[] tars = GetValue<int[]>( IDs.PairTarget );
						float[] pos = GetValue<float[]>( IDs.PairPosition );
						// Target i takes floats 2i and 2i+1, so ids [8, 9] with [1, 2, 3, 4] map 8
						// to [1, 0, 2] and 9 to [3, 0, 4]. A repeated id throws ArgumentException
						// from Dictionary.Add.
						for ( int i = 0;i < tars.Length ; i++ ) {
							rValue.Add( tars[i], new float[] { pos[( i *2 )], 0, pos[( i *2 )+1] } );
						}
					}
					return rValue;
				}

				public override Dictionary<byte, object> Package() {
					if ( _TargetList.Count > 0 ) {
						_Data.SetKey( IDs.Targets, _TargetList.ToArray() );
						_Data.SetKey( IDs.DamageRatio, _DamageRatio.ToArray() );
					}
					if ( _TargetPosition.Count > 0 ) {
						_data.SetKey( IDs.Position, _TargetPosition.ToArray() );
					}

					// Pairs are written only when every id has exactly two floats, which keeps
					// PairTarget and PairPosition in step for GetPairLocation.
					if ( _PairTargets.Count > 0 && _PairPosition.Count == ( _PairTargets.Count * 2 ) ) {
						_data.SetKey( IDs.PairTarget, _PairTargets.ToArray() );
						_data.SetKey( IDs.PairPosition, _PairPosition.ToArray() );
					}

					return _Data;
				}

				public int AttackerID {
					get {
						return GetValue<int>( IDs.AttackerID );
					}
					set {
						this.SetValue( IDs.AttackerID, value );
					}
				}

				public int SkillID {
					get {
						return GetValue<int>( IDs.SkillID );
					}
					set {
						this.SetValue( IDs.SkillID, value );
					}
				}

				public int DamageID {
					get {
						return GetValue<int>( IDs.DamageID );
					}
					set {
						this.SetValue( IDs.DamageID, value );
					}
				}

				public bool FirstTime {
					get {
						return GetValue< bool >( IDs.FirstTime );
					}
					set {
						this.SetValue(IDs.FirstTime , value );
					}
				}
			}

			public class EventResponse : NMData {
				/// <summary>
				/// Holds EffectInfo records queued by AddTargetEffect, which Package writes to key
				/// 0. The response has no damage ratio list.
				/// </summary>
				List<EffectInfo> _info = new List<EffectInfo>();
				List<float> _TargetPosition = new List<float>();

				List<int> _PairTargets = new List<int>();
				List<float> _PairPosition = new List<float>();

				public List<EffectInfo> GetEffectList() {
					if ( Exist( IDs.Targets ) == true ) {
						var ary = _Data.GetValue<object[]>( IDs.Targets );
						// Each element goes through an as-cast, so an element that is not a
						// dictionary reaches EffectInfo as null.
						return ary.ToList().ConvertAll( o => new EffectInfo( o as Dictionary<byte, object> ) );
					}
					return new List<EffectInfo>();
				}

				public void AddTargetEffect( EffectInfo info ) {
					_info.Add( info );
				}

				public void AddPosition( float[] tar ) {
					if ( tar.Length == 3 ) {
						_TargetPosition.Add( tar[0] );
						_TargetPosition.Add( tar[2] );
					}
				}
				
				public List<float[]> GetAttackPositionList() {
					if ( Exist( IDs.Position ) == true ) {
						float[] ary = _Data.GetValue<float[]>( IDs.Position );
						if ( ary.Length % 2 == 0 ) {
							List<float[]> rValue = new List<float[]>();
							for ( int i = 0; i < ary.Length ; i = i + 2 ) {
								rValue.Add( new float[] { ary[i], 0, ary[i + 1] } );
							}
							return rValue;
						}
					}
					return new List<float[]>();
				}

				public void PairTargetLocation( int netID, float[] tar ) {
					if ( tar.Length == 3 ) {
						_PairPosition.Add( tar[0] );
						_PairPosition.Add( tar[2] );

						_PairTargets.Add( netID );
					}
				}

				public Dictionary<int, float[]> GetPairLocation() {
					Dictionary<int, float[]> rValue = new Dictionary<int, float[]>();
					if ( Exist( IDs.PairTarget ) == true && Exist( IDs.PairPosition ) == true ) {
						int[] tars = GetValue<int[]>( IDs.PairTarget );
						float[] pos = GetValue<float[]>( IDs.PairPosition );
						for ( int i = 0; i < tars.Length; i++ ) {
							rValue.Add( tars[i], new float[] { pos[( i * 2 )], 0, pos[( i * 2 ) + 1] } );
						}
					}
					return rValue;
				}

				public override Dictionary<byte, object> Package() {
					if ( _info.Count > 0 ) {
						// Key 0 holds packed EffectInfo dictionaries in the response but an int
						// array in the request.
						_Data.SetKey( IDs.Targets, _info.ConvertAll( x => ( x.Package() as object ) ).ToArray() );
					}

					if ( _TargetPosition.Count > 0 ) {
						_Data.SetKey( IDs.Position, _TargetPosition.ToArray() );
					}

					if ( _PairTargets.Count > 0 && _PairPosition.Count == ( _PairTargets.Count * 2 ) ) {
						_data.SetKey( IDs.PairTarget, _PairTargets.ToArray() );
						_data.SetKey( IDs.PairPosition, _PairPosition.ToArray() );
					}

					return _Data;
				}

				

				/// <summary>
				/// The attacker, skill, damage and first-time fields use the same keys as in the
				/// request: 2, 1, 3 and 5.
				/// </summary>
				public int AttackerID {
					get {
						return GetValue<int>( IDs.AttackerID );
					}
					set {
						this.SetValue( IDs.AttackerID, value );
					}
				}

				public int SkillID {
					get {
						return GetValue<int>( IDs.SkillID );
					}
					set {
						this.SetValue( IDs.SkillID, value );
					}
				}

				public int DamageID {
					get {
						return GetValue<int>( IDs.DamageID );
					}
					set {
						this.SetValue( IDs.DamageID, value );
					}
				}

				public bool FirstTime {
					get {
						return GetValue<bool>( IDs.FirstTime );
					}
					set {
						this.SetValue( IDs.FirstTime, value );
					}
				}
			}

			public class ReturnCodes : BaseReturnCodes {
			}
		}
	}
}
