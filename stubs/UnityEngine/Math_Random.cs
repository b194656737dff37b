// Stand-in for UnityEngine (Unity engine): math type Random. Not the engine; only what the project's scripts and the stand-in need.
using System;

namespace UnityEngine
{
    // Backed by System.Random; the host can reseed it with InitState for repeatable runs.
    public static class Random
    {
        static System.Random s_Rng = new System.Random();
        static int s_Seed;
        static readonly object s_Lock = new object();

        public static void InitState(int seed)
        {
            lock (s_Lock) { s_Seed = seed; s_Rng = new System.Random(seed); }
        }
        [Obsolete("Deprecated. Use InitState() function instead.")]
        public static int seed { get => s_Seed; set => InitState(value); }

        // [0, 1], both ends included, as the engine.
        public static float value { get { lock (s_Lock) return s_Rng.Next(0, 0x1000001) / (float)0x1000000; } }

        // Float: both ends included.
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;

        // Int: max exclusive. min == max gives min; min > max gives a value in (max, min], as the engine.
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive) return minInclusive;
            lock (s_Lock)
            {
                if (minInclusive < maxExclusive)
                    return (int)(minInclusive + s_Rng.NextInt64((long)maxExclusive - minInclusive));
                return (int)(minInclusive - s_Rng.NextInt64((long)minInclusive - maxExclusive));
            }
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                float a = value * 2f * Mathf.PI, r = (float)Math.Sqrt(value);
                return new Vector2(r * (float)Math.Cos(a), r * (float)Math.Sin(a));
            }
        }
        public static Vector3 onUnitSphere
        {
            get
            {
                float z = value * 2f - 1f, a = value * 2f * Mathf.PI;
                float r = (float)Math.Sqrt(Math.Max(0f, 1f - z * z));
                return new Vector3(r * (float)Math.Cos(a), r * (float)Math.Sin(a), z);
            }
        }
        public static Vector3 insideUnitSphere => onUnitSphere * (float)Math.Pow(value, 1.0 / 3.0);
        public static Quaternion rotation
        {
            get
            {
                // Uniform random rotation (Shoemake).
                float u1 = value, u2 = value * 2f * Mathf.PI, u3 = value * 2f * Mathf.PI;
                float s1 = (float)Math.Sqrt(1f - u1), s2 = (float)Math.Sqrt(u1);
                return new Quaternion(s1 * (float)Math.Sin(u2), s1 * (float)Math.Cos(u2), s2 * (float)Math.Sin(u3), s2 * (float)Math.Cos(u3));
            }
        }
    }
}
