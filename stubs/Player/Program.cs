// The start: plays the Unity player's part (an Android player). Sets the player's paths (args: [persistentDataPath]
// [streamingAssetsPath], defaults ./persistent and the repository's StreamingAssets), registers the scene builders,
// loads the first scene (GARRISON_FIRST_SCENE, default "Loading"), runs frames, and takes typed lines from standard input:
//   <Component>.<Method> [args]   call that public method on the active instance (then one frame)
//   <path>/<Component>.<Method> [args]  the same on that component of the object at that path
//   tap <object path> [@x,y]      a user's tap on that object (pointer down, up and click), at that screen point
//   drag <object path> x,y x,y... a user's drag on that object through those screen points (a frame each)
//   type <object path> <text>     a user's typing into that object's InputField (then the end of the edit)
//   wait <seconds>                run frames for that long
//   pause / resume                the app goes to the background / comes back (OnApplicationPause)
//   screen                        print the active objects with their texts
//   quit                          end (so does the end of input)
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using FensaRo.Garrison.Common;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Player
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Unity's Application paths and platform are read-only; this player sets them, here
            // from the arguments, and reports Android so code that checks Application.platform
            // takes its Android branch.
            Application.persistentDataPath = args.Length > 0 ? args[0] : "persistent";
            Application.streamingAssetsPath = args.Length > 1 ? args[1] : Application.streamingAssetsPath;
            Application.platform = RuntimePlatform.Android;
            EngineLoop.PaceToWallClock = true;
            SceneBuilders.Register();
            SceneManager.LoadScene(Environment.GetEnvironmentVariable("GARRISON_FIRST_SCENE") ?? "Loading");
            EngineLoop.RunFrame();

            string line;
            while (!EngineLoop.IsQuitting && (line = Console.In.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                if (line == "quit") break;
                try { Run(line); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
                catch (Exception e) { Console.Error.WriteLine("error: " + e.Message); }
            }
            EngineLoop.Quit();
            return 0;
        }

        static void Run(string line)
        {
            List<string> words = Split(line);
            string head = words[0];
            if (head == "screen") { Console.Out.Write(Screen()); return; }
            if (head == "pause" || head == "resume")
            {
                EngineLoop.Pause(head == "pause");
                EngineLoop.RunFrame();
                return;
            }
            if (head == "type" && words.Count > 1)
            {
                TypeInto(words[1], string.Join(" ", words.GetRange(2, words.Count - 2)));
                EngineLoop.RunFrame();
                return;
            }
            if (head == "tap")
            {
                string at = words[words.Count - 1].StartsWith("@") ? words[words.Count - 1].Substring(1) : null;
                Tap(string.Join(" ", words.GetRange(1, words.Count - (at == null ? 1 : 2))), at == null ? Vector2.zero : (Vector2)Parse(at, typeof(Vector2)));
                EngineLoop.RunFrame();
                return;
            }
            if (head == "drag" && words.Count > 2)
            {
                Drag(words[1], words.GetRange(2, words.Count - 2));
                EngineLoop.RunFrame();
                return;
            }
            if (head == "gui" && words.Count > 2)
            {
                ClickGui(words[1], string.Join(" ", words.GetRange(2, words.Count - 2)));
                EngineLoop.RunFrame();
                return;
            }
            if (head == "wait")
            {
                EngineLoop.RunSeconds(words.Count > 1 ? float.Parse(words[1], CultureInfo.InvariantCulture) : 1f);
                return;
            }
            int dot = head.LastIndexOf('.');
            if (dot <= 0) throw new ArgumentException("unknown command '" + head + "'");
            int slash = head.LastIndexOf('/', dot);
            Call(head.Substring(slash + 1, dot - slash - 1), head.Substring(dot + 1), words.GetRange(1, words.Count - 1), slash < 0 ? null : head.Substring(0, slash));
            EngineLoop.RunFrame();
        }

        static void Call(string typeName, string methodName, List<string> args, string path = null)
        {
            Type type = FindType(typeName);
            object target = null;
            if (path != null)
                target = (Find(path) ?? throw new ArgumentException("no active object '" + path + "'")).GetComponent(type);
            else foreach (Object o in Object.FindObjectsOfType(type))
                if (target == null || o is Behaviour b && b.isActiveAndEnabled && !(target is Behaviour tb && tb.isActiveAndEnabled)) target = o;
            foreach (MethodInfo m in type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static))
            {
                ParameterInfo[] ps = m.GetParameters();
                if (m.Name != methodName || args.Count > ps.Length || args.Count < Array.FindAll(ps, p => !p.IsOptional).Length) continue;
                if (!m.IsStatic && target == null) throw new InvalidOperationException("no active " + type.Name);
                object[] values = new object[ps.Length];
                for (int i = 0; i < ps.Length; i++) values[i] = i < args.Count ? Parse(args[i], ps[i].ParameterType) : ps[i].DefaultValue;
                object result = m.Invoke(m.IsStatic ? null : target, values);
                if (m.ReturnType != typeof(void) && !(result is System.Collections.IEnumerator)) Console.Out.WriteLine("= " + (result ?? "null"));
                else if (result is System.Collections.IEnumerator e && target is MonoBehaviour mb) mb.StartCoroutine(e);
                return;
            }
            throw new MissingMethodException(type.Name + " has no public method " + methodName + " taking " + args.Count + " argument(s)");
        }

        /// <summary>Runs the active component's OnGUI once with the button of that text clicked.</summary>
        static void ClickGui(string typeName, string text)
        {
            Object target = Array.Find(Object.FindObjectsOfType(FindType(typeName)), o => o is Behaviour b && b.isActiveAndEnabled)
                ?? throw new InvalidOperationException("no active " + typeName);
            MethodInfo onGui = target.GetType().GetMethod("OnGUI", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                ?? throw new MissingMethodException(typeName + " has no OnGUI");
            GUI.Clicked = text;
            try { onGui.Invoke(target, null); }
            finally { GUI.Clicked = null; }
        }

        /// <summary>Pointer down, up and click on the active object at that path, as the event system sends a tap.</summary>
        static void Tap(string path, Vector2 position)
        {
            // Unity's input module raycasts to find the object under the pointer and passes the
            // events up its parents to the first handler. Here they go straight to the object
            // found by path through ExecuteEvents.Execute, which in Unity reaches only that
            // object's own handlers, so the position only fills the event data.
            GameObject target = Find(path);
            if (target == null || !target.activeInHierarchy) throw new ArgumentException("no active object '" + path + "'");
            PointerEventData data = new PointerEventData(EventSystem.current) { position = position };
            ExecuteEvents.Execute(target, data, ExecuteEvents.pointerDownHandler);
            ExecuteEvents.Execute(target, data, ExecuteEvents.pointerUpHandler);
            ExecuteEvents.Execute(target, data, ExecuteEvents.pointerClickHandler);
        }

        /// <summary>Pointer down at the first point, begin drag, a drag to each point (a frame each), end drag and pointer up.</summary>
        static void Drag(string path, List<string> points)
        {
            GameObject target = Find(path);
            if (target == null || !target.activeInHierarchy) throw new ArgumentException("no active object '" + path + "'");
            PointerEventData data = new PointerEventData(EventSystem.current) { position = (Vector2)Parse(points[0], typeof(Vector2)) };
            ExecuteEvents.Execute(target, data, ExecuteEvents.pointerDownHandler);
            // In Unity, begin drag comes only after the pointer has moved past the event system's
            // drag threshold, following an initialize-potential-drag event. Here it follows
            // pointer down at once, before any movement.
            ExecuteEvents.Execute(target, data, ExecuteEvents.beginDragHandler);
            // A touch on the world (not on the UI) also reaches the game's touch input.
            CrossPlatformInput input = target.GetComponent<UnityEngine.UI.Graphic>() != null ? null : UnitySingleton<CrossPlatformInput>.Instance;
            input?.TouchDown(data.position.x, data.position.y);
            foreach (string point in points)
            {
                data.position = (Vector2)Parse(point, typeof(Vector2));
                ExecuteEvents.Execute(target, data, ExecuteEvents.dragHandler);
                input?.TouchMove(data.position.x, data.position.y);
                EngineLoop.RunFrame();
            }
            ExecuteEvents.Execute(target, data, ExecuteEvents.endDragHandler);
            ExecuteEvents.Execute(target, data, ExecuteEvents.pointerUpHandler);
            input?.TouchUp();
        }

        /// <summary>The active object at that path; a part "Name[n]" takes the n-th (from 0) active child of that name.</summary>
        static GameObject Find(string path)
        {
            // Unlike GameObject.Find, a part may carry an index [n] among active children of the
            // same name. When a part is not found and the path has no index, the lookup falls back
            // to GameObject.Find.
            IEnumerable<GameObject> level = EngineLoop.RootObjects();
            GameObject found = null;
            foreach (string part in path.Split('/'))
            {
                int open = part.EndsWith("]") ? part.LastIndexOf('[') : -1;
                string name = open < 0 ? part : part.Substring(0, open);
                int index = open < 0 ? 0 : int.Parse(part.Substring(open + 1, part.Length - open - 2));
                found = null;
                foreach (GameObject go in level)
                    if (go.activeInHierarchy && go.name == name && index-- == 0) { found = go; break; }
                if (found == null) return path.IndexOf('[') < 0 ? GameObject.Find(path) : null;
                List<GameObject> children = new List<GameObject>();
                for (int i = 0; i < found.transform.childCount; i++) children.Add(found.transform.GetChild(i).gameObject);
                level = children;
            }
            return found;
        }

        static Type FindType(string name)
        {
            Type shortMatch = null;
            foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = Array.FindAll(e.Types, t => t != null); }
                foreach (Type t in types)
                {
                    if (!typeof(Component).IsAssignableFrom(t)) continue;
                    if (t.FullName == name) return t;
                    if (t.Name == name && shortMatch == null) shortMatch = t;
                }
            }
            return shortMatch ?? throw new ArgumentException("no component type '" + name + "'");
        }

        static object Parse(string text, Type type)
        {
            if (type == typeof(string)) return text;
            if (type.IsEnum) return Enum.Parse(type, text, true);
            if (type == typeof(bool)) return bool.Parse(text);
            // a vector argument is written x,y[,z]
            if (type == typeof(Vector3) || type == typeof(Vector2))
            {
                float[] v = Array.ConvertAll((text + ",0,0").Split(','), w => float.Parse(w, CultureInfo.InvariantCulture));
                return type == typeof(Vector3) ? new Vector3(v[0], v[1], v[2]) : (object)new Vector2(v[0], v[1]);
            }
            return Convert.ChangeType(text, Nullable.GetUnderlyingType(type) ?? type, CultureInfo.InvariantCulture);
        }

        static List<string> Split(string line)
        {
            List<string> words = new List<string>();
            StringBuilder cur = new StringBuilder();
            bool quoted = false, any = false;
            foreach (char c in line)
            {
                if (c == '"') { quoted = !quoted; any = true; }
                else if (c == ' ' && !quoted) { if (any) words.Add(cur.ToString()); cur.Clear(); any = false; }
                else { cur.Append(c); any = true; }
            }
            if (any) words.Add(cur.ToString());
            return words;
        }

        /// <summary>The active objects, indented by depth, each with the texts of its components.</summary>
        public static string Screen()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat(CultureInfo.InvariantCulture, "--- screen (frame {0}, {1:F2}s) ---\n", Time.frameCount, Time.unscaledTime);
            foreach (GameObject root in EngineLoop.RootObjects()) Print(root, 0, sb);
            sb.Append("---\n");
            return sb.ToString();
        }

        static void TypeInto(string path, string text)
        {
            GameObject target = GameObject.Find(path);
            UnityEngine.UI.InputField field = target != null && target.activeInHierarchy ? target.GetComponent<UnityEngine.UI.InputField>() : null;
            if (field == null) throw new ArgumentException("no active input field '" + path + "'");
            // In Unity the text arrives character by character and onEndEdit fires when the user
            // leaves the field; here the whole text is set in one step and onEndEdit is invoked
            // directly.
            field.text = text;
            field.onEndEdit.Invoke(field.text);
        }

        static void Print(GameObject go, int depth, StringBuilder sb)
        {
            if (!go.activeInHierarchy) return;
            sb.Append(' ', depth * 2).Append(go.name);
            foreach (Component c in go.GetComponents<Component>())
            {
                PropertyInfo p = c.GetType().GetProperty("text", BindingFlags.Public | BindingFlags.Instance);
                if (p != null && p.PropertyType == typeof(string) && p.CanRead && !(c is Behaviour b && !b.enabled))
                    sb.Append(": \"").Append(p.GetValue(c)).Append('"');
                if (c is Toggle t) sb.Append(t.isOn ? " [on]" : " [off]");
                if (c is Slider s) sb.Append(" [").Append(s.value.ToString(CultureInfo.InvariantCulture)).Append(']');
            }
            sb.Append('\n');
            for (int i = 0; i < go.transform.childCount; i++) Print(go.transform.GetChild(i).gameObject, depth + 1, sb);
        }
    }
}
