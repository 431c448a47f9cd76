/*
 * Drops a Vector3's z, keeping x and y as a Vector2.
 */
using UnityEngine;

public static class VectorExtensions
{
    public static Vector2 ToVector2(this Vector3 p_vector)
    {
        return new Vector2(p_vector.x, p_vector.y);
    }
}
