namespace FensaRo.Garrison.Common
{
    /// <summary>
    /// What Notification.PostEvent hands its listeners: the event name and the posted values.
    /// </summary>
    public class EventInfo
    {
        public string Name { get; private set; }

        private object[] args;

        public EventInfo(string name, object[] args)
        {
            Name = name;
            this.args = args ?? new object[0];
        }

        /// <summary>
        /// The value posted at index, or default(T) when fewer values were posted.
        /// </summary>
        public T Get<T>(int index)
        {
            if (index < 0 || index >= args.Length || args[index] == null)
            {
                return default(T);
            }
            return (T)args[index];
        }
    }
}
