// Stand-in for the iTween animation library: MoveBy and ScaleTo as a small tween component that
// moves or scales its object over time (linear and easeOutQuart eases; any other ease is linear).
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    private bool scale;             // false: MoveBy, true: ScaleTo
    private float[] amount = new float[3];  // MoveBy: the distance; ScaleTo: the target scale
    private bool[] setAxis = new bool[3];
    private float time = 1f;
    private float delay;
    private string easeType = "linear";

    private float elapsed;
    private bool started;
    private float lastEase;
    private Vector3 startScale;

    /// <summary>
    /// Pairs of key and value into a table: Hash("x", 1, "time", 0.5f).
    /// </summary>
    public static Hashtable Hash(params object[] args)
    {
        Hashtable table = new Hashtable(args.Length / 2);
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            table[args[i]] = args[i + 1];
        }
        return table;
    }

    /// <summary>
    /// Moves the object by x/y/z along its own axes.
    /// </summary>
    public static void MoveBy(GameObject target, Hashtable args)
    {
        Launch(target, args, false);
    }

    /// <summary>
    /// Scales the object to x/y/z; an axis not given keeps its scale.
    /// </summary>
    public static void ScaleTo(GameObject target, Hashtable args)
    {
        Launch(target, args, true);
    }

    private static void Launch(GameObject target, Hashtable args, bool scale)
    {
        iTween tween = target.AddComponent<iTween>();
        tween.scale = scale;
        string[] axes = { "x", "y", "z" };
        for (int a = 0; a < 3; a++)
        {
            object value = Get(args, axes[a]);
            tween.setAxis[a] = value != null;
            tween.amount[a] = value != null ? Convert.ToSingle(value) : 0f;
        }
        object time = Get(args, "time");
        if (time != null) tween.time = Convert.ToSingle(time);
        object delay = Get(args, "delay");
        if (delay != null) tween.delay = Convert.ToSingle(delay);
        object ease = Get(args, "easetype");
        if (ease != null) tween.easeType = ease.ToString().ToLowerInvariant();
    }

    private static object Get(Hashtable args, string key)
    {
        foreach (DictionaryEntry entry in args)
        {
            if (string.Equals(entry.Key.ToString(), key, StringComparison.OrdinalIgnoreCase))
            {
                return entry.Value;
            }
        }
        return null;
    }

    void Update()
    {
        elapsed += Time.deltaTime;
        if (elapsed < delay)
        {
            return;
        }
        if (!started)
        {
            started = true;
            startScale = transform.localScale;
        }

        float t = time > 0f ? Mathf.Clamp01((elapsed - delay) / time) : 1f;
        float e = Ease(t);
        if (scale)
        {
            transform.localScale = new Vector3(Lerp(0, startScale.x, e), Lerp(1, startScale.y, e), Lerp(2, startScale.z, e));
        }
        else
        {
            // Moved by the part of the distance since the last frame, so other moves add up.
            Vector3 step = new Vector3(amount[0], amount[1], amount[2]) * (e - lastEase);
            transform.position += transform.rotation * step;
            lastEase = e;
        }

        if (t >= 1f)
        {
            Destroy(this);
        }
    }

    private float Lerp(int axis, float from, float e)
    {
        return setAxis[axis] ? from + (amount[axis] - from) * e : from;
    }

    private float Ease(float t)
    {
        if (easeType == "easeoutquart")
        {
            float u = 1f - t;
            return 1f - u * u * u * u;
        }
        return t;
    }
}
