using System;

namespace FensaRo.Garrison.UI
{
    /// <summary>
    /// One in-game event of the event list: its name and picture address.
    /// </summary>
    [Serializable]
    public class GameEvents
    {
        public string name;
        public string image;
    }
}
