// Stand-in for the Unity engine: UnityEngine.Random (shared pseudo-random source).
namespace UnityEngine
{
    public static class Random
    {
        private static readonly System.Random generator = new System.Random();

        // Both ends can be returned.
        public static float Range(float minInclusive, float maxInclusive)
        {
            lock (generator)
            {
                double t = generator.Next(0, 16777217) / 16777216.0;
                return (float)(minInclusive + (maxInclusive - minInclusive) * t);
            }
        }

        // max is never returned, except that equal bounds give min; reversed bounds give a value in (max, min].
        public static int Range(int minInclusive, int maxExclusive)
        {
            lock (generator)
            {
                if (maxExclusive > minInclusive) return (int)(minInclusive + (long)(generator.NextDouble() * ((long)maxExclusive - minInclusive)));
                if (maxExclusive == minInclusive) return minInclusive;
                return (int)(minInclusive - (long)(generator.NextDouble() * ((long)minInclusive - maxExclusive)));
            }
        }
    }
}
