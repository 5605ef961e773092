/*
 * Declares a class with no members, holding no state or behavior.
 */
using UnityEngine;

namespace FensaRo.Garrison.Login
{
    public class AppleLoginManager
    {
    }
}
