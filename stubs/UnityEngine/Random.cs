// Stands in for Unity's engine: written from this project's callers.
namespace UnityEngine
{
    public static class Random
    {
        static readonly System.Random random = new System.Random();

        /// <summary>Upper bound excluded.</summary>
        public static int Range(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);

        /// <summary>Both bounds included.</summary>
        public static float Range(float minInclusive, float maxInclusive) =>
            minInclusive + (maxInclusive - minInclusive) * (float)random.NextDouble();
    }
}
