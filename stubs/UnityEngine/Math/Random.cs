// Stand-in for UnityEngine.Random (Unity's ranges, no engine): one shared System.Random, reseeded
// by InitState.
using System;

namespace UnityEngine
{
    public static class Random
    {
        static System.Random generator = new System.Random();

        public static void InitState(int seed) => generator = new System.Random(seed);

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

        public static Vector2 insideUnitCircle
        {
            get
            {
                float angle = (float)(generator.NextDouble() * 2.0 * Math.PI);
                float radius = (float)Math.Sqrt(value);
                return new Vector2((float)Math.Cos(angle) * radius, (float)Math.Sin(angle) * radius);
            }
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                float z = value * 2f - 1f;
                float angle = (float)(generator.NextDouble() * 2.0 * Math.PI);
                float r = (float)Math.Sqrt(Math.Max(0f, 1f - z * z));
                return new Vector3((float)Math.Cos(angle) * r, (float)Math.Sin(angle) * r, z);
            }
        }

        public static Vector3 insideUnitSphere => onUnitSphere * (float)Math.Cbrt(value);

        public static Quaternion rotationUniform
        {
            get
            {
                // Shoemake's uniform random rotation.
                double u1 = generator.NextDouble(), u2 = generator.NextDouble() * 2.0 * Math.PI, u3 = generator.NextDouble() * 2.0 * Math.PI;
                double a = Math.Sqrt(1.0 - u1), b = Math.Sqrt(u1);
                return new Quaternion((float)(a * Math.Sin(u2)), (float)(a * Math.Cos(u2)), (float)(b * Math.Sin(u3)), (float)(b * Math.Cos(u3)));
            }
        }

        public static Quaternion rotation => rotationUniform;

        public static Color ColorHSV() => ColorHSV(0f, 1f, 0f, 1f, 0f, 1f, 1f, 1f);

        public static Color ColorHSV(float hueMin, float hueMax, float saturationMin, float saturationMax, float valueMin, float valueMax, float alphaMin = 1f, float alphaMax = 1f)
        {
            Color result = Color.HSVToRGB(Mathf.Lerp(hueMin, hueMax, value), Mathf.Lerp(saturationMin, saturationMax, value),
                Mathf.Lerp(valueMin, valueMax, value), true);
            result.a = Mathf.Lerp(alphaMin, alphaMax, value);
            return result;
        }
    }
}
