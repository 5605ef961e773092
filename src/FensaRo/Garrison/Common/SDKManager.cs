/*
 * Adds the IAP, analytics and Facebook helper components to its own GameObject and forwards
 * payment and Facebook bind and unbind requests to them. Facebook account state lives in the saved
 * data. SwitchToFacebookAccount writes AuthType and FacebookID, and CheckFacebookStatus derives
 * IsFacebookConnected from them. Switching to an account saves and unlocks rewards; cancelling
 * clears the link, saves and restarts the game.
 */
using System.Collections.Generic;
using FensaRo.Utils;
using FensaRo.Garrison.Manager;
using UnityEngine;
using UnityEngine.Events;

namespace FensaRo.Garrison.Common
{
    public class SDKManager : UnitySingleton<SDKManager>
    {
        public bool IsLoggedIn = true;

        public UnityIAPHelper UnityIAPSDK;
        public UnityAnalyticsHelper UnityAnalyticsSDK;
        public FBHelper FacebookSDK;

		public bool IsFacebookConnected = false;

        /// <summary>
        /// Must run before Pay, BindFacebook or UnbindFacebook, which use the helper fields without
        /// null checks.
        /// </summary>
        public void InitSDK()
        {
            UnityIAPSDK = this.gameObject.AddComponent<UnityIAPHelper>();
            if (this.UnityIAPSDK != null)
            {
                UnityIAPSDK.UnityIAPInit();
            }

            UnityAnalyticsSDK = this.gameObject.AddComponent<UnityAnalyticsHelper>();

            FacebookSDK = this.gameObject.AddComponent<FBHelper>();
            if (this.FacebookSDK != null)
            {
                FacebookSDK.InitFB();
            }
        }

        public void Login()
        {
        }

        public void Logout()
        {
        }

        public void Exit()
        {
        }

        public void Pay(string storeID, string callBackInfo)
        {
            UnityIAPSDK.UnityIAPPay(storeID, callBackInfo);
        }

        public void BindFacebook()
        {
            FacebookSDK.FBLogin();
        }

        public void UnbindFacebook()
        {
            FacebookSDK.Unbind();
        }

        public void CheckFacebookStatus()
        {
            var sd = SaveLoad.Load();
            if(sd == null)
            {
                IsFacebookConnected = false;
            }
            else
            {
                // Counts as connected only when AuthType is exactly "Facebook" and FacebookID is
                // non-empty; missing save data counts as not connected.
                IsFacebookConnected = sd.GetValue("AuthType") == "Facebook" && !string.IsNullOrEmpty(sd.GetValue("FacebookID"));
            }
        }

        public void SwitchToFacebookAccount(string facebookID)
        {
           
            var sd = SaveLoad.Load();
            // With no save data it shows an error whose only action restarts the game, then
            // returns before IsFacebookConnected is recomputed.
            if(sd == null)
            {
                Debug.LogError("No Save Data!");

                string title = Manager.LOC.TXT("__ERROR");
                string msg = Manager.LOC.TXT("__INVALIDCREDENTIAL");
                UIMessageView.IconType ic = UIMessageView.IconType.Error;
                bool close = false;


                List<UnityAction> action = new List<UnityAction>();
                action.Add(() => 
                {
                    GameFlow.RestartGame();
                });

                UIMessageView.Show(title, msg, ic, close, action);

                return;
            }
            else
            {
                // This is the marker FBHelper.Unbind sends. AuthType reverts to MasterID and
                // FacebookID is cleared, each only if it already held a value; then the data is
                // saved and the game restarts.
                if(facebookID == "__cancel__")
                {
                    if(!string.IsNullOrEmpty(sd.GetValue("AuthType")))
                        sd.SetValue("AuthType", "MasterID");

                    if(!string.IsNullOrEmpty(sd.GetValue("FacebookID")))
                        sd.SetValue("FacebookID", string.Empty);

                    SaveLoad.Save(sd);

                    GameFlow.RestartGame();
                }
                else
                {
                    sd.SetValue("AuthType", "Facebook");
                    sd.SetValue("FacebookID", facebookID);
                    SaveLoad.Save(sd);

					// Rewards unlock only if a RewardManager instance exists at this moment.
					if (RewardManager.Instance != null)
					{
						RewardManager.Instance.UnlockRewards();
					}
                }
            }
            // Refreshes IsFacebookConnected from the data just saved.
            CheckFacebookStatus();
        }        
    }
}
