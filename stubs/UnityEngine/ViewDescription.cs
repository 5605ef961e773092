// Stand-in for prefab and asset data (engine internals): reads the plain-text view description
// (VIEWS.md) that AssetBundle.LoadFromFile and Resources.Load use, building prefabs (object trees
// with components and wired fields, kept out of every scene), animator controllers and assets.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal sealed class ViewDescription
    {
        static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();
        static readonly Assembly engine = typeof(Object).Assembly;

        public readonly Dictionary<string, Object> entries = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        readonly List<(object target, string member, string value, GameObject root, string where)> members = new List<(object, string, string, GameObject, string)>();
        readonly List<Component> created = new List<Component>();
        readonly string directory;
        string pendingPrefab;

        ViewDescription(string path) { directory = Path.GetDirectoryName(Path.GetFullPath(path)); }

        public static ViewDescription Load(string path)
        {
            ViewDescription d = new ViewDescription(path);
            SceneData saved = EngineLoop.buildingScene;
            EngineLoop.buildingScene = EngineLoop.assetScene;
            try
            {
                d.Parse(File.ReadAllLines(path), path);
                foreach ((object target, string member, string value, GameObject root, string where) m in d.members)
                {
                    try { d.Assign(m.target, m.member, m.value, m.root); }
                    catch (Exception e) { Debug.LogError(m.where + ": " + e.Message); }
                }
                foreach (Component c in d.created) if (c) Placeholders.Fill(c);
            }
            finally { EngineLoop.buildingScene = saved; }
            return d;
        }

        static int Indent(string line)
        {
            int n = 0;
            foreach (char ch in line) { if (ch == ' ') n++; else if (ch == '\t') n += 4; else break; }
            return n;
        }

        void Parse(string[] lines, string path)
        {
            string kind = null;
            GameObject root = null, lastObject = null;
            object lastTarget = null;
            RuntimeAnimatorController controller = null;
            BehaviorDesigner.Runtime.BehaviorTreeDescription tree = null;
            AnimatorControllerState state = null;
            List<(int indent, GameObject go)> stack = new List<(int, GameObject)>();
            for (int i = 0; i < lines.Length; i++)
            {
                string raw = lines[i], line = raw.Trim();
                string where = path + ":" + (i + 1);
                if (line.Length == 0 || line.StartsWith("#")) continue;
                int indent = Indent(raw);
                try
                {
                    if (indent == 0)
                    {
                        string[] w = line.Split(new[] { ' ' }, 4, StringSplitOptions.RemoveEmptyEntries);
                        kind = w[0];
                        root = lastObject = null; stack.Clear(); state = null; lastTarget = null;
                        if (kind == "prefab") pendingPrefab = w[1];
                        else if (kind == "controller") { controller = new RuntimeAnimatorController { name = w[1] }; entries[w[1]] = controller; }
                        else if (kind == "tree")
                        {
                            tree = new BehaviorDesigner.Runtime.BehaviorTreeDescription { name = w[1] };
                            if (w.Length > 3 && w[2] == "every") tree.interval = ParseFloat(w[3]);
                            entries[w[1]] = tree;
                        }
                        else if (kind == "asset") { Object a = MakeAsset(w[1], w.Length > 2 ? w[2] : "Object", w.Length > 3 ? w[3] : null); entries[w[1]] = a; lastTarget = a; }
                        else throw new FormatException("unknown entry '" + kind + "'");
                        continue;
                    }
                    if (line.StartsWith(". "))
                    {
                        string[] kv = line.Substring(2).Split(new[] { '=' }, 2);
                        if (lastTarget == null || kv.Length < 2) throw new FormatException("member line without a target or '='");
                        members.Add((lastTarget, kv[0].Trim(), kv[1].Trim(), root, where));
                        continue;
                    }
                    if (line.StartsWith("+ "))
                    {
                        string[] w = line.Substring(2).Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                        Type t = TypeByName(w[0]);
                        if (kind == "controller")
                        {
                            StateMachineBehaviour b = (StateMachineBehaviour)ScriptableObject.CreateInstance(t);
                            state.behaviours.Add(b);
                            lastTarget = b;
                        }
                        else
                        {
                            Component c = EngineLoop.AddComponent(lastObject, t, false);
                            // Only Behaviour subclasses take the [disabled] flag here. In Unity,
                            // Renderer and Collider also have an enabled flag but do not derive
                            // from Behaviour, so the flag leaves them enabled.
                            if (c is Behaviour bh && Array.IndexOf(w, "[disabled]") > 0) bh.enabled = false;
                            created.Add(c);
                            lastTarget = c;
                        }
                        continue;
                    }
                    if (kind == "controller" && line.StartsWith("state "))
                    {
                        state = new AnimatorControllerState();
                        foreach (string part in line.Substring(6).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                        {
                            if (part.StartsWith("length=")) state.length = ParseFloat(part.Substring(7));
                            else if (part == "loop") state.loop = true;
                            else state.name = state.name == null ? part : state.name + " " + part;
                        }
                        controller.states.Add(state);
                        continue;
                    }
                    if (kind == "controller" && line.StartsWith("param "))
                    {
                        string[] kv = line.Substring(6).Split(new[] { '=' }, 2);
                        string v = kv[1].Trim();
                        controller.parameters[kv[0].Trim()] = bool.TryParse(v, out bool b) ? b : int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out int n) ? (object)n : ParseFloat(v);
                        continue;
                    }
                    if (kind == "controller" && line.StartsWith("->"))
                    {
                        state.transitions.Add(ParseTransition(line.Substring(2).Trim()));
                        continue;
                    }
                    if (kind == "tree" && (line.StartsWith("when ") || line.StartsWith("else ")) && line.Contains("->"))
                    {
                        tree.rules.Add(line);
                        continue;
                    }
                    if (kind != "prefab") throw new FormatException("unexpected line");
                    (string name, bool active, string tag, int layer) = ParseObjectLine(line);
                    while (stack.Count > 0 && stack[stack.Count - 1].indent >= indent) stack.RemoveAt(stack.Count - 1);
                    GameObject go = new GameObject(name, active) { tag = tag, layer = layer };
                    if (stack.Count > 0) go.transform.SetParent(stack[stack.Count - 1].go.transform, false);
                    else if (root == null) { root = go; entries[pendingPrefab] = go; }
                    else throw new FormatException("a prefab has one root object");
                    stack.Add((indent, go));
                    lastObject = go;
                    lastTarget = go;
                }
                catch (Exception e) when (!(e is OutOfMemoryException))
                {
                    Debug.LogError(where + ": " + e.Message);
                }
            }
        }

        static (string, bool, string, int) ParseObjectLine(string line)
        {
            bool active = true; string tag = "Untagged"; int layer = 0;
            int open = line.LastIndexOf(" [", StringComparison.Ordinal);
            if (line.EndsWith("]") && open > 0)
            {
                foreach (string f in line.Substring(open + 2, line.Length - open - 3).Split(','))
                {
                    string flag = f.Trim();
                    if (flag == "inactive") active = false;
                    else if (flag.StartsWith("tag=")) tag = flag.Substring(4);
                    else if (flag.StartsWith("layer=")) layer = int.TryParse(flag.Substring(6), out int l) ? l : LayerMask.NameToLayer(flag.Substring(6));
                    else throw new FormatException("unknown flag '" + flag + "'");
                }
                line = line.Substring(0, open).TrimEnd();
            }
            return (line, active, tag, layer);
        }

        static AnimatorControllerTransition ParseTransition(string text)
        {
            AnimatorControllerTransition t = new AnimatorControllerTransition();
            string[] w = text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            t.target = w[0];
            for (int i = 1; i < w.Length; i++)
            {
                if (w[i] == "after") { t.exitTime = ParseFloat(w[++i]); continue; }
                if (w[i] == "when" || w[i] == "and") continue;
                string p = w[i];
                if (p.StartsWith("!")) { t.conditions.Add((p.Substring(1), AnimatorControllerTransition.Mode.IfNot, 0f)); continue; }
                if (i + 2 < w.Length && (w[i + 1] == ">" || w[i + 1] == "<" || w[i + 1] == "==" || w[i + 1] == "!="))
                {
                    AnimatorControllerTransition.Mode m = w[i + 1] == ">" ? AnimatorControllerTransition.Mode.Greater : w[i + 1] == "<" ? AnimatorControllerTransition.Mode.Less
                        : w[i + 1] == "==" ? AnimatorControllerTransition.Mode.Equals : AnimatorControllerTransition.Mode.NotEqual;
                    t.conditions.Add((p, m, ParseFloat(w[i + 2])));
                    i += 2;
                    continue;
                }
                t.conditions.Add((p, AnimatorControllerTransition.Mode.If, 0f));
            }
            return t;
        }

        Object MakeAsset(string name, string typeName, string file)
        {
            Type t = TypeByName(typeName);
            string full = file == null ? null : Path.Combine(directory, file);
            byte[] bytes = full != null && File.Exists(full) ? File.ReadAllBytes(full) : null;
            if (full != null && bytes == null) Debug.LogWarning("asset file not found: " + full);
            Object a = Blank(t, name, bytes);
            if (a == null) throw new FormatException("cannot make an asset of type " + typeName);
            return a;
        }

        /// <summary>A blank asset of an art type (or a ScriptableObject), with the file's bytes when given.</summary>
        internal static Object Blank(Type t, string name, byte[] bytes = null)
        {
            Object a;
            if (t == typeof(TextAsset)) a = new TextAsset(bytes ?? new byte[0]);
            else if (t == typeof(Sprite))
            {
                Texture2D tex = new Texture2D(2, 2) { name = name };
                if (bytes != null) tex.LoadImage(bytes);
                a = Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), new Vector2(0.5f, 0.5f));
            }
            else if (typeof(ScriptableObject).IsAssignableFrom(t) && !t.IsAbstract) a = ScriptableObject.CreateInstance(t);
            else if (typeof(Object).IsAssignableFrom(t) && !typeof(Component).IsAssignableFrom(t) && t != typeof(GameObject) && !t.IsAbstract
                     && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                a = (Object)Activator.CreateInstance(t, true);
            else return null;
            if (a is Texture2D tx && bytes != null) tx.LoadImage(bytes);
            a.name = name;
            return a;
        }

        internal static Type TypeByName(string name)
        {
            lock (typeCache)
            {
                if (typeCache.TryGetValue(name, out Type cached)) return cached;
                Type found = null, byShortName = null;
                foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type[] types;
                    try { types = asm.GetTypes(); }
                    catch (ReflectionTypeLoadException e) { types = Array.FindAll(e.Types, x => x != null); }
                    foreach (Type t in types)
                    {
                        if (t.FullName == name) { found = t; break; }
                        if (t.Name == name && (byShortName == null || (t.Namespace ?? "").StartsWith("UnityEngine") && !(byShortName.Namespace ?? "").StartsWith("UnityEngine"))) byShortName = t;
                    }
                    if (found != null) break;
                }
                found = found ?? byShortName ?? throw new TypeLoadException("no type named '" + name + "'");
                typeCache[name] = found;
                return found;
            }
        }

        void Assign(object target, string member, string value, GameObject root)
        {
            Type type = target.GetType();
            // Unity's serializer fills only public or [SerializeField] fields and never
            // properties. This walks the type and each base type in turn and sets the first
            // instance field of that name, private ones included, or else the first writable
            // property.
            for (Type t = type; t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(member, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (f != null) { f.SetValue(target, Convert(value, f.FieldType, root)); return; }
                PropertyInfo p = t.GetProperty(member, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (p != null && p.CanWrite) { p.SetValue(target, Convert(value, p.PropertyType, root)); return; }
            }
            throw new MissingMemberException(type.Name + " has no field or property '" + member + "'");
        }

        object Convert(string value, Type type, GameObject root)
        {
            if (value == "null") return null;
            if (type.IsArray || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                List<string> items = SplitList(value);
                IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
                foreach (string item in items) list.Add(Convert(item, element, root));
                if (!type.IsArray) return list;
                Array a = Array.CreateInstance(element, list.Count);
                list.CopyTo(a, 0);
                return a;
            }
            if (value.StartsWith("@") || value.StartsWith("#") || value.StartsWith("$"))
            {
                object o = Reference(value, root);
                return typeof(Object).IsAssignableFrom(type) || type.IsInterface ? Fit(o, type, value) : o;
            }
            // Unity serializes a nested plain class only when it is marked [Serializable]. This
            // builds any non-Object class that has a parameterless constructor, public or not, and
            // assigns each "name=value" part through Assign.
            if (value.StartsWith("{") && value.EndsWith("}") && type.IsClass && !typeof(Object).IsAssignableFrom(type))
            {
                object o = Activator.CreateInstance(type, true);
                foreach (string part in value.Substring(1, value.Length - 2).Split(';'))
                {
                    string[] kv = part.Split(new[] { '=' }, 2);
                    if (kv.Length == 2) Assign(o, kv[0].Trim(), kv[1].Trim(), root);
                }
                return o;
            }
            if (type == typeof(string)) return Unquote(value);
            if (type == typeof(bool)) return bool.Parse(value);
            if (type.IsEnum) return Enum.Parse(type, value.Replace('|', ','), true);
            if (type == typeof(Vector2)) { float[] f = Floats(value); return new Vector2(f[0], f[1]); }
            if (type == typeof(Vector3)) { float[] f = Floats(value); return new Vector3(f[0], f[1], f.Length > 2 ? f[2] : 0f); }
            if (type == typeof(Vector4)) { float[] f = Floats(value); return new Vector4(f[0], f[1], f[2], f[3]); }
            if (type == typeof(Color) || type == typeof(Color32))
            {
                Color c;
                if (value.StartsWith("#")) c = HexColor(value);
                else { float[] f = Floats(value); c = new Color(f[0], f[1], f[2], f.Length > 3 ? f[3] : 1f); }
                return type == typeof(Color) ? (object)c : (Color32)c;
            }
            if (type.IsPrimitive || type == typeof(decimal)) return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            throw new FormatException("cannot read '" + value + "' as " + type.Name);
        }

        object Reference(string value, GameObject root)
        {
            string name = value.Substring(1);
            if (value[0] == '@')
            {
                if (root == null) throw new FormatException("'@' outside a prefab");
                if (name.Length == 0) return root;
                Transform t = root.transform.Find(name);
                if (t == null) throw new FormatException("no object '" + name + "' under " + root.name);
                return t.gameObject;
            }
            if (!entries.TryGetValue(name, out Object o) || o == null) throw new FormatException("no entry '" + name + "' in this file");
            return o;
        }

        static object Fit(object o, Type type, string value)
        {
            if (o == null || type.IsInstanceOfType(o)) return o;
            GameObject go = o as GameObject;
            if (go != null)
            {
                if (typeof(Transform).IsAssignableFrom(type)) return go.transform;
                // A GameObject reference given for a component field resolves to whatever
                // go.GetComponent returns at load time, whereas a Unity serialized reference
                // points at one exact component.
                Component c = go.GetComponent(type);
                if (c != null) return c;
            }
            throw new FormatException("'" + value + "' holds no " + type.Name);
        }

        static List<string> SplitList(string value)
        {
            List<string> items = new List<string>();
            string inner = value.Trim();
            if (inner.StartsWith("[") && inner.EndsWith("]")) inner = inner.Substring(1, inner.Length - 2);
            int depth = 0, start = 0;
            for (int i = 0; i <= inner.Length; i++)
            {
                char c = i < inner.Length ? inner[i] : ',';
                if (c == '[' || c == '{') depth++;
                else if (c == ']' || c == '}') depth--;
                else if (c == ',' && depth == 0)
                {
                    if (inner.Substring(start, i - start).Trim().Length > 0) items.Add(inner.Substring(start, i - start).Trim());
                    start = i + 1;
                }
            }
            return items;
        }

        static string Unquote(string v)
        {
            if (v.Length >= 2 && v.StartsWith("\"") && v.EndsWith("\"")) v = v.Substring(1, v.Length - 2).Replace("\\n", "\n").Replace("\\\"", "\"");
            return v;
        }

        static float ParseFloat(string s) => float.Parse(s, CultureInfo.InvariantCulture);
        static float[] Floats(string v) => Array.ConvertAll(v.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries), ParseFloat);

        static Color HexColor(string v)
        {
            string h = v.Substring(1);
            byte P(int i) => byte.Parse(h.Substring(i, 2), NumberStyles.HexNumber);
            return new Color32(P(0), P(2), P(4), h.Length >= 8 ? P(6) : (byte)255);
        }
    }
}
