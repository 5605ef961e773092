/*
 * A MonoBehaviour component carrying a single public flag, IsSlot, which defaults to true.
 */
using UnityEngine;

namespace FensaRo.Garrison.Common
{
    public class UIDragDest : MonoBehaviour
    {
        public bool IsSlot = true;
    }    
}
