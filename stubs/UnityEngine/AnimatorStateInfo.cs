// Stand-in for UnityEngine.AnimatorStateInfo (engine): the current state of an Animator.
namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        readonly string name;

        internal AnimatorStateInfo(string name, float normalizedTime, float length, bool loop, float speed)
        {
            this.name = name ?? "";
            this.normalizedTime = normalizedTime;
            this.length = length;
            this.loop = loop;
            this.speed = speed;
        }

        public float normalizedTime { get; }
        public float length { get; }
        public bool loop { get; }
        public float speed { get; }
        public int shortNameHash => Animator.StringToHash(name);
        /// <summary>
        /// Matches only the bare state name or its Base Layer path; Unity also matches the full
        /// path on any other layer.
        /// </summary>
        public bool IsName(string stateName) => stateName == name || stateName == "Base Layer." + name;
    }
}
