// Stand-in for UnityEngine.Renderer (engine): draws nothing; keeps its materials (an instance copy on
// first `material` access, as Unity makes) and its bounds.
namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] shared = { new Material() };
        bool instanced;

        public bool enabled { get; set; } = true;
        /// <summary>
        /// Only checks enabled and activeInHierarchy, unlike Unity, where isVisible is true only
        /// while some camera renders the object.
        /// </summary>
        public bool isVisible => enabled && gameObject.activeInHierarchy;
        public int sortingOrder { get; set; }
        public Bounds bounds => new Bounds(transform.position, lossyBoundsSize);
        internal Vector3 localBoundsSize { get; set; } = Vector3.one;
        Vector3 lossyBoundsSize => Vector3.Scale(localBoundsSize, transform.lossyScale);

        public Material sharedMaterial
        {
            get => shared.Length > 0 ? shared[0] : null;
            set { shared = new[] { value }; instanced = false; }
        }

        public Material material
        {
            get { Instance(); return shared.Length > 0 ? shared[0] : null; }
            set { shared = new[] { value }; instanced = true; }
        }
        public Material[] materials
        {
            get { Instance(); return (Material[])shared.Clone(); }
            set { shared = (Material[])value.Clone(); instanced = true; }
        }

        void Instance()
        {
            if (instanced) return;
            for (int i = 0; i < shared.Length; i++)
                if (shared[i] != null) shared[i] = new Material(shared[i]) { name = shared[i].name + " (Instance)" };
            instanced = true;
        }
    }
}
