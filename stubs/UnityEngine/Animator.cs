// Stand-in for UnityEngine.Animator (engine): keeps its parameters and current state; each frame
// (or Update(dt)) the state's time advances, its behaviours get OnStateUpdate, and the first
// transition of the controller whose conditions hold (triggers consumed) changes the state, calling
// OnStateExit and OnStateEnter. Play and CrossFade change the state at once.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        readonly HashSet<string> triggers = new HashSet<string>();
        readonly Dictionary<AnimatorControllerState, List<StateMachineBehaviour>> behaviours = new Dictionary<AnimatorControllerState, List<StateMachineBehaviour>>();
        RuntimeAnimatorController controller;
        AnimatorControllerState current;
        string currentName;
        float stateTime;
        bool entered;

        public float speed { get; set; } = 1f;
        public bool applyRootMotion { get; set; }
        public Avatar avatar { get; set; }
        public RuntimeAnimatorController runtimeAnimatorController
        {
            get => controller;
            set { controller = value; behaviours.Clear(); current = null; currentName = null; entered = false; stateTime = 0f; }
        }

        public static int StringToHash(string name)
        {
            unchecked
            {
                int h = (int)2166136261;
                foreach (char c in name ?? "") h = (h ^ c) * 16777619;
                return h;
            }
        }

        public void SetBool(string name, bool value) => parameters[name] = value;
        public void SetInteger(string name, int value) => parameters[name] = value;
        public void SetFloat(string name, float value) => parameters[name] = value;
        public void SetTrigger(string name) => triggers.Add(name);
        public void ResetTrigger(string name) => triggers.Remove(name);
        public bool GetBool(string name) => Value(name, out object v) && v is bool b ? b : triggers.Contains(name);
        public int GetInteger(string name) => Value(name, out object v) ? System.Convert.ToInt32(v) : 0;
        public float GetFloat(string name) => Value(name, out object v) ? System.Convert.ToSingle(v) : 0f;

        /// <summary>A parameter's value: the one set, else the controller's default.</summary>
        bool Value(string name, out object v) => parameters.TryGetValue(name, out v) || controller != null && controller.parameters.TryGetValue(name, out v);

        public void Play(string stateName) => Play(stateName, -1, 0f);
        public void Play(string stateName, int layer) => Play(stateName, layer, 0f);
        /// <summary>
        /// The layer is ignored, because this stub keeps one state for the whole Animator; Unity
        /// plays the state on the given layer.
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime)
        {
            if (float.IsNegativeInfinity(normalizedTime)) normalizedTime = 0f;
            ChangeState(stateName, normalizedTime);
        }
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = 0f)
        {
            if (controller == null) return;
            AnimatorControllerState s = controller.states.Find(x => StringToHash(x.name) == stateNameHash || StringToHash("Base Layer." + x.name) == stateNameHash);
            if (s != null) Play(s.name, layer, normalizedTime);
        }
        /// <summary>
        /// Both CrossFade overloads switch state at once with no blend, so the duration is ignored;
        /// Unity blends from the current state over that time.
        /// </summary>
        public void CrossFade(string stateName, float normalizedTransitionDuration) => Play(stateName, -1, 0f);
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer, float normalizedTimeOffset = 0f) => Play(stateName, layer, normalizedTimeOffset);

        /// <summary>
        /// layerIndex is ignored and the one current state is always returned; Unity gives the
        /// state of the given layer.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            float length = current?.length ?? 1f;
            return new AnimatorStateInfo(currentName, length > 0f ? stateTime / length : 0f, length, current?.loop ?? false, speed);
        }

        /// <summary>
        /// Looks for a child transform named after the enum value; Unity maps the bone through the
        /// Avatar's human description instead, whatever the object's name.
        /// </summary>
        public Transform GetBoneTransform(HumanBodyBones humanBoneId)
        {
            if (avatar == null || !avatar.isHuman) return null;
            Transform t = transform.Find(humanBoneId.ToString());
            return t;
        }


        void OnDisable() { entered = false; current = null; currentName = null; }

        void Update() => Advance(Time.deltaTime * speed);

        /// <summary>Advances the state by deltaTime seconds, as Unity's manual Animator.Update.</summary>
        public void Update(float deltaTime) => Advance(deltaTime);

        void Advance(float deltaTime)
        {
            if (!entered && controller != null && controller.states.Count > 0 && currentName == null) ChangeState(controller.states[0].name, 0f);
            stateTime += deltaTime;
            if (current == null) return;
            foreach (StateMachineBehaviour b in BehavioursOf(current)) Safe(() => b.OnStateUpdate(this, GetCurrentAnimatorStateInfo(0), 0));
            float normalized = current.length > 0f ? stateTime / current.length : 1f;
            foreach (AnimatorControllerTransition t in current.transitions)
            {
                if (t.exitTime >= 0f && normalized < t.exitTime) continue;
                if (!t.conditions.TrueForAll(Holds)) continue;
                foreach ((string p, AnimatorControllerTransition.Mode m, float _) in t.conditions) if (m == AnimatorControllerTransition.Mode.If) triggers.Remove(p);
                ChangeState(t.target, 0f);
                break;
            }
        }

        bool Holds((string parameter, AnimatorControllerTransition.Mode mode, float threshold) c)
        {
            switch (c.mode)
            {
                case AnimatorControllerTransition.Mode.If: return GetBool(c.parameter);
                case AnimatorControllerTransition.Mode.IfNot: return !GetBool(c.parameter);
                case AnimatorControllerTransition.Mode.Greater: return GetFloat(c.parameter) > c.threshold;
                case AnimatorControllerTransition.Mode.Less: return GetFloat(c.parameter) < c.threshold;
                case AnimatorControllerTransition.Mode.Equals: return GetFloat(c.parameter) == c.threshold;
                default: return GetFloat(c.parameter) != c.threshold;
            }
        }

        void ChangeState(string stateName, float normalizedTime)
        {
            AnimatorControllerState next = controller?.Find(stateName);
            if (current != null)
                foreach (StateMachineBehaviour b in BehavioursOf(current)) Safe(() => b.OnStateExit(this, GetCurrentAnimatorStateInfo(0), 0));
            current = next;
            currentName = next?.name ?? stateName;
            stateTime = normalizedTime * (next?.length ?? 1f);
            entered = true;
            if (next != null)
                foreach (StateMachineBehaviour b in BehavioursOf(next)) Safe(() => b.OnStateEnter(this, GetCurrentAnimatorStateInfo(0), 0));
        }

        List<StateMachineBehaviour> BehavioursOf(AnimatorControllerState state)
        {
            if (!behaviours.TryGetValue(state, out List<StateMachineBehaviour> list))
            {
                list = new List<StateMachineBehaviour>();
                foreach (StateMachineBehaviour template in state.behaviours) list.Add((StateMachineBehaviour)Instantiate(template));
                behaviours[state] = list;
            }
            return list;
        }

        public T GetBehaviour<T>() where T : StateMachineBehaviour
        {
            if (controller == null) return null;
            foreach (AnimatorControllerState s in controller.states)
                foreach (StateMachineBehaviour b in BehavioursOf(s)) if (b is T t) return t;
            return null;
        }

        static void Safe(System.Action a)
        {
            try { a(); }
            catch (System.Exception e) { Debug.LogException(e); }
        }
    }
}
