/*
 * Device checks for screen size and memory, plus shared readonly vector values.
 */
using UnityEngine;

public class GlobalVars : MonoSingleton<GlobalVars>
{
    private const float TABLET_MIN_INCHES = 6.5f;
    private const int LOWER_END_MAX_MEMORY_MB = 2048;

    public readonly Vector2 VEC_ZERO = Vector2.zero;
    public readonly Vector2 VEC_UP = Vector2.up;
    public readonly Vector2 VEC_DOWN = Vector2.down;
    public readonly Vector3 VEC3_ZERO = Vector3.zero;
    public readonly Vector3 VEC3_ONE = Vector3.one;
    public readonly Vector3 VEC3_RIGHT = Vector3.right;

    /// <summary>
    /// A screen of at least 6.5 inches across is a tablet's.
    /// </summary>
    public bool IsTablet()
    {
        // Pixel diagonal over dpi gives inches: 1080x1920 at 400 dpi is about 2203 px, 5.5 inches,
        // so not a tablet; an unknown dpi of 0 gives false.
        float diagonal = Mathf.Sqrt(Screen.width * Screen.width + Screen.height * Screen.height);
        return Screen.dpi > 0f && diagonal / Screen.dpi >= TABLET_MIN_INCHES;
    }

    public bool isDeviceLowerEnd()
    {
        return SystemInfo.systemMemorySize <= LOWER_END_MAX_MEMORY_MB;
    }
}
