/*
 * Redraws a LineRenderer every 0.064 seconds as a jittering line from this object toward target.
 * Each point is pushed off the straight path by Perlin noise sampled at random offsets and
 * weighted by a bell-shaped curve along the line. While target is null the line is left as it was.
 */
using UnityEngine;

public class WobbleLineEffect : MonoBehaviour
{

    public Transform target;
    public int zigs = 15;
    public float speed = 1f;
    public float scale = 1f;
    public float particleSize = 1f;
    public float rotationSpeed = 30f;

    public int numofparticles;

    float index;
    public float timex;
    public float timey;
    public float timez;



    public float bellcurve;
    public float whatthetime;

    public float timexScale = 0.1365143f;
    public float timeyScale = 1.21688f;
    public float timezScale = 2.5564f;

    float amplitudeX = 10.0f;
    float amplitudeY = 5.0f;
    private float noise;

    float oneOverZigs;

    private LineRenderer lineRendererA;
    void Start()
    {

        whatthetime = Time.time;

        InitializeIfNeeded();
        // positionCount is set from zigs only here at Start, so UpdateLine's loop matches it only
        // while zigs is unchanged; with 15 points the last sits 14/15 of the way to target.
        oneOverZigs = 1f / (float)zigs;
        InvokeRepeating("UpdateLine", 0.064f, 0.064f);
    }

    void InitializeIfNeeded()
    {
        lineRendererA = gameObject.GetComponent<LineRenderer>();
        lineRendererA.positionCount = zigs;
    }




    void UpdateLine()
    {
        Vector3[] points = new Vector3[zigs];
        noise = Mathf.PerlinNoise(Time.deltaTime, Time.deltaTime);

        for (int i = 0; i < zigs; i++)
        {
            if (target != null)
            {
                index += Time.deltaTime;



                float trail1 = amplitudeX * Mathf.Cos(8 * 3.14f * (oneOverZigs * i));
                float trail2 = amplitudeY * Mathf.Sin(8 * 3.14f * (oneOverZigs * i));

                // Fresh random integers 0 to 49 for every point on every update make the noise
                // sample jump, so the wobble changes completely each tick.
                int x = (int)(Random.Range(0, (int)50));
                int y = (int)(Random.Range(0, (int)50));
                int z = (int)(Random.Range(0, (int)50));

                timex = (float)x * speed * timexScale;
                timey = (float)y * speed * timeyScale;
                timez = (float)z * speed * timezScale;

                Vector3 tp = Vector3.Lerp(transform.position, target.position, oneOverZigs * i);
                Vector3 offset = new Vector3(
                    Mathf.PerlinNoise(timex + tp.x, timex + tp.y),
                    Mathf.PerlinNoise(timey + tp.y, timey + tp.z),
                    Mathf.PerlinNoise(timez + tp.z, timez + tp.x)
                );


                // Perlin noise of roughly 0 to 1 is mapped to about -1 to 1, then clamped to ±2.
                offset.x = (offset.x / 0.5f) - 1;
                offset.y = (offset.y / 0.5f) - 1;
                offset.z = (offset.z / 0.5f) - 1;

                offset.x = Mathf.Clamp(offset.x, -2.0f, 2.0f);
                offset.y = Mathf.Clamp(offset.y, -2.0f, 2.0f);
                offset.z = Mathf.Clamp(offset.z, -2.0f, 2.0f);

                // The weight is about 0.15 at the start and peaks at 1 three eighths of the way
                // along; scale is clamped to 0 to 3 before weighting.
                bellcurve = Mathf.Clamp(-0.5f * Mathf.Cos(2 * Mathf.PI * i * oneOverZigs + 3.14f / 4) + 0.5f, 0, 1);
                tp += offset * Mathf.Clamp(scale, 0f, 3f) * bellcurve;
                points[i] = new Vector3(tp.x, tp.y, tp.z + 0.5f);
                lineRendererA.SetPosition(i, tp);
            }

        }
    }
}
