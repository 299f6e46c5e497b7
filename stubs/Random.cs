// Stand-in for the Unity engine: Random (xorshift128; saving and restoring state replays a sequence).
namespace UnityEngine {
    public static class Random {
        [System.Serializable]
        public struct State {
            public int s0, s1, s2, s3;
        }

        static State s_state = Seeded(System.Environment.TickCount);

        public static State state { get => s_state; set => s_state = value; }

        public static void InitState(int seed) => s_state = Seeded(seed);

        static State Seeded(int seed) {
            var st = new State();
            uint v = unchecked((uint)seed);
            st.s0 = (int)v;
            v = unchecked(1812433253u * (v ^ (v >> 30)) + 1u); st.s1 = unchecked((int)v);
            v = unchecked(1812433253u * (v ^ (v >> 30)) + 2u); st.s2 = unchecked((int)v);
            v = unchecked(1812433253u * (v ^ (v >> 30)) + 3u); st.s3 = unchecked((int)v);
            return st;
        }

        static uint Next() {
            uint x = unchecked((uint)s_state.s0), w = unchecked((uint)s_state.s3);
            uint t = x ^ (x << 11);
            s_state.s0 = s_state.s1;
            s_state.s1 = s_state.s2;
            s_state.s2 = s_state.s3;
            w = w ^ (w >> 19) ^ t ^ (t >> 8);
            s_state.s3 = unchecked((int)w);
            return w;
        }

        // Float in [0, 1], both ends included.
        public static float value => (Next() & 0x7FFFFF) / 8388607f;

        // Integer in [min, max); min when max <= min.
        public static int Range(int min, int max) {
            if (max <= min) return min;
            return (int)(min + (long)(Next() % (ulong)((long)max - min)));
        }

        // Float in [min, max], both ends included.
        public static float Range(float min, float max) => min + (max - min) * value;
    }
}
