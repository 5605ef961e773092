// Stand-in for serialized references (engine internals): a script's public or [SerializeField] field
// of an engine type that is still null when the component is added gets a blank placeholder, the way
// a scene or prefab would have filled it: a GameObject field an inactive empty child, a component
// field a child holding that component, an art field (Sprite, Material, ...) a blank asset; null
// serialized arrays, lists and strings become empty, as Unity's serializer leaves them.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    internal static class Placeholders
    {
        static readonly Assembly engine = typeof(Object).Assembly;

        internal static bool IsSerialized(FieldInfo f)
            => !f.IsStatic && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && !typeof(Delegate).IsAssignableFrom(f.FieldType)
               && (f.IsPublic || f.IsDefined(typeof(SerializeField), true));

        public static void Fill(Component c)
        {
            for (Type t = c.GetType(); t != null && t.Assembly != engine; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (!IsSerialized(f) || f.IsDefined(typeof(HideInInspector), true) || f.GetValue(c) != null) continue;
                    object v = Make(f.FieldType, f.Name, c.transform);
                    if (v != null) f.SetValue(c, v);
                }
        }

        public static void FillData(ScriptableObject o)
        {
            for (Type t = o.GetType(); t != null && t.Assembly != engine; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (IsSerialized(f) && f.GetValue(o) == null && (f.FieldType == typeof(string) || f.FieldType.IsArray || f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>)))
                        f.SetValue(o, Make(f.FieldType, f.Name, null));
        }

        static object Make(Type type, string name, Transform owner)
        {
            if (type == typeof(string)) return "";
            if (type.IsArray) return type.GetArrayRank() == 1 ? Array.CreateInstance(type.GetElementType(), 0) : null;
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>)) return Activator.CreateInstance(type);
            if (type.IsAbstract || type.IsInterface || type.IsValueType || type.IsGenericTypeDefinition) return null;
            if (type == typeof(GameObject))
            {
                GameObject go = new GameObject(name, false);
                go.transform.SetParent(owner, false);
                return go;
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                if (type.Assembly != engine || type == typeof(MonoBehaviour) || type == typeof(Behaviour) || type == typeof(Component)) return null;
                GameObject go = new GameObject(name);
                go.transform.SetParent(owner, false);
                return go.AddComponent(type);
            }
            bool serializableOwn = type.Assembly != engine && type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(type);
            if (type.Assembly != engine && !serializableOwn) return null;
            if (typeof(IEnumerable).IsAssignableFrom(type) && !serializableOwn) return null;
            if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return null;
            object o = Activator.CreateInstance(type, true);
            if (o is Object uo) uo.name = name;
            return o;
        }
    }
}
