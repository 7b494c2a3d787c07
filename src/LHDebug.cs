/*
 * Static wrappers around Unity's Debug logging that return at once unless Debug.isDebugBuild is
 * set. This means messages appear in the Editor and in development builds only. Logs stays null
 * until Init is called.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LHDebug
{
    public static List<string> Logs { get; private set; }

    public static void Init()
    {
        // Calling Init again replaces any existing list with an empty one.
        Logs = new List<string>();
    }

    public static void Log(object inMessage)
    {
        // Debug.isDebugBuild is true in the Editor and in development players, so release players
        // skip the call.
        if (!Debug.isDebugBuild)
            return;

        Debug.Log(inMessage);
    }

    /// <summary>
    /// Without a System using, Object here is UnityEngine.Object, the object the console highlights
    /// when the entry is selected.
    /// </summary>
    public static void Log(object inMessage, Object inContext)
    {
        if (!Debug.isDebugBuild)
            return;

        Debug.Log(inMessage, inContext);
    }

    public static void LogWarning(object inMessage)
    {
        if (!Debug.isDebugBuild)
            return;

        Debug.LogWarning(inMessage);
    }

    public static void LogWarning(object inMessage, Object inContext)
    {
        if (!Debug.isDebugBuild)
            return;

        Debug.LogWarning(inMessage, inContext);
    }

    public static void LogError(object inMessage)
    {
        if (!Debug.isDebugBuild)
            return;

        Debug.LogError(inMessage);
    }

    public static void LogError(object inMessage, Object inContext)
    {
        if (!Debug.isDebugBuild)
            return;

        Debug.LogError(inMessage, inContext);
    }

    public static void Dump(object[] inObjects)
    {
        if (!Debug.isDebugBuild)
            return;

        // Each element becomes its own console entry, and a null array throws.
        foreach (object lObj in inObjects)
            Debug.Log(lObj);
    }

    public static void DumpHash(Hashtable inHash)
    {
        if (!Debug.isDebugBuild)
            return;

        // One entry per key/value pair, in the Hashtable's unspecified enumeration order.
        foreach(DictionaryEntry lValue in inHash)
            Debug.Log(string.Format("key : {0}, val : {1}", lValue.Key, lValue.Value));
    }

    public static void ClearLog()
    {
    }
}
