namespace FensaRo.Garrison.Common
{
    /// <summary>
    /// A plain-class singleton: each manager's Create sets _this, and Instance hands it out (null
    /// until created or after a failed load).
    /// </summary>
    public class GarrisonSingleton<T> where T : class
    {
        protected static T _this;

        public static T Instance
        {
            get { return _this; }
        }
    }
}
