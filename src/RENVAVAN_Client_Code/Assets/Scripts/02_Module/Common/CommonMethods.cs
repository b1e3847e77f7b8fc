/*
 * Wraps the creation of a Unity Vector2 from two floats.
 */
using UnityEngine;

public static class CommonMethods
{
    public static Vector2 getVector2(float x, float y)
    {
        return new Vector2(x, y);
    }
}
