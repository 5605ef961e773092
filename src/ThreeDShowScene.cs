/*
 * Holds a pedestal transform reference, assignable in the Inspector.
 */
using FensaRo.Garrison.Common;
using UnityEngine;

public class ThreeDShowScene : MonoBehaviour
{
    public Transform pedestal;
}
