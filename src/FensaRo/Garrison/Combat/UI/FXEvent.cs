/*
 * Data holder that pairs an effect name with an enable flag and a condition callback.
 */
using System;

namespace FensaRo.Garrison.Combat.UI
{
	public class FXEvent
	{
		public bool IsEnabled;
		public string FXPlay;
		public Func<bool> FXCondition;
	}
}
