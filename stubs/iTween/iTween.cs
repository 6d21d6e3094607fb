// Stand-in for the iTween animation plug-in: every tween lands on its end value at once.
using System.Collections;
using UnityEngine;

public static class iTween
{
    public enum EaseType
    {
        linear,
        easeOutQuad,
        easeInExpo,
        easeOutExpo,
        easeOutElastic
    }

    public static Hashtable Hash(params object[] args)
    {
        Hashtable table = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            table[args[i]] = args[i + 1];
        }
        return table;
    }

    /// <summary>
    /// Only position and islocal are read; time, easing and callbacks such as oncomplete, which
    /// iTween fires when a tween ends, are ignored here.
    /// </summary>
    public static void MoveTo(GameObject target, Hashtable args)
    {
        Vector3 position = (Vector3)args["position"];
        if (IsLocal(args))
        {
            target.transform.localPosition = position;
        }
        else
        {
            target.transform.position = position;
        }
    }

    public static void RotateTo(GameObject target, Hashtable args)
    {
        Vector3 rotation = (Vector3)args["rotation"];
        if (IsLocal(args))
        {
            target.transform.localEulerAngles = rotation;
        }
        else
        {
            target.transform.eulerAngles = rotation;
        }
    }

    public static void ScaleTo(GameObject target, Hashtable args)
    {
        target.transform.localScale = (Vector3)args["scale"];
    }

    /// <summary>Calls the onupdate method by message with the end value.</summary>
    public static void ValueTo(GameObject target, Hashtable args)
    {
        if (args.ContainsKey("onupdate"))
        {
            target.SendMessage((string)args["onupdate"], args["to"]);
        }
    }

    /// <summary>A shake ends where it started.</summary>
    public static void ShakeRotation(GameObject target, Hashtable args)
    {
    }

    /// <summary>
    /// Empty here; iTween stops all running tweens.
    /// </summary>
    public static void Stop()
    {
    }

    private static bool IsLocal(Hashtable args)
    {
        return args.ContainsKey("islocal") && (bool)args["islocal"];
    }
}
