// Stand-in for the Unity player loop (engine internals): keeps the live objects, calls the script
// messages in Unity's order, runs coroutines, Invoke and end-of-frame destroys, loads scenes from
// the registered builders, and advances Time by a fixed step per frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Keeps every GameObject in one list and the scene roots in another, each root tagged with its
    /// scene data, and moves only when a caller runs frames. A frame applies queued scene loads,
    /// then advances scaled and unscaled time by FrameStep. It then runs queued Starts, the fixed
    /// steps with physics, Update, next-frame coroutines, Invoke, LateUpdate, end-of-frame
    /// coroutines and due destroys. Components reach Awake, OnEnable and Start through Wake and the
    /// start queue. Suspend and Resume hold that and placeholder filling back while something is
    /// assembled. Messages are called by reflection, and exceptions thrown inside them are logged
    /// rather than passed to the caller.
    /// </summary>
    public static class EngineLoop
    {
        /// <summary>Unscaled seconds each frame advances the clock.</summary>
        public static float FrameStep { get; set; } = 0.02f;
        /// <summary>When set, frames follow one another no faster than FrameStep of wall time (the Player sets it so network replies keep pace).</summary>
        public static bool PaceToWallClock { get; set; }
        public static bool IsQuitting { get; private set; }

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<Component> updaters = new List<Component>();
        static readonly List<Component> lateUpdaters = new List<Component>();
        static readonly List<Component> fixedUpdaters = new List<Component>();
        static readonly List<Component> startQueue = new List<Component>();
        static readonly List<Component> deferred = new List<Component>();
        static readonly List<Component> toFill = new List<Component>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly List<KeyValuePair<Object, double>> destroyQueue = new List<KeyValuePair<Object, double>>();
        static readonly List<Action> pendingLoads = new List<Action>();
        static readonly Stopwatch wall = new Stopwatch();
        const double Eps = 1e-5;
        static double time, unscaledTime, fixedTime, lastWall;
        static int suspended;
        static bool inFrame, inEndOfFrame;

        internal static SceneData activeScene = new SceneData("", 0);
        internal static SceneData buildingScene;
        internal static readonly SceneData dontDestroyScene = new SceneData("DontDestroyOnLoad", -1);
        internal static readonly SceneData assetScene = new SceneData("", -2) { isAsset = true };

        sealed class InvokeEntry
        {
            public MonoBehaviour owner;
            public string method;
            public double at;
            public float repeat;
            public bool cancelled;
        }

        // ---- frames ----

        public static void RunFrame()
        {
            // Sleeps only when the last frame ended less than FrameStep ago. lastWall never falls
            // behind the wall clock, so after a slow frame the following ones do not run back to
            // back to catch up.
            if (PaceToWallClock)
            {
                if (!wall.IsRunning) wall.Start();
                double now = wall.Elapsed.TotalSeconds, target = lastWall + FrameStep;
                if (target > now) System.Threading.Thread.Sleep(TimeSpan.FromSeconds(target - now));
                lastWall = Math.Max(target, now);
            }
            ProcessSceneLoads();
            inFrame = true;
            Time.frameCount++;
            unscaledTime += FrameStep;
            time += FrameStep * Time.timeScale;
            Time.unscaledDeltaTime = FrameStep;
            Time.unscaledTime = (float)unscaledTime;
            Time.time = (float)time;
            Time.deltaTime = FrameStep * Time.timeScale;
            RunStarts();
            // Runs as many fixed steps as scaled time allows, with no cap like Unity's
            // Time.maximumDeltaTime. With FrameStep 0.02 and fixedDeltaTime 0.01 that is two per
            // frame, and with timeScale 0 none.
            while (fixedTime + Time.fixedDeltaTime <= time + Eps)
            {
                fixedTime += Time.fixedDeltaTime;
                Time.fixedTime = (float)fixedTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Time.inFixedTimeStep = true;
                CallAll(fixedUpdaters, cb => cb.FixedUpdate);
                Physics.Step();
                ResumeCoroutines(Coroutine.Wait.Fixed);
                Time.inFixedTimeStep = false;
            }
            // The fixed steps overwrite deltaTime, so it is restored before Update.
            Time.deltaTime = FrameStep * Time.timeScale;
            CallAll(updaters, cb => cb.Update);
            ResumeCoroutines(Coroutine.Wait.NextFrame);
            RunInvokes();
            CallAll(lateUpdaters, cb => cb.LateUpdate);
            inEndOfFrame = true;
            ResumeCoroutines(Coroutine.Wait.EndOfFrame);
            inEndOfFrame = false;
            ProcessDestroys();
            inFrame = false;
        }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count && !IsQuitting; i++) RunFrame();
        }

        /// <summary>Runs as many frames as cover the given unscaled seconds.</summary>
        public static void RunSeconds(float seconds) => RunFrames((int)Math.Ceiling(seconds / FrameStep - 1e-6));

        /// <summary>Runs frames until the condition holds or the unscaled seconds run out; true if it held.</summary>
        public static bool RunUntil(Func<bool> condition, float maxSeconds)
        {
            // The condition is checked before each frame, so one that already holds runs no frame.
            double end = unscaledTime + maxSeconds;
            while (!condition())
            {
                if (unscaledTime >= end - Eps || IsQuitting) return false;
                RunFrame();
            }
            return true;
        }

        public static void Pause(bool paused)
        {
            // Every awake script gets OnApplicationPause first and then OnApplicationFocus with
            // the opposite value. The two always come as a pair here, whereas Unity sends focus
            // changes on their own.
            foreach (Component c in AwakeComponents()) { MethodInfo m = Callbacks.Of(c.GetType()).OnApplicationPause; if (m != null) Call(c, m, paused); }
            foreach (Component c in AwakeComponents()) { MethodInfo m = Callbacks.Of(c.GetType()).OnApplicationFocus; if (m != null) Call(c, m, !paused); }
        }

        /// <summary>Ends the application: OnApplicationQuit to every script, then every object is destroyed.</summary>
        public static void Quit()
        {
            if (IsQuitting) return;
            IsQuitting = true;
            foreach (Component c in AwakeComponents()) { MethodInfo m = Callbacks.Of(c.GetType()).OnApplicationQuit; if (m != null) Call(c, m); }
            foreach (GameObject r in roots.ToArray()) DestroyNow(r);
            PlayerPrefs.Save();
        }

        /// <summary>Forgets every object, coroutine and pending work and restarts the clock (for tests).</summary>
        public static void Reset()
        {
            // Marks everything destroyed without calling OnDisable or OnDestroy.
            foreach (GameObject go in objects) { go.destroyed = true; foreach (Component c in go.components) c.destroyed = true; }
            objects.Clear(); roots.Clear(); updaters.Clear(); lateUpdaters.Clear(); fixedUpdaters.Clear();
            startQueue.Clear(); deferred.Clear(); toFill.Clear(); coroutines.Clear(); invokes.Clear(); destroyQueue.Clear(); pendingLoads.Clear();
            time = unscaledTime = fixedTime = lastWall = 0; suspended = 0; inFrame = inEndOfFrame = false; IsQuitting = false;
            wall.Reset();
            Time.Reset();
            activeScene = new SceneData("", 0); buildingScene = null;
            Physics.Reset();
        }

        static IEnumerable<Component> AwakeComponents()
        {
            foreach (GameObject go in objects.ToArray())
                foreach (Component c in go.components.ToArray())
                    if (c.awoken && !c.destroyed) yield return c;
        }

        // ---- objects ----

        internal static void Register(GameObject go)
        {
            go.sceneData = buildingScene ?? activeScene;
            objects.Add(go);
            roots.Add(go);
        }

        internal static void RootRemoved(GameObject go) => roots.Remove(go);
        internal static void RootAdded(GameObject go, SceneData scene) { go.sceneData = scene; roots.Add(go); }
        internal static int RootIndex(GameObject go) => roots.IndexOf(go);

        internal static IEnumerable<GameObject> LiveObjects()
        {
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && !go.transform.root.gameObject.sceneData.isAsset) yield return go;
        }

        internal static List<GameObject> Roots(SceneData scene)
        {
            List<GameObject> l = new List<GameObject>();
            foreach (GameObject r in roots) if (!r.destroyed && r.sceneData == scene) l.Add(r);
            return l;
        }

        /// <summary>The live root objects of all loaded scenes (DontDestroyOnLoad ones included), in order.</summary>
        public static GameObject[] RootObjects()
        {
            List<GameObject> l = new List<GameObject>();
            foreach (GameObject r in roots) if (!r.destroyed && !r.sceneData.isAsset) l.Add(r);
            return l.ToArray();
        }

        internal static IEnumerable<Object> FindAll(Type type, bool includeInactive)
        {
            foreach (GameObject go in LiveObjects())
            {
                if (!includeInactive && !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) { yield return go; continue; }
                foreach (Component c in go.components.ToArray()) if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        internal static GameObject FindByPath(string path)
        {
            bool fromRoot = path.StartsWith("/");
            string[] parts = path.Trim('/').Split(new[] { '/' }, 2);
            foreach (GameObject go in LiveObjects())
            {
                if (!go.activeInHierarchy || go.name != parts[0] || (fromRoot && go.transform.parent != null)) continue;
                if (parts.Length == 1) return go;
                Transform t = go.transform.Find(parts[1]);
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }

        internal static void MarkDontDestroyOnLoad(GameObject go)
        {
            GameObject root = go.transform.root.gameObject;
            if (!root.sceneData.isAsset) root.sceneData = dontDestroyScene;
        }

        // ---- components and the lifecycle ----

        internal static Component AddComponent(GameObject go, Type type, bool placeholders)
        {
            if (go == null || go.destroyed) throw new MissingReferenceException("The object of type 'GameObject' has been destroyed but you are still trying to access it.");
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("AddComponent asking for invalid type " + type);
                return null;
            }
            // Asking for any Transform type returns the existing transform instead of adding a
            // second one.
            if (typeof(Transform).IsAssignableFrom(type)) return go.transform;
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type t in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (t != null && go.GetComponent(t) == null && !t.IsAbstract) AddComponent(go, t, placeholders);
            Component c = Attach(go, type);
            // While suspended, filling is queued in toFill and done by the outermost Resume before
            // any deferred component wakes.
            if (placeholders && suspended > 0) toFill.Add(c);
            else if (placeholders) Placeholders.Fill(c);
            Wake(c);
            return c;
        }

        /// <summary>Creates the component on the object without waking it.</summary>
        internal static Component Attach(GameObject go, Type type)
        {
            // The component is attached before its constructor runs, so constructors and field
            // initializers can already read gameObject here. Unity does not allow that.
            Component c = (Component)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            c.Attach(go);
            ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (ctor == null) throw new MissingMethodException(type + " has no parameterless constructor");
            try { ctor.Invoke(c, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            go.components.Add(c);
            Callbacks cb = Callbacks.Of(type);
            if (cb.Update != null) updaters.Add(c);
            if (cb.LateUpdate != null) lateUpdaters.Add(c);
            if (cb.FixedUpdate != null) fixedUpdaters.Add(c);
            return c;
        }

        /// <summary>Holds Awake/OnEnable and placeholder filling back (while a scene, clone or view is put together) until Resume.</summary>
        internal static void Suspend() => suspended++;
        internal static void Resume()
        {
            // Nested Suspend calls count up, and only the call that brings the count back to zero
            // fills placeholders and wakes deferred components.
            if (--suspended > 0) return;
            Component[] fill = toFill.ToArray();
            toFill.Clear();
            foreach (Component c in fill) if (!c.destroyed) Placeholders.Fill(c);
            while (deferred.Count > 0)
            {
                Component[] batch = deferred.ToArray();
                deferred.Clear();
                foreach (Component c in batch) Wake(c);
            }
        }

        static bool IsEnabled(Component c) => !(c is Behaviour b) || b.enabled;

        static void Wake(Component c)
        {
            // A component on an inactive object is skipped here and woken again by
            // ActivationChanged. Awake runs once, and if it destroys or deactivates the object,
            // OnEnable is not called.
            if (c.destroyed || !c.gameObject.activeInHierarchy) return;
            if (suspended > 0) { deferred.Add(c); return; }
            Callbacks cb = Callbacks.Of(c.GetType());
            if (!c.awoken)
            {
                c.awoken = true;
                if (cb.Awake != null) Call(c, cb.Awake);
                if (c.destroyed || !c.gameObject.activeInHierarchy) return;
            }
            if (IsEnabled(c) && !c.enableNotified)
            {
                c.enableNotified = true;
                if (cb.OnEnable != null) Call(c, cb.OnEnable);
                // Start is only queued here and runs in the next RunStarts at the beginning of a
                // frame, never inside Wake.
                if (!c.started && !c.startQueued) { c.startQueued = true; startQueue.Add(c); }
            }
        }

        static void Sleep(Component c)
        {
            if (!c.enableNotified) return;
            c.enableNotified = false;
            MethodInfo m = Callbacks.Of(c.GetType()).OnDisable;
            if (m != null) Call(c, m);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            // Toggling enabled before Awake or on an inactive object is ignored; Wake picks up the
            // current state later.
            if (b.gameObject == null || !b.awoken || !b.gameObject.activeInHierarchy) return;
            if (b.enabled) Wake(b); else Sleep(b);
        }

        internal static void ActivationChanged(GameObject go, bool nowActive)
        {
            List<GameObject> affected = new List<GameObject>();
            CollectActive(go, affected);
            foreach (GameObject g in affected)
                foreach (Component c in g.components.ToArray())
                {
                    if (nowActive) Wake(c);
                    else
                    {
                        Sleep(c);
                        if (c is MonoBehaviour mb) StopCoroutines(mb, co => true);
                    }
                }
        }

        static void CollectActive(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (Transform t in go.transform.children.ToArray())
                if (t.gameObject.activeSelf) CollectActive(t.gameObject, list);
        }

        static void RunStarts()
        {
            while (startQueue.Count > 0)
            {
                Component[] batch = startQueue.ToArray();
                startQueue.Clear();
                foreach (Component c in batch)
                {
                    c.startQueued = false;
                    if (c.destroyed || c.started || !IsEnabled(c) || !c.gameObject.activeInHierarchy) continue;
                    c.started = true;
                    MethodInfo m = Callbacks.Of(c.GetType()).Start;
                    if (m == null) continue;
                    object r = Call(c, m);
                    if (r is IEnumerator e && c is MonoBehaviour mb) StartCoroutine(mb, e);
                }
            }
        }

        static void CallAll(List<Component> list, Func<Callbacks, MethodInfo> pick)
        {
            // Iterates a snapshot, so components added during the pass wait for the next frame,
            // and ones without a run Start are skipped.
            foreach (Component c in list.ToArray())
                if (c.started && !c.destroyed && IsEnabled(c) && c.gameObject.activeInHierarchy)
                    Call(c, pick(Callbacks.Of(c.GetType())));
        }

        internal static object Call(object target, MethodInfo m, params object[] args)
        {
            // A parameterless method is invoked with no arguments, so a value sent to it is
            // dropped.
            try { return m.Invoke(target, m.GetParameters().Length == 0 ? null : args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (ArgumentException e) { Debug.LogException(e); }
            return null;
        }

        internal static MethodInfo FindMethod(Type type, string name, bool withArg)
        {
            MethodInfo fallback = null;
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    int n = m.GetParameters().Length;
                    if (n == (withArg ? 1 : 0)) return m;
                    // Keeps the first zero- or one-parameter match as a fallback. For example,
                    // SendMessage("Hit", 5) on a class with only Hit() finds no one-parameter Hit
                    // and calls Hit() instead.
                    if (n <= 1 && fallback == null) fallback = m;
                }
            return fallback;
        }

        internal static object CallByName(Component c, string method, object arg, bool hasArg)
        {
            MethodInfo m = FindMethod(c.GetType(), method, hasArg);
            if (m == null) { Debug.LogError("Trying to call method " + c.GetType().Name + "." + method + " which does not exist"); return null; }
            return Call(c, m, arg);
        }

        internal static void SendMessage(GameObject go, string method, object arg, bool hasArg, SendMessageOptions options)
        {
            bool found = false;
            foreach (Component c in go.components.ToArray())
            {
                if (c.destroyed || !(c is MonoBehaviour)) continue;
                MethodInfo m = FindMethod(c.GetType(), method, hasArg);
                if (m == null) continue;
                found = true;
                Call(c, m, arg);
            }
            if (!found && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + method + " has no receiver!");
        }

        // ---- destroy ----

        internal static void ScheduleDestroy(Object obj, float delay) => destroyQueue.Add(new KeyValuePair<Object, double>(obj, time + Math.Max(0f, delay)));

        static void ProcessDestroys()
        {
            // Anything due at the current scaled time or earlier is destroyed at the very end of
            // the frame, after end-of-frame coroutines. A zero delay requested during a frame
            // takes effect in that same frame.
            List<KeyValuePair<Object, double>> due = destroyQueue.FindAll(p => p.Value <= time + Eps);
            destroyQueue.RemoveAll(p => p.Value <= time + Eps);
            foreach (KeyValuePair<Object, double> p in due) DestroyNow(p.Key);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go) DestroyTree(go);
            else if (obj is Transform) Debug.LogError("Destroying the transform component is not allowed; destroy the GameObject instead.");
            else if (obj is Component c)
            {
                Sleep(c);
                DestroyComponent(c);
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void DestroyTree(GameObject go)
        {
            List<GameObject> tree = new List<GameObject>();
            foreach (Transform t in go.transform.SelfAndDescendants()) tree.Add(t.gameObject);
            // OnDisable runs for the whole tree before any OnDestroy, and the tree is unlinked
            // only after both passes.
            foreach (GameObject g in tree) foreach (Component c in g.components.ToArray()) Sleep(c);
            foreach (GameObject g in tree) foreach (Component c in g.components.ToArray()) DestroyComponent(c);
            Transform parent = go.transform.parent;
            if (parent != null) parent.children.Remove(go.transform); else roots.Remove(go);
            foreach (GameObject g in tree) { g.destroyed = true; objects.Remove(g); }
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            MethodInfo m = Callbacks.Of(c.GetType()).OnDestroy;
            if (c.awoken && m != null) Call(c, m);
            c.destroyed = true;
            updaters.Remove(c); lateUpdaters.Remove(c); fixedUpdaters.Remove(c);
            if (c is MonoBehaviour mb) { StopCoroutines(mb, co => true); CancelInvoke(mb, null); }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName = null)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (owner.destroyed || owner.gameObject == null || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine(owner, routine, methodName);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine co in coroutines) if (co.owner == (object)owner && !co.done && match(co)) co.done = true;
        }

        static void Step(Coroutine co)
        {
            object y;
            try
            {
                if (!co.routine.MoveNext()) { co.done = true; return; }
                y = co.routine.Current;
            }
            catch (Exception e) { Debug.LogException(e); co.done = true; return; }
            co.waitFor = y;
            co.child = null;
            // Every yield resumes on a later frame, except WaitForEndOfFrame yielded during a
            // frame before its end-of-frame phase, which resumes in that same frame.
            co.resumeFrame = Time.frameCount + 1;
            switch (y)
            {
                case WaitForSeconds w: co.wait = Coroutine.Wait.Seconds; co.resumeAt = time + w.seconds; break;
                case WaitForEndOfFrame _: co.wait = Coroutine.Wait.EndOfFrame; if (inFrame && !inEndOfFrame) co.resumeFrame = Time.frameCount; break;
                case WaitForFixedUpdate _: co.wait = Coroutine.Wait.Fixed; break;
                case Coroutine c: co.wait = Coroutine.Wait.Child; co.child = c; break;
                case AsyncOperation _: co.wait = Coroutine.Wait.Async; break;
                case CustomYieldInstruction _: co.wait = Coroutine.Wait.Custom; break;
                case IEnumerator e:
                    co.wait = Coroutine.Wait.Child;
                    // A yielded IEnumerator becomes a child coroutine, stepped at once, and the
                    // parent resumes after the child is done.
                    co.child = StartCoroutine(co.owner, e);
                    break;
                default: co.wait = Coroutine.Wait.NextFrame; break;
            }
        }

        static bool Ready(Coroutine co, Coroutine.Wait phase)
        {
            // Timed, child, async and custom waits are polled only in the next-frame phase, after
            // Update. Fixed and end-of-frame waits resume only in their own phase.
            if (phase != Coroutine.Wait.NextFrame) return co.wait == phase && Time.frameCount >= co.resumeFrame;
            switch (co.wait)
            {
                case Coroutine.Wait.NextFrame: return Time.frameCount >= co.resumeFrame;
                case Coroutine.Wait.Seconds: return Time.frameCount >= co.resumeFrame && time >= co.resumeAt - Eps;
                case Coroutine.Wait.Child: return co.child == null || co.child.done;
                case Coroutine.Wait.Async: return ((AsyncOperation)co.waitFor).isDone;
                case Coroutine.Wait.Custom:
                    try { return !((CustomYieldInstruction)co.waitFor).keepWaiting; }
                    catch (Exception e) { Debug.LogException(e); return true; }
                default: return false;
            }
        }

        static void ResumeCoroutines(Coroutine.Wait phase)
        {
            foreach (Coroutine co in coroutines.ToArray())
                if (!co.done && Ready(co, phase)) Step(co);
            coroutines.RemoveAll(co => co.done);
        }

        // ---- Invoke ----

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float repeat)
            => invokes.Add(new InvokeEntry { owner = owner, method = method, at = time + Math.Max(0f, delay), repeat = repeat });

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            foreach (InvokeEntry e in invokes) if (e.owner == (object)owner && (method == null || e.method == method)) e.cancelled = true;
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
            => invokes.Exists(e => !e.cancelled && e.owner == (object)owner && (method == null || e.method == method));

        static void RunInvokes()
        {
            foreach (InvokeEntry e in invokes.ToArray())
            {
                if (e.cancelled || e.owner.destroyed) { e.cancelled = true; continue; }
                if (time < e.at - Eps) continue;
                // At most one call per frame: a repeat shorter than FrameStep fires every frame
                // and falls further behind. The entry is rescheduled before the call so the method
                // can cancel itself.
                if (e.repeat > 0f) e.at += e.repeat; else e.cancelled = true;
                CallByName(e.owner, e.method, null, false);
            }
            invokes.RemoveAll(e => e.cancelled);
        }

        // ---- scenes ----

        internal static void QueueSceneLoad(string name, LoadSceneMode mode, Action builder, AsyncOperation op)
        {
            pendingLoads.Add(() =>
            {
                SceneData scene = new SceneData(name, SceneManager.BuildIndexOf(name));
                if (mode == LoadSceneMode.Single)
                {
                    // A Single load destroys every root except DontDestroyOnLoad and asset ones
                    // before the builder runs.
                    foreach (GameObject r in roots.ToArray()) if (r.sceneData != dontDestroyScene && !r.sceneData.isAsset) DestroyNow(r);
                    activeScene = scene;
                    Time.levelLoadTime = (float)time;
                }
                buildingScene = scene;
                Suspend();
                try { builder(); }
                catch (Exception e) { Debug.LogException(e); }
                finally { buildingScene = null; Resume(); }
                op.Finish();
            });
        }

        static void ProcessSceneLoads()
        {
            // Loads run in queue order at the start of the next frame, and a load queued by a
            // builder also runs in this same loop.
            while (pendingLoads.Count > 0)
            {
                Action load = pendingLoads[0];
                pendingLoads.RemoveAt(0);
                load();
            }
        }
    }
}
