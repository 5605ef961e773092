using System.Collections.Generic;

namespace FensaRo.Utils
{
    /// <summary>
    /// An event the server pushes: a code and its fields.
    /// </summary>
    public abstract class NMEvent : NMData
    {
        public abstract byte Code { get; }

        /// <summary>
        /// The event of type T over the received fields.
        /// </summary>
        public static T Create<T>(Dictionary<byte, object> data) where T : NMEvent, new()
        {
            T evt = new T();
            evt.Load(data);
            return evt;
        }
    }
}
