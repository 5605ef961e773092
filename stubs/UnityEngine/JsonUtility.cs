// Stand-in for UnityEngine.JsonUtility (engine): JSON through System.Text.Json, mapped as Unity maps
// objects: public fields and [SerializeField] private fields (not properties, not [NonSerialized],
// readonly or engine-object fields), enums as numbers, null strings written as "", unknown names ignored.
using System;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions plain = Make(false), pretty = Make(true);

        static JsonSerializerOptions Make(bool indented) => new JsonSerializerOptions
        {
            IncludeFields = true,
            WriteIndented = indented,
            TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { UnityFields } }
        };

        /// <summary>
        /// Fields holding engine objects are dropped in this stub, while Unity writes them as an
        /// instance ID reference.
        /// </summary>
        static bool Skip(FieldInfo f) => f.IsStatic || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Object).IsAssignableFrom(f.FieldType) || typeof(Delegate).IsAssignableFrom(f.FieldType);

        static void UnityFields(JsonTypeInfo info)
        {
            // Arrays, lists, dictionaries and primitives keep System.Text.Json's handling here, so
            // a top-level array becomes a JSON array, while Unity's ToJson turns it into an empty
            // object.
            if (info.Kind != JsonTypeInfoKind.Object) return;
            for (int i = info.Properties.Count - 1; i >= 0; i--)
                if (!(info.Properties[i].AttributeProvider is FieldInfo f) || Skip(f)) info.Properties.RemoveAt(i);
                else if (f.FieldType == typeof(string)) { FieldInfo sf = f; info.Properties[i].Get = o => sf.GetValue(o) ?? ""; }
            for (Type t = info.Type; t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.NonPublic))
                {
                    if (Skip(f) || !f.IsDefined(typeof(SerializeField), true)) continue;
                    JsonPropertyInfo p = info.CreateJsonPropertyInfo(f.FieldType, f.Name);
                    FieldInfo field = f;
                    p.Get = o => field.GetValue(o) ?? (field.FieldType == typeof(string) ? "" : null);
                    p.Set = (o, v) => field.SetValue(o, v);
                    info.Properties.Add(p);
                }
            if (info.CreateObject == null && !info.Type.IsAbstract && !info.Type.IsInterface)
            {
                Type type = info.Type;
                info.CreateObject = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? () => Activator.CreateInstance(type, true)
                    : () => System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            }
        }

        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint) => obj == null ? "" : JsonSerializer.Serialize(obj, obj.GetType(), prettyPrint ? pretty : plain);

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrWhiteSpace(json)) return null;
            try { return JsonSerializer.Deserialize(json, type, plain); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
        }
    }
}
