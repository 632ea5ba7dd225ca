// Stand-in for the iTween tweening plug-in: Hash and ScaleTo only. ScaleTo adds a tween to the
// object that moves its localScale to "scale" over "time" seconds, eased out along a sine.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        easeOutSine,
    }

    Vector3 from, to;
    float begin, duration;

    public static Hashtable Hash(params object[] args)
    {
        Hashtable table = new Hashtable();
        for (int i = 0; i < args.Length; i += 2)
        {
            table[args[i]] = args[i + 1];
        }
        return table;
    }

    public static void ScaleTo(GameObject target, Hashtable args)
    {
        iTween tween = target.AddComponent<iTween>();
        tween.from = target.transform.localScale;
        tween.to = (Vector3)args["scale"];
        tween.begin = Time.time;
        tween.duration = Convert.ToSingle(args["time"]);
    }

    void Update()
    {
        float done = Math.Min(1, (Time.time - begin) / duration);
        transform.localScale = from + (to - from) * (float)Math.Sin(done * Math.PI / 2);
        enabled = done < 1;
    }
}
