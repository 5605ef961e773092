// Stand-in for UnityEngine.ScriptableObject (engine): a data asset object; CreateInstance runs its
// Awake and OnEnable as Unity does, its null serialized strings, arrays and lists made empty first.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject o = (ScriptableObject)Activator.CreateInstance(type, true);
            o.name = "";
            Placeholders.FillData(o);
            foreach (string m in new[] { "Awake", "OnEnable" })
            {
                System.Reflection.MethodInfo mi = EngineLoop.FindMethod(type, m, false);
                if (mi != null && mi.GetParameters().Length == 0) EngineLoop.Call(o, mi);
            }
            return o;
        }
    }
}
