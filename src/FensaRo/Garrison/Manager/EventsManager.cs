/*
 * Holds in-game event data and fetches it, along with event images, over the web as coroutines.
 * Create only sets the singleton, and the coroutines must be started by a coroutine runner.
 * LoadGameEvents fills AllEvents from the JSON at the configured events URL and calls the callback
 * only when the parsed object is non-null; an empty response calls nothing.
 */
using System.Collections;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.UI;
using UnityEngine;
using FensaRo.Garrison.Login;

namespace FensaRo.Garrison.Manager
{
    public class EventsManager : GarrisonSingleton<EventsManager>
    {
        public InGameEvents AllEvents;
        public GameEvents Events { get; set; }
        public string ResourceUrl { get; internal set; }
        private string _endEvent;

        public EventsManager()
        {
           
        }

        public static void Create()
        {
            _this = new EventsManager();
        }

        public IEnumerator LoadGameEvents(System.Action callback)
        {
            using (WWW w = new WWW(GameSettings.Instance.URL_Events))
            {
                yield return w;
                if (!string.IsNullOrEmpty(w.text))
                {
                    AllEvents = JsonUtility.FromJson<InGameEvents>(w.text);
                    if (AllEvents != null)
                    {
                        callback();
                    }
                }
            }
        }

        public IEnumerator LoadEventImage(string url, System.Action<Texture2D> callback)
        {
            using (WWW www = new WWW(url))
            {
                yield return www;
                // The callback is skipped when no texture comes back, so callers get no failure
                // signal.
                if (www.texture != null)
                {
                    callback(www.texture);
                }
            }
        }
    }
}
