/*
 * Array membership, a sign in which 0 counts as positive so laydau(0) is 1, and a vector's angle
 * in degrees, e.g. (0, 1) gives 90.
 */
using UnityEngine;

public static class UniversalFunc
{
    public static bool isExist<T>(T value, T[] array)
    {
        return System.Array.IndexOf(array, value) >= 0;
    }

    // 'lay dau': the sign of f
    public static float laydau(float f)
    {
        return f < 0 ? -1 : 1;
    }

    public static float vector2ToAngle(Vector2 v)
    {
        return Mathf.Atan2(v.y, v.x) * Mathf.Rad2Deg;
    }
}
