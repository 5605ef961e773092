/*
 * Receives CustomObject responses and only logs a warning; the event's contents are not read.
 */
using UnityEngine;
using FensaRo.Garrison.LanvoFen;


namespace FensaRo.Garrison.Network.ResponseHandlers
{
	public class OnCustomObjectHandler
	{
		public OnCustomObjectHandler()
		{
		}

		public static void HandleEvent ( NMOperation.CustomObject evt )
		{
			Debug.LogWarning("OnCustomObjectHandler");
		}
	}
}
