/*
 * HandleStatusChange shows a localized no-internet error dialog with close set to false; its only
 * action restarts the game through GameFlow.RestartGame.
 */
using System.Collections.Generic;
using UnityEngine.Events;
using FensaRo;
using FensaRo.Garrison.Common;

namespace FensaRo.Garrison.Network.StatusResponse
{
    public class StatusDisconnect
    {
        public StatusDisconnect()
        {

        }

        public static void HandleStatusChange()
        {
            string title = Manager.LOC.TXT("__NO_INTERNET_TITLE");
			string msg =  Manager.LOC.TXT("__NO_INTERNET");
			UIMessageView.IconType ic = UIMessageView.IconType.Error;
			bool close = false;
			List<UnityAction> action = new List<UnityAction>
			{ () =>{ GameFlow.RestartGame(); }, };
			
			UIMessageView.Show(title, msg, ic, close, action);
        }
    }   
}
