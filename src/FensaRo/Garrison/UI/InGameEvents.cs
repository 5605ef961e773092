using System;
using System.Collections.Generic;

namespace FensaRo.Garrison.UI
{
    /// <summary>
    /// The event list served at URL_Events (JSON).
    /// </summary>
    [Serializable]
    public class InGameEvents
    {
        public List<GameEvents> events = new List<GameEvents>();
    }
}
