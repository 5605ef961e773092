// Stand-in for UnityEngine.HideInInspector (engine): a field the scene leaves unset.
using System;

namespace UnityEngine
{
    public sealed class HideInInspector : Attribute
    {
    }
}
