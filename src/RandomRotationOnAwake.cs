/*
 * Spins the object a random 0–360 degrees about its local Y axis.
 */
using UnityEngine;

public class RandomRotationOnAwake : MonoBehaviour
{
    void Awake()
    {
        transform.Rotate(0, Random.Range(0, 360f), 0);

    }


}
