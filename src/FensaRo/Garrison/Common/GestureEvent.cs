using System;
using UnityEngine;

namespace FensaRo.Garrison.Common
{
    /// <summary>
    /// Class for holding and accessing gestures
    /// </summary>
    public class GestureEvent
    {
        /// <summary>
        /// Plain holder. The fields stay false and null until assigned.
        /// </summary>
        public bool IsEnabled;
        public System.Action EventAction;
        public System.Func<bool> EventCondition;
    }
}
