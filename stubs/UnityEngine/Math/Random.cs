// Stand-in for UnityEngine.Random: Unity's ranges, values and random points from one seeded generator.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Deterministic random numbers from one System.Random. Setting seed starts the sequence afresh,
    /// and the default seed is 0, so a run repeats exactly.
    /// </summary>
    public static class Random
    {
        static int s_Seed;
        static System.Random s_Rng = new System.Random(0);

        public static int seed
        {
            get { return s_Seed; }
            set { s_Seed = value; s_Rng = new System.Random(value); }
        }

        /// <summary>Uniform in [0, 1], both ends included.</summary>
        public static float value { get { return s_Rng.Next(0, (1 << 24) + 1) / (float)(1 << 24); } }

        /// <summary>Uniform in [min, max], both ends included.</summary>
        public static float Range(float min, float max) { return min + (max - min) * value; }

        /// <summary>In [min, max), max excluded; min when they are equal; in (max, min] when max &lt; min.</summary>
        public static int Range(int min, int max)
        {
            if (max > min) return min + (int)(s_Rng.NextDouble() * ((long)max - min));
            if (max < min) return max + 1 + (int)(s_Rng.NextDouble() * ((long)min - max));
            return min;
        }

        /// <summary>A point inside or on the circle of radius 1.</summary>
        public static Vector2 insideUnitCircle
        {
            get
            {
                while (true)
                {
                    Vector2 p = new Vector2(Range(-1f, 1f), Range(-1f, 1f));
                    if (p.sqrMagnitude <= 1f) return p;
                }
            }
        }

        /// <summary>A point inside or on the sphere of radius 1.</summary>
        public static Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    Vector3 p = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                    if (p.sqrMagnitude <= 1f) return p;
                }
            }
        }

        /// <summary>A point on the surface of the sphere of radius 1.</summary>
        public static Vector3 onUnitSphere
        {
            get
            {
                while (true)
                {
                    Vector3 p = insideUnitSphere;
                    float m = p.sqrMagnitude;
                    if (m > 1e-4f) return p / (float)Math.Sqrt(m);
                }
            }
        }

        /// <summary>A uniformly distributed rotation.</summary>
        public static Quaternion rotation
        {
            get
            {
                double u1 = s_Rng.NextDouble(), u2 = s_Rng.NextDouble() * 2 * Math.PI, u3 = s_Rng.NextDouble() * 2 * Math.PI;
                double a = Math.Sqrt(1 - u1), b = Math.Sqrt(u1);
                return new Quaternion((float)(a * Math.Sin(u2)), (float)(a * Math.Cos(u2)), (float)(b * Math.Sin(u3)), (float)(b * Math.Cos(u3)));
            }
        }
    }
}
