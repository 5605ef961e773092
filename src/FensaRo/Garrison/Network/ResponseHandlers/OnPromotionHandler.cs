/*
 * Shows a message box with the result of a coupon redemption response. On success the text is
 * filled with the coupon code held in lastCoupon; any other return code shows a generic coupon
 * error instead.
 */
using System.Collections.Generic;
using FensaRo.Garrison.LanvoFen;
using FensaRo.Garrison.Common;
using UnityEngine;
using FensaRo.Garrison.Manager;

namespace FensaRo.Garrison.Network.ResponseHandlers {
	public class OnPromotionHandler {
        /// <summary>
        /// This is read only when formatting the success text, so it has to hold the redeemed
        /// coupon before the response is handled.
        /// </summary>
        public static string lastCoupon = string.Empty;
        
		public static void HandleEvent(NMOperation.Promotion evt) {
			if (evt.ReturnCode == FensaRo.Utils.ReturnCodes.OK) {
				UIMessageView.Show(LOC.TXT("__ERROR"), string.Format(LOC.TXT("__COUPON_SUCC"), lastCoupon), UIMessageView.IconType.NONE, false,
					new List<UnityEngine.Events.UnityAction>() { delegate {} });

			} else {
				UIMessageView.Show(LOC.TXT("__ERROR"), LOC.TXT("__COUPON_ERROR"), UIMessageView.IconType.NONE, false,
					new List<UnityEngine.Events.UnityAction>() { delegate {} });
			}
		}
    }
}
