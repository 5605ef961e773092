// Stand-in for UnityEngine.Avatar (engine): a rig description; a humanoid one maps bones to the
// Animator's children named like the bone (HumanBodyBones names).
namespace UnityEngine
{
    public class Avatar : Object
    {
        public bool isHuman { get; set; }
    }
}
