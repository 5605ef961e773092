using UnityEngine;

namespace FensaRo.Garrison.VisualEffect
{
    /// <summary>
    /// A projectile that flies at a fixed speed to a target point (followed while it moves) or to
    /// a fixed position.
    /// </summary>
    public class Bullet : MonoBehaviour
    {
        private const float ARRIVE_DISTANCE = 0.1f;

        private Transform target;

        private Vector3 destination;

        private float speed;

        public bool Arrived { get; private set; }

        public void Launch(Transform target, Vector3 destination, float speed)
        {
            this.target = target;
            this.destination = destination;
            this.speed = speed;
            Arrived = false;
        }

        private void Update()
        {
            if (Arrived)
                return;
            if (target != null)
                destination = target.position;
            transform.position = Vector3.MoveTowards(transform.position, destination, speed * Time.deltaTime);
            if (Vector3.Distance(transform.position, destination) <= ARRIVE_DISTANCE)
                Arrived = true;
        }
    }
}
