/*
 * Forwards any object to Unity's Debug.Log.
 */
using UnityEngine;

public static class Debuggy
{
    public static void Log(object message)
    {
        Debug.Log(message);
    }
}
