// Stand-in for UnityEngine (Unity engine): math type Random. Not the engine; only what the project's scripts and the stand-in need.

namespace UnityEngine
{
    // Backed by System.Random.
    public static class Random
    {
        static System.Random s_Rng = new System.Random();
        static readonly object s_Lock = new object();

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
    }
}
