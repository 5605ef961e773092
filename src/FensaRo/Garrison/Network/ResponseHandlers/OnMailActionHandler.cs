/*
 * Applies a mail reply to the mail manager: field 1 updates one mail's collected, deleted and read
 * flags by its ID, and field 0 adds the reply's mails.
 */
using UnityEngine;

using FensaRo.Garrison.LanvoFen;
using FensaRo.Garrison.Network;
using FensaRo.Garrison.Common;

using FensaRo.Garrison.Manager;

namespace FensaRo.Garrison.Network.ResponseHandlers
{
    public class OnMailActionHandler {

        public OnMailActionHandler() {

        }

        public static void HandleEvent(NMOperation.MailAction evt) {

			if (evt.ReturnCode == 0) {
				if (evt.Response.Exist(1)) {
                    GarrisonSingleton<MailManager>.Instance.UpdateMailFromServerResponse(evt.Response.MailID, evt.Response.IsColl, evt.Response.IsDel, evt.Response.IsRead);
                }
				// The add step runs after the flag update and is skipped when no manager instance
				// exists.
				if (evt.Response.Exist(0) && GarrisonSingleton<MailManager>.Instance != null) {
                    GarrisonSingleton<MailManager>.Instance.AddMails(evt.Response.Mails);
                }
				
			}
			else {
				Debug.LogErrorFormat("<color=maroon>RESPONSE: </color>failed to receive mail: {0}", evt.ReturnCode);
			}
		}
	}
}
