// Stand-in for UnityEngine.Random (Unity engine): one shared xorshift128 generator, its state seeded
// once from System.Random. Range(int, int) excludes max, Range(float, float) includes both ends.
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static uint s_x;
        private static uint s_y;
        private static uint s_z;
        private static uint s_w;

        static Random()
        {
            uint seed = (uint)new System.Random().Next();
            s_x = seed;
            s_y = s_x * 1812433253u + 1u;
            s_z = s_y * 1812433253u + 1u;
            s_w = s_z * 1812433253u + 1u;
        }

        private static uint NextUInt()
        {
            uint t = s_x ^ (s_x << 11);
            s_x = s_y;
            s_y = s_z;
            s_z = s_w;
            s_w = s_w ^ (s_w >> 19) ^ t ^ (t >> 8);
            return s_w;
        }

        /// <summary>A float in 0..1, both ends included.</summary>
        private static float NextFloat()
        {
            return (NextUInt() & 0x7FFFFFu) / 8388607f;
        }

        /// <summary>A float from min to max, both included.</summary>
        public static float Range(float min, float max)
        {
            float t = NextFloat();
            return min + (max - min) * t;
        }

        /// <summary>An int from min up to but not including max; min itself when they are equal.
        /// With max below min, a value above max up to min.</summary>
        public static int Range(int min, int max)
        {
            if (min < max)
            {
                return (int)(min + (long)(NextUInt() % (uint)((long)max - min)));
            }
            if (min > max)
            {
                return (int)(min - (long)(NextUInt() % (uint)((long)min - max)));
            }
            return min;
        }

        /// <summary>A point inside the sphere of radius 1, spread evenly through its volume.</summary>
        public static Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    Vector3 p = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                    if (p.sqrMagnitude <= 1f)
                    {
                        return p;
                    }
                }
            }
        }
    }
}
