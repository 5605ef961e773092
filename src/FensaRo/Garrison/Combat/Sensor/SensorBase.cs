/*
 * Base for trigger sensors: subclasses must handle trigger enter and exit, and may override the
 * filters, which by default accept every collider.
 */
using UnityEngine;

namespace FensaRo.Garrison.Combat.Sensor
{
    public abstract class SensorBase : MonoBehaviour
    {
        protected virtual bool EnterFilter(Collider other) { return true; }
        protected virtual bool ExitFilter(Collider other) { return true; }

        protected abstract void OnTriggerEnter(Collider other);
        protected abstract void OnTriggerExit(Collider other);
    }
}
