// Stand-in for the Unity engine: Random (xorshift128; restoring a saved state replays its sequence).
namespace UnityEngine
{
    public static class Random
    {
        public struct State
        {
            internal uint s0, s1, s2, s3;
        }

        public static State state = Seeded(System.Environment.TickCount);

        public static void InitState(int seed) => state = Seeded(seed);

        static State Seeded(int seed)
        {
            var s = new State { s0 = unchecked((uint)seed) };
            s.s1 = unchecked(1812433253u * (s.s0 ^ (s.s0 >> 30)) + 1);
            s.s2 = unchecked(1812433253u * (s.s1 ^ (s.s1 >> 30)) + 2);
            s.s3 = unchecked(1812433253u * (s.s2 ^ (s.s2 >> 30)) + 3);
            return s;
        }

        static uint Next()
        {
            uint t = state.s0 ^ (state.s0 << 11);
            state.s0 = state.s1;
            state.s1 = state.s2;
            state.s2 = state.s3;
            state.s3 = state.s3 ^ (state.s3 >> 19) ^ t ^ (t >> 8);
            return state.s3;
        }

        // A float in [0, 1], both ends included.
        public static float value => (Next() & 0x7FFFFF) / 8388607f;

        // An int in [min, max); min when max <= min.
        public static int Range(int min, int max) => max <= min ? min : (int)(min + Next() % (uint)(max - min));

        // A float in [min, max], both ends included.
        public static float Range(float min, float max) => min + (max - min) * value;
    }
}
