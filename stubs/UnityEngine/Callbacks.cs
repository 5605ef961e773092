// Stand-in for the engine's message lookup (engine internals): the script messages a component type
// declares, found by reflection on public and private methods as Unity does.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Finds each message once per type and caches it under a lock. The search walks from the type
    /// up to, but not into, Component. It takes the first non-generic method with the right name
    /// and parameter count, so an override in a subclass wins.
    /// </summary>
    internal sealed class Callbacks
    {
        static readonly Dictionary<Type, Callbacks> cache = new Dictionary<Type, Callbacks>();

        public MethodInfo Awake, OnEnable, Start, Update, LateUpdate, FixedUpdate, OnDisable, OnDestroy;
        public MethodInfo OnApplicationPause, OnApplicationFocus, OnApplicationQuit;

        public static Callbacks Of(Type type)
        {
            lock (cache)
            {
                if (cache.TryGetValue(type, out Callbacks cb)) return cb;
                cb = new Callbacks
                {
                    Awake = Find(type, "Awake", 0), OnEnable = Find(type, "OnEnable", 0), Start = Find(type, "Start", 0),
                    Update = Find(type, "Update", 0), LateUpdate = Find(type, "LateUpdate", 0), FixedUpdate = Find(type, "FixedUpdate", 0),
                    OnDisable = Find(type, "OnDisable", 0), OnDestroy = Find(type, "OnDestroy", 0),
                    OnApplicationPause = Find(type, "OnApplicationPause", 1), OnApplicationFocus = Find(type, "OnApplicationFocus", 1),
                    OnApplicationQuit = Find(type, "OnApplicationQuit", 0)
                };
                cache[type] = cb;
                return cb;
            }
        }

        static MethodInfo Find(Type type, string name, int parameters)
        {
            for (Type t = type; t != null && t != typeof(Component); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == parameters) return m;
            return null;
        }
    }
}
