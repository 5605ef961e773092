// Stand-in for Object.Instantiate's copy (engine internals): copies the object tree with its
// components and their serialized fields; references into the copied tree point at the copies.
// Fields of the stand-in's own components are copied whole (they stand for the engine's state).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Copies a GameObject tree, or the tree of a component's GameObject, in two passes. CopyTree
    /// builds every object and component and records each original-to-copy pair in a reference map.
    /// CopyFields then fills fields, so references inside the tree resolve to copies while other
    /// Unity objects stay shared. The engine loop stays suspended until the root is placed and
    /// parented, so Awake and OnEnable see the final pose. A non-GameObject object is copied alone.
    /// Value copying drops delegates, multi-dimensional arrays and anything nested past ten levels,
    /// and reuses the map so shared or cyclic values are copied once.
    /// </summary>
    internal static class Cloner
    {
        static readonly Assembly engine = typeof(Object).Assembly;
        static readonly object Skip = new object();

        public static Object Clone(Object original, Transform parent, bool worldSpace, (Vector3 position, Quaternion rotation)? pose)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (source == null)
            {
                Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
                map[original] = copy;
                CopyFields(original, copy, map);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            EngineLoop.Suspend();
            try
            {
                List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
                GameObject root = CopyTree(source, map, pairs);
                root.name = source.name + "(Clone)";
                foreach (KeyValuePair<Component, Component> p in pairs) CopyFields(p.Key, p.Value, map);
                Transform t = root.transform;
                if (pose.HasValue)
                {
                    if (parent != null) t.SetParent(parent, false);
                    t.position = pose.Value.position;
                    t.rotation = pose.Value.rotation;
                }
                else if (parent != null) t.SetParent(parent, worldSpace);
                if (root.activeInHierarchy) EngineLoop.ActivationChanged(root, true);
            }
            finally { EngineLoop.Resume(); }
            return (Object)map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject dst = new GameObject(src.name, src.activeSelf) { tag = src.tag, layer = src.layer };
            map[src] = dst;
            RectTransform s = (RectTransform)src.transform, d = (RectTransform)dst.transform;
            map[s] = d;
            d.localPosition = s.localPosition; d.localRotation = s.localRotation; d.localScale = s.localScale;
            d.anchorMin = s.anchorMin; d.anchorMax = s.anchorMax; d.sizeDelta = s.sizeDelta; d.pivot = s.pivot;
            foreach (Component c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                Component copy = EngineLoop.Attach(dst, c.GetType());
                if (c is Behaviour b) ((Behaviour)copy).enabled = b.enabled;
                map[c] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }
            foreach (Transform child in s.children)
                if (!child.gameObject.destroyed) CopyTree(child.gameObject, map, pairs).transform.SetParent(d, false);
            return dst;
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            for (Type t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                bool whole = t.Assembly == engine;
                foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (!whole && !Placeholders.IsSerialized(f)) continue;
                    object v = CopyValue(f.GetValue(src), whole, map, 0);
                    if (v != Skip) f.SetValue(dst, v);
                }
            }
        }

        static object CopyValue(object v, bool whole, Dictionary<object, object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out object m) ? m : o;
            Type type = v.GetType();
            if (type.IsPrimitive || type.IsEnum || v is string || v is decimal) return v;
            if (depth > 10 || v is Delegate) return Skip;
            if (type.IsValueType) return v;
            if (v is Array a)
            {
                if (a.Rank != 1) return Skip;
                Array copy = Array.CreateInstance(type.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) { object e = CopyValue(a.GetValue(i), whole, map, depth + 1); if (e != Skip) copy.SetValue(e, i); }
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object e in (IList)v) { object c = CopyValue(e, whole, map, depth + 1); if (c != Skip) copy.Add(c); }
                return copy;
            }
            bool own = type.Assembly != engine && type.Assembly != typeof(object).Assembly && type.IsDefined(typeof(SerializableAttribute), false);
            if (type.Assembly != engine && !own) return Skip;
            if (map.TryGetValue(v, out object done)) return done;
            object instance = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true)
                : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            map[v] = instance;
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (!whole && t.Assembly != engine && !Placeholders.IsSerialized(f)) continue;
                    object c = CopyValue(f.GetValue(v), whole, map, depth + 1);
                    if (c != Skip) f.SetValue(instance, c);
                }
            return instance;
        }
    }
}
