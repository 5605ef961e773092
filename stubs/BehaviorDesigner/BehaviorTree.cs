// Stand-in for BehaviorDesigner.Runtime.BehaviorTree (Behavior Designer): a behaviour tree component that
// is started and stopped. The game's trees are not in the sources, so the tree it runs is a plain rule
// list (`tree <Name>` in a view description, see README "View descriptions"), named by `tree`.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;

namespace BehaviorDesigner.Runtime
{
    /// <summary>A `tree` entry: ordered rules `when <conditions> -> <actions>` (or `else -> ...`), checked every `interval` seconds.</summary>
    public class BehaviorTreeDescription : UnityEngine.Object
    {
        public float interval;
        public readonly List<string> rules = new List<string>();
    }

    public class BehaviorTree : MonoBehaviour
    {
        public BehaviorTreeDescription tree;
        public bool IsRunning { get; private set; }

        int active = -1;
        float waited;

        public void EnableBehavior()
        {
            IsRunning = true;
        }

        public void DisableBehavior()
        {
            if (IsRunning && active >= 0) Run(active, '~');
            IsRunning = false;
            active = -1;
        }

        void Update()
        {
            if (!IsRunning || tree == null) return;
            waited += Time.deltaTime;
            if (waited < tree.interval) return;
            waited = 0f;
            Tick();
        }

        /// <summary>One pass: the first rule whose conditions hold is the active branch. Entering it runs its
        /// plain actions (after the left branch's `~` actions); its `*` actions run on every pass.</summary>
        public void Tick()
        {
            int chosen = -1;
            for (int i = 0; i < tree.rules.Count && chosen < 0; i++)
            {
                string head = Split(tree.rules[i]).Item1;
                bool ok = true;
                if (head != "else")
                    foreach (string c in head.Substring(4).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        bool not = c.StartsWith("!");
                        if (Truthy(Read(not ? c.Substring(1) : c)) == not) { ok = false; break; }
                    }
                if (ok) chosen = i;
            }
            if (chosen != active)
            {
                if (active >= 0) Run(active, '~');
                active = chosen;
                if (chosen >= 0) Run(chosen, ' ');
            }
            if (chosen >= 0 && IsRunning && active == chosen) Run(chosen, '*');
        }

        static (string, string) Split(string rule)
        {
            int a = rule.IndexOf("->", StringComparison.Ordinal);
            return (rule.Substring(0, a).Trim(), rule.Substring(a + 2).Trim());
        }

        void Run(int rule, char kind)
        {
            foreach (string raw in Split(tree.rules[rule]).Item2.Split(','))
            {
                string act = raw.Trim();
                char k = act.StartsWith("*") || act.StartsWith("~") ? act[0] : ' ';
                if (k != kind) continue;
                if (k != ' ') act = act.Substring(1).Trim();
                int open = act.IndexOf('(');
                if (open < 0)
                {
                    // A message to the object's components, as the tree's SendMessage tasks do.
                    string[] w = act.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
                    if (w.Length == 2) gameObject.SendMessage(w[0], Literal(w[1]));
                    else gameObject.SendMessage(w[0]);
                    continue;
                }
                string target = act.Substring(0, open).Trim();
                string argText = act.Substring(open + 1, act.LastIndexOf(')') - open - 1).Trim();
                object arg = argText.Length == 0 ? null : char.IsLetter(argText[0]) && argText.Contains(".") ? Read(argText) : Literal(argText);
                (Component comp, string member) = Locate(target);
                Type t = comp.GetType();
                MethodInfo m = t.GetMethod(member, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, arg == null ? Type.EmptyTypes : new[] { arg.GetType() }, null);
                if (m != null) { m.Invoke(comp, arg == null ? null : new[] { arg }); continue; }
                PropertyInfo p = t.GetProperty(member, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (p != null) { p.SetValue(comp, arg); continue; }
                t.GetField(member, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(comp, arg);
            }
        }

        static object Literal(string s)
        {
            if (bool.TryParse(s, out bool b)) return b;
            if (int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out int n)) return n;
            if (float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out float f)) return f;
            return s;
        }

        /// <summary>The component whose type name (short or full) starts the path, and the member names after it.</summary>
        (Component, string) Locate(string path)
        {
            foreach (Component c in GetComponents<Component>())
                foreach (string type in new[] { c.GetType().Name, c.GetType().FullName })
                    if (path.StartsWith(type + ".", StringComparison.Ordinal)) return (c, path.Substring(type.Length + 1));
            throw new MissingReferenceException("tree " + tree.name + ": no component for " + path + " on " + name);
        }

        /// <summary>A bool or object member, or a parameterless method, of a component on this object, or a
        /// member of that member (`TroopUnit.UnitStats.IsDead`).</summary>
        object Read(string path)
        {
            (Component comp, string members) = Locate(path);
            object v = comp;
            const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            foreach (string member in members.Split('.'))
            {
                Type t = v.GetType();
                PropertyInfo p = t.GetProperty(member, all);
                FieldInfo f = p == null ? t.GetField(member, all) : null;
                v = p != null ? p.GetValue(v) : f != null ? f.GetValue(v) : t.GetMethod(member, all, null, Type.EmptyTypes, null).Invoke(v, null);
            }
            return v;
        }

        static bool Truthy(object v)
        {
            if (v is bool b) return b;
            if (v is UnityEngine.Object o) return o;
            return v != null;
        }
    }
}
