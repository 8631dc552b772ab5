// Stand-in for UnityEngine.Random: seedable random numbers (Range: int max exclusive, float max inclusive).
namespace UnityEngine
{
    public static partial class Random
    {
        static System.Random generator = new System.Random();

        // The host or a test seeds it for repeatable runs.
        internal static void Seed(int seed)
        {
            generator = new System.Random(seed);
        }

        public static int Range(int minInclusive, int maxExclusive)
        {
            if (maxExclusive == minInclusive) return minInclusive;
            if (maxExclusive < minInclusive) return minInclusive - generator.Next(0, minInclusive - maxExclusive);
            return generator.Next(minInclusive, maxExclusive);
        }

        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (float)generator.NextDouble() * (maxInclusive - minInclusive);
        }

        public static Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    Vector3 v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                    if (v.magnitude <= 1f) return v;
                }
            }
        }
    }
}
