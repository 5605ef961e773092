// Stand-in for the iTween animation library: ValueTo over the engine stand-in's clock, the value
// handed to the "onupdate" method of "onupdatetarget" each frame and ending at "to".
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public static Hashtable Hash(params object[] args)
    {
        Hashtable table = new Hashtable();
        // A trailing unpaired argument is silently dropped here, whereas iTween logs an error.
        for (int i = 0; i + 1 < args.Length; i += 2)
            table[args[i]] = args[i + 1];
        return table;
    }

    public static void ValueTo(GameObject target, Hashtable args)
    {
        iTween tween = target.AddComponent<iTween>();
        tween.StartCoroutine(tween.Run(args));
    }

    IEnumerator Run(Hashtable args)
    {
        float time = args.ContainsKey("time") ? System.Convert.ToSingle(args["time"]) : 1f;
        GameObject receiver = args["onupdatetarget"] as GameObject ?? gameObject;
        string method = args["onupdate"] as string;
        // Every other ease, and none, is linear in this stub; iTween offers many and defaults to
        // easeOutExpo.
        bool easeOutExpo = "easeOutExpo".Equals(args["easeType"]);
        for (float elapsed = 0f; ; elapsed += Time.deltaTime)
        {
            float t = time <= 0f ? 1f : Mathf.Clamp01(elapsed / time);
            float eased = easeOutExpo ? (t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t)) : t;
            if (method != null)
                receiver.SendMessage(method, Lerp(args["from"], args["to"], eased));
            if (t >= 1f)
                break;
            yield return null;
        }
        Destroy(this);
    }

    static object Lerp(object from, object to, float t)
    {
        if (from is Vector2)
            return Vector2.Lerp((Vector2)from, (Vector2)to, t);
        if (from is Vector3)
            return Vector3.Lerp((Vector3)from, (Vector3)to, t);
        return Mathf.Lerp(System.Convert.ToSingle(from), System.Convert.ToSingle(to), t);
    }
}
