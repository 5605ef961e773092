using UnityEngine;

namespace FensaRo.Garrison.VisualEffect
{
    /// <summary>
    /// A stretched effect (a chain, a beam) between two points that follows both while it plays:
    /// it sits on the first point, faces the second and its z scale is the distance.
    /// </summary>
    public class ConnectEffect : SkillEffect
    {
        private Transform from;

        private Transform to;

        public void Connect(Transform from, Transform to)
        {
            this.from = from;
            this.to = to;
            Follow();
        }

        protected override void Update()
        {
            base.Update();
            if (IsPlaying)
                Follow();
        }

        private void Follow()
        {
            if (from == null || to == null)
                return;
            transform.position = from.position;
            transform.LookAt(to.position);
            Vector3 scale = transform.localScale;
            scale.z = Vector3.Distance(from.position, to.position);
            transform.localScale = scale;
        }
    }
}
