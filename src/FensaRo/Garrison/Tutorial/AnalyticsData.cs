/*
 * Sends one onboarding analytics event when the state is entered, reporting this state's
 * configured step number as a combat tutorial step.
 */
using UnityEngine;
using UnityEngine.UI;
using FensaRo.Garrison.Combat;
using BehaviorDesigner.Runtime;
using FensaRo.Garrison.Data;
using FensaRo.Garrison.Combat.UI;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.UI;
using static FensaRo.Garrison.Utils.MySqlSerialization;

namespace FensaRo.Garrison.Tutorial
{
    public class AnalyticsData : TutorialAction
    {
        /// <summary>
        /// Set per animator state so each state reports its own position in the tutorial.
        /// </summary>
        public int step;
        public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
            SDKManager.Instance.UnityAnalyticsSDK.OnboardingAnalytics(UnityAnalyticsHelper.Analytics_Onboarding.tutorial_combat_step, step);
        }
    }
}
