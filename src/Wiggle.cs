/*
 * Moves the object from its resting local position to a random nearby point and back once every
 * speed seconds, shaped by curve, choosing a new point after each trip.
 */
using UnityEngine;

public class Wiggle : MonoBehaviour
{
    public AnimationCurve curve;
    public Vector3 distance;
    public float speed;


    Vector3 startPos;
    Vector3 toPos;
    float timeStart;

    Transform parentCheck;
    // Start is called before the first frame update
    void Start()
    {
        // Remembering the parent lets Update take a new resting position after reparenting.
        parentCheck = transform.parent;
        startPos = transform.localPosition;
        randomToPos();
    }

    void randomToPos()
    {
        toPos = transform.localPosition;
        toPos.x += Random.Range(-1f, 1f) * distance.x;
        toPos.y += Random.Range(-1f, 1f) * distance.y;
        toPos.z += Random.Range(-1f, 1f) * distance.z;
        timeStart = Time.time;
    }

    // Update is called once per frame
    void Update()
    {
        if (parentCheck != transform.parent)
        {
            parentCheck = transform.parent;
            startPos = transform.localPosition;
        }

        // With a linear curve, delta 0.25 is halfway out and 0.75 halfway back; past 1 a new
        // target is picked and the object does not move that frame.
        float delta = (Time.time - timeStart) / speed;

        float eval = curve.Evaluate(delta);
        if (delta > 1)
        {
            randomToPos();
        }
        else if (delta < 0.5)
        {
            transform.localPosition = Vector3.Lerp(startPos, toPos, eval * 2);
        }
        else
        {
            transform.localPosition = Vector3.Lerp(toPos, startPos, (eval - 0.5f) * 2);
        }
    }
}
