/*
 * Evaluates quadratic and cubic Bezier curves at t for floats, Vector2 and Vector3; t is not
 * clamped, so values outside 0..1 extrapolate past the end points.
 */
namespace Bribedex.Math {

using UnityEngine;

public class Bezier {
    /// <summary>
    /// Weights are (1-t)², 2t(1-t) and t²: Start 0, Control 4, End 0 at t 0.5 gives 0.25·0 + 0.5·4
    /// + 0.25·0 = 2.
    /// </summary>
    public static float QuadBezier(float Start, float Control, float End, float t) {
        return (1f - t) * (1f - t) * Start + 2 * t * (1 - t) * Control + t * t * End;
    }

    /// <summary>
    /// The cubic Bernstein form expanded into powers of t and nested Horner-style, so t 0 returns s
    /// and at t 1 the terms collapse to e.
    /// </summary>
    public static float CubicBezier(float s, float st, float et, float e, float t) {
        return (((-s + 3 * (st - et) + e) * t + (3 * (s + et) - 6 * st)) * t + 3 * (st - s)) * t + s;
    }

    public static Vector2 QuadBezier(Vector2 Start, Vector2 Control, Vector2 End, float t) {
        return (1f - t) * (1f - t) * Start + 2 * t * (1 - t) * Control + t * t * End;
    }

    public static Vector3 QuadBezier(Vector3 Start, Vector3 Control, Vector3 End, float t) {
        return (1f - t) * (1f - t) * Start + 2 * t * (1 - t) * Control + t * t * End;
    }

    public static Vector2 CubicBezier(Vector2 s, Vector2 st, Vector2 et, Vector2 e, float t) {
        return (((-s + 3 * (st - et) + e) * t + (3 * (s + et) - 6 * st)) * t + 3 * (st - s)) * t + s;
    }

    public static Vector3 CubicBezier(Vector3 s, Vector3 st, Vector3 et, Vector3 e, float t) {
        return (((-s + 3 * (st - et) + e) * t + (3 * (s + et) - 6 * st)) * t + 3 * (st - s)) * t + s;
    }
}
}
