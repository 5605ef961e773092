/*
 * Defines command 254. Its request holds a robot-assignment flag and three float multipliers, each
 * under the byte key that IDs gives it, and its response is empty. IDs also lists GameOver,
 * SoulStone1000 and AllSkills, but the request has no accessor for those three keys.
 */
using FensaRo.Utils;

namespace FensaRo.Garrison.LanvoFen {
	public static partial class NMOperation {
		public class BattleDebugAction : NMServerCommand< BattleDebugAction.EventRequest, BattleDebugAction.EventResponse > {
			public override byte Code {
				get {
					return 254;
				}
			}

			public static class IDs {
				public const byte AssignRobot = 0;
				public const byte GameOver = 1;
				public const byte SoulStone1000 = 2;
				public const byte DamageFactor = 3;
				public const byte AllSkills = 4;
				public const byte DefenseFactor = 5;
				public const byte HealingFactor = 6;
			}

			public class EventRequest : NMData {
				public bool AssignRobot {
					get {
						return GetValue<bool>( 0 );
					}
					set {
						this.SetValue( 0, value );
					}
				}

				/// <summary>
				/// The three factor properties use the literal keys 3, 5 and 6, which match
				/// DamageFactor, DefenseFactor and HealingFactor in IDs. Renumbering IDs does not
				/// move these properties.
				/// </summary>
				public float DamageFactor {
					get {
						return GetValue<float>( 3 );
					}
					set {
						this.SetValue( 3, value );
					}
				}

				public float DefenseFactor {
					get {
						return GetValue<float>( 5 );
					}
					set {
						this.SetValue( 5, value );
					}
				}

				public float HealingFactor {
					get {
						return GetValue<float>( 6 );
					}
					set {
						this.SetValue( 6, value );
					}
				}
			}

			public class EventResponse : NMData {
			}

			public class ReturnCodes : BaseReturnCodes {
			}
		}
	}
}
