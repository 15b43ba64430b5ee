// Stand-in for UnityEngine.Random (Unity's ranges, no engine): one shared System.Random.
using System;

namespace UnityEngine
{
    public static class Random
    {
        static System.Random generator = new System.Random();

        // Uniform in 0..1, both ends included.
        public static float value => generator.Next(0, (1 << 23) + 1) / (float)(1 << 23);

        // Uniform between min and max, both ends included.
        public static float Range(float minInclusive, float maxInclusive)
        {
            float t = value;
            return t * maxInclusive + (1f - t) * minInclusive;
        }

        // min included, max excluded; equal bounds give min, and swapped bounds give (max, min].
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive < maxExclusive) return (int)(minInclusive + generator.NextInt64((long)maxExclusive - minInclusive));
            if (minInclusive > maxExclusive) return (int)(minInclusive - generator.NextInt64((long)minInclusive - maxExclusive));
            return minInclusive;
        }
    }
}
