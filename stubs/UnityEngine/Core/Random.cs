// Stand-in for the game engine's Random: a seeded pseudo-random source (System.Random).
namespace UnityEngine
{
    public static class Random
    {
        static readonly System.Random source = new System.Random();
        // A float in [min, max] (max included).
        public static float Range(float min, float max) => min + (float)source.NextDouble() * (max - min);
        // An int in [min, max) (max excluded); min when max <= min.
        public static int Range(int min, int max) => max <= min ? min : source.Next(min, max);
        public static float value => (float)source.NextDouble();
    }
}
