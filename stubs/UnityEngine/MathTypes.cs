// Stand-in for UnityEngine's math types (Mathf, Color, Rect, Matrix4x4, Bounds, Ray, Random, AnimationCurve, LayerMask): headless, for running the game's scripts on .NET.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public struct Mathf
    {
        public const float PI = (float)Math.PI;
        public const float Infinity = float.PositiveInfinity;
        public const float Deg2Rad = PI * 2f / 360f;
        public const float Rad2Deg = 1f / Deg2Rad;
        public static readonly float Epsilon = float.Epsilon;

        public static float Tan(float f) => (float)Math.Tan(f);
        public static float Sqrt(float f) => (float)Math.Sqrt(f);
        public static float Abs(float f) => Math.Abs(f);
        public static float Round(float f) => (float)Math.Round(f);
        public static int RoundToInt(float f) => (int)Math.Round(f);
        public static float Sign(float f) => f >= 0f ? 1f : -1f;

        public static float Min(float a, float b) => a < b ? a : b;
        public static int Min(int a, int b) => a < b ? a : b;
        public static float Max(float a, float b) => a > b ? a : b;
        public static int Max(int a, int b) => a > b ? a : b;

        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
        public static int Clamp(int value, int min, int max) => value < min ? min : value > max ? max : value;
        public static float Clamp01(float value) => value < 0f ? 0f : value > 1f ? 1f : value;

        public static float MoveTowards(float current, float target, float maxDelta)
        {
            if (Math.Abs(target - current) <= maxDelta)
                return target;
            return current + Sign(target - current) * maxDelta;
        }

        public static float SmoothStep(float from, float to, float t)
        {
            t = Clamp01(t);
            t = -2f * t * t * t + 3f * t * t;
            return to * t + from * (1f - t);
        }

        public static bool Approximately(float a, float b) =>
            Abs(b - a) < Max(0.000001f * Max(Abs(a), Abs(b)), Epsilon * 8);
    }

    public struct Color : IEquatable<Color>
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }

        public static Color red => new Color(1f, 0f, 0f, 1f);
        public static Color green => new Color(0f, 1f, 0f, 1f);
        public static Color blue => new Color(0f, 0f, 1f, 1f);
        public static Color white => new Color(1f, 1f, 1f, 1f);
        public static Color black => new Color(0f, 0f, 0f, 1f);
        public static Color gray => new Color(0.5f, 0.5f, 0.5f, 1f);
        public static Color Lerp(Color a, Color b, float t) { t = Mathf.Clamp01(t); return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t); }

        public override bool Equals(object other) => other is Color c && Equals(c);
        public bool Equals(Color other) => r == other.r && g == other.g && b == other.b && a == other.a;
        public override int GetHashCode() => r.GetHashCode() ^ (g.GetHashCode() << 2) ^ (b.GetHashCode() >> 2) ^ (a.GetHashCode() >> 1);

        public override string ToString() => ToString("F3");

        public string ToString(string format) =>
            string.Format(CultureInfo.InvariantCulture, "RGBA({0}, {1}, {2}, {3})",
                r.ToString(format, CultureInfo.InvariantCulture), g.ToString(format, CultureInfo.InvariantCulture),
                b.ToString(format, CultureInfo.InvariantCulture), a.ToString(format, CultureInfo.InvariantCulture));
    }

    public struct Rect : IEquatable<Rect>
    {
        private float m_XMin;
        private float m_YMin;
        private float m_Width;
        private float m_Height;

        public Rect(float x, float y, float width, float height) { m_XMin = x; m_YMin = y; m_Width = width; m_Height = height; }

        public float x { get => m_XMin; set => m_XMin = value; }
        public float y { get => m_YMin; set => m_YMin = value; }
        public float width { get => m_Width; set => m_Width = value; }
        public float height { get => m_Height; set => m_Height = value; }

        public override bool Equals(object other) => other is Rect r && Equals(r);

        public bool Equals(Rect other) =>
            m_XMin == other.m_XMin && m_YMin == other.m_YMin && m_Width == other.m_Width && m_Height == other.m_Height;

        public override int GetHashCode() =>
            m_XMin.GetHashCode() ^ (m_Width.GetHashCode() << 2) ^ (m_YMin.GetHashCode() >> 2) ^ (m_Height.GetHashCode() >> 1);

        public override string ToString() =>
            string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height);
    }

    public struct Matrix4x4
    {
        /// <summary>
        /// Unlike Unity's identity matrix, this returns an all-zero value, since this stub's
        /// Matrix4x4 holds no elements.
        /// </summary>
        public static Matrix4x4 identity { get { return new Matrix4x4(); } }

        /// <summary>
        /// Ignores all three arguments and returns an all-zero value; Unity builds the translation,
        /// rotation and scale matrix.
        /// </summary>
        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s) { return new Matrix4x4(); }
    }

    public struct Ray
    {
        private Vector3 m_Origin;
        private Vector3 m_Direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            m_Origin = origin;
            m_Direction = direction.normalized;
        }

        public Vector3 origin => m_Origin;
        public Vector3 direction => m_Direction;

        public Vector3 GetPoint(float distance) => m_Origin + m_Direction * distance;

        public override string ToString() => string.Format("Origin: {0}, Dir: {1}", m_Origin, m_Direction);
    }

    public struct Bounds : IEquatable<Bounds>
    {
        private Vector3 m_Center;
        private Vector3 m_Extents;

        public Bounds(Vector3 center, Vector3 size)
        {
            m_Center = center;
            m_Extents = size * 0.5f;
        }

        public Vector3 min => m_Center - m_Extents;
        public Vector3 max => m_Center + m_Extents;

        public void Expand(float amount)
        {
            amount *= 0.5f;
            m_Extents += new Vector3(amount, amount, amount);
        }

        // Slab test. Like Unity, the distance is negative when the ray starts inside the box; boxes behind the ray miss.
        public bool IntersectRay(Ray ray, out float distance)
        {
            distance = 0f;
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            Vector3 lo = min, hi = max, o = ray.origin, d = ray.direction;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-8f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i])
                        return false;
                    continue;
                }
                float inv = 1f / d[i];
                float t1 = (lo[i] - o[i]) * inv;
                float t2 = (hi[i] - o[i]) * inv;
                if (t1 > t2)
                {
                    float tmp = t1;
                    t1 = t2;
                    t2 = tmp;
                }
                if (t1 > tMin)
                    tMin = t1;
                if (t2 < tMax)
                    tMax = t2;
                if (tMin > tMax || tMax < 0f)
                    return false;
            }
            distance = tMin;
            return true;
        }

        public override bool Equals(object other) => other is Bounds b && Equals(b);
        public bool Equals(Bounds other) => m_Center.Equals(other.m_Center) && m_Extents.Equals(other.m_Extents);
        public override int GetHashCode() => m_Center.GetHashCode() ^ (m_Extents.GetHashCode() << 2);

        public override string ToString() => string.Format("Center: {0}, Extents: {1}", m_Center, m_Extents);
    }

    public static class Random
    {
        // Stand-in only: the seed used at start-up and by Seed() with no argument, so runs repeat.
        public const int DefaultSeed = 12345;

        private static uint s_X, s_Y, s_Z, s_W;

        static Random() { Seed(DefaultSeed); }

        // Stand-in only: lets the host seed the generator (Unity's xorshift128, seeded as Random.InitState does).
        public static void Seed(int seed)
        {
            s_X = (uint)seed;
            s_Y = s_X * 1812433253u + 1u;
            s_Z = s_Y * 1812433253u + 1u;
            s_W = s_Z * 1812433253u + 1u;
        }

        public static void InitState(int seed) { Seed(seed); }

        private static uint Next()
        {
            uint t = s_X ^ (s_X << 11);
            s_X = s_Y;
            s_Y = s_Z;
            s_Z = s_W;
            s_W = (s_W ^ (s_W >> 19)) ^ (t ^ (t >> 8));
            return s_W;
        }

        private static float NextFloat() => (Next() & 0x007FFFFFu) * (1.0f / 8388607.0f);

        public static float value => NextFloat();

        public static float Range(float min, float max)
        {
            float t = NextFloat();
            return min * (1f - t) + max * t;
        }

        public static int Range(int min, int max)
        {
            if (min < max)
                return (int)(min + (long)(Next() % (uint)((long)max - min)));
            if (min > max)
                return (int)(min - (long)(Next() % (uint)((long)min - max)));
            return min;
        }
    }

    public struct Keyframe
    {
        private float m_Time;
        private float m_Value;
        private float m_InTangent;
        private float m_OutTangent;

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            m_Time = time;
            m_Value = value;
            m_InTangent = inTangent;
            m_OutTangent = outTangent;
        }

        public float time => m_Time;
        public float value => m_Value;
        public float inTangent => m_InTangent;
        public float outTangent => m_OutTangent;
    }

    public class AnimationCurve
    {
        private readonly List<Keyframe> m_Keys = new List<Keyframe>();

        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        public Keyframe[] keys
        {
            get => m_Keys.ToArray();
            set
            {
                m_Keys.Clear();
                if (value != null)
                    m_Keys.AddRange(value);
                Keyframe[] sorted = m_Keys.ToArray();
                float[] times = Array.ConvertAll(sorted, k => k.time);
                Array.Sort(times, sorted);
                m_Keys.Clear();
                m_Keys.AddRange(sorted);
            }
        }

        public float Evaluate(float time)
        {
            int n = m_Keys.Count;
            if (n == 0)
                return 0f;
            if (time <= m_Keys[0].time)
                return m_Keys[0].value;
            if (time >= m_Keys[n - 1].time)
                return m_Keys[n - 1].value;
            int i = 0;
            while (i < n - 2 && time >= m_Keys[i + 1].time)
                i++;
            Keyframe k0 = m_Keys[i], k1 = m_Keys[i + 1];
            float dt = k1.time - k0.time;
            if (dt <= 0f)
                return k0.value;
            float t = (time - k0.time) / dt;
            float m0 = k0.outTangent * dt;
            float m1 = k1.inTangent * dt;
            if (float.IsInfinity(m0) || float.IsInfinity(m1))
                return k0.value;
            float t2 = t * t, t3 = t2 * t;
            return (2f * t3 - 3f * t2 + 1f) * k0.value + (t3 - 2f * t2 + t) * m0 + (t3 - t2) * m1 + (-2f * t3 + 3f * t2) * k1.value;
        }
    }

    public struct LayerMask
    {
        private static readonly string[] s_LayerNames = NewLayerNames();

        private static string[] NewLayerNames()
        {
            string[] names = new string[32];
            names[0] = "Default";
            names[1] = "TransparentFX";
            names[2] = "Ignore Raycast";
            names[4] = "Water";
            names[5] = "UI";
            return names;
        }

        /// <summary>Stand-in only: names a layer, as the project's tag manager would.</summary>
        public static void SetLayerName(int layer, string layerName) { s_LayerNames[layer] = layerName; }

        public static int NameToLayer(string layerName)
        {
            for (int i = 0; i < 32; i++)
                if (s_LayerNames[i] != null && s_LayerNames[i] == layerName)
                    return i;
            return -1;
        }

        public static int GetMask(params string[] layerNames)
        {
            if (layerNames == null)
                throw new ArgumentNullException(nameof(layerNames));
            int mask = 0;
            foreach (string name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer != -1)
                    mask |= 1 << layer;
            }
            return mask;
        }
    }
}
