/*
 * Float comparisons that treat near-equal values as equal through Mathf.Approximately, and linear
 * interpolation that does not clamp its progress.
 */
using UnityEngine;

public static class Comparison {

    /// <summary>
    /// <para>Compares two floats of might not be exactly the same.</para>
    /// </summary>
    /// <param name="a">A.</param>
    /// <param name="b">B.</param>
    public static bool TolerantEquals(float a, float b) {
        return Mathf.Approximately(a, b);
    }

    public static bool TolerantGreaterThanOrEquals(float a, float b) {
        // Strictly greater, or within Mathf.Approximately's tolerance, so a value just below b
        // still passes.
        return (a > b || TolerantEquals(a, b));
    }

    public static bool TolerantLesserThanOrEquals(float a, float b) {
        return (a < b || TolerantEquals(a, b));
    }
}

namespace Bribedex.Math {

public class Math {
    /// <summary>
    /// Progress is not clamped: start 10, end 20 gives 25 at 1.5 and 5 at -0.5.
    /// </summary>
    public static float UnclampedLerp(float start, float end, float progress) {
        return ((end - start) * progress) + start;
    }

    public static Vector2 UnclampedLerp(Vector2 start, Vector2 end, float progress) {
        return (end - start) * progress + start;
    }

    public static Vector3 UnclampedLerp(Vector3 start, Vector3 end, float progress) {
        return (end - start) * progress + start;
    }
}
}
