// Stand-in for UnityEngine's Random (engine not available here): backed by System.Random; int Range excludes max, float Range includes it.
using System;

namespace UnityEngine
{
    public static class Random
    {
        static readonly object gate = new object();
        static System.Random rng = new System.Random();

        public static void InitState(int seed)
        {
            lock (gate) rng = new System.Random(seed);
        }

        // Callers may run off the main thread (objects built while a response is decoded), so every draw is locked.
        static int Next(int min, int max)
        {
            lock (gate) return rng.Next(min, max);
        }

        static double NextDouble()
        {
            lock (gate) return rng.NextDouble();
        }

        public static float value { get { return (float)Next(0, 16777217) / 16777216f; } }

        public static int Range(int minInclusive, int maxExclusive)
        {
            if (maxExclusive > minInclusive) return Next(minInclusive, maxExclusive);
            if (maxExclusive == minInclusive) return minInclusive;
            // Unity with swapped bounds: a value in (max, min].
            return minInclusive - Next(0, minInclusive - maxExclusive);
        }

        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (maxInclusive - minInclusive) * value;
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                double angle = NextDouble() * Math.PI * 2.0;
                double radius = Math.Sqrt(NextDouble());
                return new Vector2((float)(Math.Cos(angle) * radius), (float)(Math.Sin(angle) * radius));
            }
        }

        public static Vector3 insideUnitSphere
        {
            get
            {
                Vector3 dir = onUnitSphere;
                return dir * (float)Math.Pow(NextDouble(), 1.0 / 3.0);
            }
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                double z = NextDouble() * 2.0 - 1.0;
                double angle = NextDouble() * Math.PI * 2.0;
                double r = Math.Sqrt(1.0 - z * z);
                return new Vector3((float)(r * Math.Cos(angle)), (float)(r * Math.Sin(angle)), (float)z);
            }
        }
    }
}
