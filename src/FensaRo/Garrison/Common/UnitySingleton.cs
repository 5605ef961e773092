using UnityEngine;

namespace FensaRo.Garrison.Common
{
    /// <summary>
    /// One component of type T for the whole game. Instance finds the one already in a scene or,
    /// when there is none, creates it on a new object that survives scene loads. _hack is the
    /// instance found so far, so callers can test for one without creating it.
    /// </summary>
    public class UnitySingleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        public static T _hack;

        public static T Instance
        {
            get
            {
                if (_hack == null)
                {
                    _hack = FindObjectOfType<T>();
                    if (_hack == null)
                    {
                        GameObject go = new GameObject(typeof(T).Name);
                        DontDestroyOnLoad(go);
                        _hack = go.AddComponent<T>();
                    }
                }
                return _hack;
            }
        }
    }
}
