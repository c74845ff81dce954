// Stand-in for the Unity engine: Mathf, Color, Color32, Random, AnimationCurve, Gradient.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Float math helpers.</summary>
    public struct Mathf
    {
        public const float PI = (float)Math.PI;

        public static float Clamp01(float value) { return value < 0f ? 0f : (value > 1f ? 1f : value); }
        public static float Clamp(float value, float min, float max) { return value < min ? min : (value > max ? max : value); }
        public static int Max(int a, int b) { return a > b ? a : b; }
        public static float Max(float a, float b) { return a > b ? a : b; }
        public static int Min(int a, int b) { return a < b ? a : b; }
        public static float Min(float a, float b) { return a < b ? a : b; }
        public static float Abs(float f) { return Math.Abs(f); }
        public static int Abs(int value) { return Math.Abs(value); }
        public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
        public static int FloorToInt(float f) { return (int)Math.Floor(f); }
        public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
        public static int RoundToInt(float f) { return (int)Math.Round(f, MidpointRounding.ToEven); }
        public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
        public static float Cos(float f) { return (float)Math.Cos(f); }
        public static float Sin(float f) { return (float)Math.Sin(f); }
        public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
    }

    /// <summary>An RGBA colour with float components in 0..1.</summary>
    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }

        public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }

        public static Color operator *(Color a, Color b) { return new Color(a.r * b.r, a.g * b.g, a.b * b.b, a.a * b.a); }

        public static bool operator ==(Color a, Color b)
        {
            float dr = a.r - b.r, dg = a.g - b.g, db = a.b - b.b, da = a.a - b.a;
            return dr * dr + dg * dg + db * db + da * da < 9.99999944E-11f;
        }

        public static bool operator !=(Color a, Color b) { return !(a == b); }

        public override bool Equals(object o) { return o is Color && this == (Color)o; }

        public override int GetHashCode() { return r.GetHashCode() ^ g.GetHashCode() << 2 ^ b.GetHashCode() >> 2 ^ a.GetHashCode() >> 1; }

        public static Color Lerp(Color a, Color b, float t)
        {
            t = Mathf.Clamp01(t);
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }

        public override string ToString() { return string.Format("RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a); }
    }

    /// <summary>An RGBA colour with byte components.</summary>
    public struct Color32
    {
        public byte r;
        public byte g;
        public byte b;
        public byte a;

        public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }

        public static implicit operator Color32(Color c)
        {
            return new Color32(ToByte(c.r), ToByte(c.g), ToByte(c.b), ToByte(c.a));
        }

        public static implicit operator Color(Color32 c) { return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f); }

        static byte ToByte(float f) { return (byte)Math.Round(Mathf.Clamp01(f) * 255f); }
    }

    /// <summary>The engine's seeded random number generator.</summary>
    public sealed class Random
    {
        /// <summary>
        /// Numbers come from System.Random, so a given seed yields a different sequence than
        /// Unity's own generator does; seeded runs repeat only against other runs of this stub.
        /// </summary>
        static int s_Seed = Environment.TickCount;
        static System.Random s_Random = new System.Random(s_Seed);

        public static int seed
        {
            get { return s_Seed; }
            set { s_Seed = value; s_Random = new System.Random(value); }
        }

        /// <summary>A float in [0, 1], both ends included.</summary>
        public static float value { get { return s_Random.Next(0, 16777217) / 16777216f; } }

        /// <summary>A float in [min, max], both ends included.</summary>
        public static float Range(float min, float max) { return min + (max - min) * value; }

        /// <summary>An int in [min, max): max is excluded; min is returned when both are equal.</summary>
        public static int Range(int min, int max)
        {
            if (min == max) return min;
            if (min < max) return min + (int)(s_Random.NextDouble() * ((long)max - min));
            return min - (int)(s_Random.NextDouble() * ((long)min - max));
        }
    }

    /// <summary>A curve through keys, evaluated by Hermite interpolation with the keys' tangents.</summary>
    public sealed class AnimationCurve
    {
        struct Key
        {
            public float time, value, inTangent, outTangent;

            public Key(float time, float value, float inTangent, float outTangent)
            {
                this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent;
            }
        }

        List<Key> m_Keys = new List<Key>();

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            var curve = new AnimationCurve();
            curve.m_Keys.Add(new Key(timeStart, valueStart, 0f, 0f));
            if (timeEnd != timeStart) curve.m_Keys.Add(new Key(timeEnd, valueEnd, 0f, 0f));
            return curve;
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            var curve = new AnimationCurve();
            if (timeEnd == timeStart)
            {
                curve.m_Keys.Add(new Key(timeStart, valueStart, 0f, 0f));
                return curve;
            }
            float slope = (valueEnd - valueStart) / (timeEnd - timeStart);
            curve.m_Keys.Add(new Key(timeStart, valueStart, 0f, slope));
            curve.m_Keys.Add(new Key(timeEnd, valueEnd, slope, 0f));
            return curve;
        }

        /// <summary>Value at time; clamped to the first/last key outside the keys' range; 0 without keys.</summary>
        public float Evaluate(float time)
        {
            int n = m_Keys.Count;
            if (n == 0) return 0f;
            if (time <= m_Keys[0].time) return m_Keys[0].value;
            if (time >= m_Keys[n - 1].time) return m_Keys[n - 1].value;
            int i = 1;
            while (m_Keys[i].time < time) i++;
            Key k0 = m_Keys[i - 1], k1 = m_Keys[i];
            float dt = k1.time - k0.time;
            float t = (time - k0.time) / dt;
            float t2 = t * t, t3 = t2 * t;
            return (2f * t3 - 3f * t2 + 1f) * k0.value + (t3 - 2f * t2 + t) * dt * k0.outTangent
                + (-2f * t3 + 3f * t2) * k1.value + (t3 - t2) * dt * k1.inTangent;
        }
    }

    /// <summary>A colour gradient; like Unity's default one it is white over its whole range.</summary>
    public sealed class Gradient
    {
        /// <summary>
        /// The time argument is ignored and this stub has no colour or alpha keys to set, so every
        /// time gives white; Unity interpolates between whatever keys a gradient has been given.
        /// </summary>
        public Color Evaluate(float time) { return Color.white; }
    }
}
