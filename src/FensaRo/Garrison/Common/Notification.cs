/*
 * Routes events by name through one static dictionary of multicast delegates: listeners register
 * under an event name, and PostEvent wraps its arguments in an EventInfo and calls that name's
 * listeners synchronously.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FensaRo.Garrison.Common
{
    public static class Notification
    {
        static Dictionary<string, Action<EventInfo>> observerDic = new Dictionary<string, Action<EventInfo>>();

        public static void Clean()
        {
            observerDic.Clear();
        }

        public static void AddListener(string eventName, Action<EventInfo> listener)
        {
            if (observerDic.ContainsKey(eventName))
            {
                // Removing before adding keeps one subscription per delegate, so registering the
                // same listener twice still fires it once.
                observerDic[eventName] -= listener;
                observerDic[eventName] += listener;
            }
            else
            {
                observerDic.Add(eventName, listener);
            }
        }

        public static void RemoveListener(string eventName, Action<EventInfo> listener)
        {
            if (observerDic.ContainsKey(eventName))
            {
                observerDic[eventName] -= listener;
                // When the last listener is removed the delegate becomes null, so the key is
                // dropped and later posts warn instead of silently doing nothing.
                if (observerDic[eventName] == null)
                {
                    observerDic.Remove(eventName);
                }
            }
            else
            {
                Debug.LogWarning(string.Format("Can not find event [{0}]", eventName));
            }
        }

        public static void PostEvent(string eventName, params object[] eventInfo)
        {
            if (!observerDic.ContainsKey(eventName))
            {
                Debug.LogWarning(string.Format("Can not find event [{0}]", eventName));
                return;
            }
            try
            {
                if (observerDic[eventName] != null)
                {
                    EventInfo info = new EventInfo(eventName, eventInfo);
                    observerDic[eventName](info);
                }
            }
            catch (Exception e)
            {
                Debug.LogErrorFormat(string.Format("Post error for event [{0}]", eventName));
                Debug.LogException(e);
                // Rethrowing means a throwing listener stops the remaining ones in the chain.
                throw;
            }
        }
    }
}
