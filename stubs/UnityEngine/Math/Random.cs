// Stand-in for UnityEngine.Random: global seedable random numbers (System.Random underneath) with Unity's ranges.
namespace UnityEngine
{
    public static class Random
    {
        static System.Random rng = new System.Random();

        public static void InitState(int seed) => rng = new System.Random(seed);

        /// <summary>
        /// NextDouble never yields 1, unlike Unity, whose value and float Range include the upper
        /// end.
        /// </summary>
        public static float value => (float)rng.NextDouble();                       // [0, 1]
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)rng.NextDouble() * (maxInclusive - minInclusive);
        public static int Range(int minInclusive, int maxExclusive)
            => maxExclusive > minInclusive ? rng.Next(minInclusive, maxExclusive) : maxExclusive < minInclusive ? rng.Next(maxExclusive + 1, minInclusive + 1) : minInclusive;

        public static Vector2 insideUnitCircle
        {
            get { var a = Range(0f, 2f * Mathf.PI); var r = Mathf.Sqrt(value); return new Vector2(Mathf.Cos(a) * r, Mathf.Sin(a) * r); }
        }
    }
}
