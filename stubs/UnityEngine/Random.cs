// Stand-in for the Unity engine: Random, one generator seeded differently on each start, as the engine's is; set seed to start a known sequence.
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static int currentSeed = new System.Random().Next();
        private static System.Random generator = new System.Random(currentSeed);

        public static int seed
        {
            get { return currentSeed; }
            set
            {
                currentSeed = value;
                generator = new System.Random(value);
            }
        }

        // A number in [0, 1], both ends included.
        public static float value
        {
            get { return (float)(generator.Next(16777217) / 16777216.0); }
        }

        // A number in [min, max], both ends included.
        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }

        // A number in [min, max): max is excluded; min when both are equal; (max, min] when max < min.
        public static int Range(int min, int max)
        {
            if (max > min)
            {
                return (int)(min + (long)(generator.NextDouble() * ((long)max - min)));
            }
            if (max < min)
            {
                return (int)(min - (long)(generator.NextDouble() * ((long)min - max)));
            }
            return min;
        }

        // A point inside or on the circle of radius 1.
        public static Vector2 insideUnitCircle
        {
            get
            {
                while (true)
                {
                    float x = Range(-1f, 1f);
                    float y = Range(-1f, 1f);
                    if (x * x + y * y <= 1f)
                    {
                        return new Vector2(x, y);
                    }
                }
            }
        }
    }
}
