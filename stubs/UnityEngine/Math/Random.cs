// Stand-in for Unity's Random: only the members the game calls.
namespace UnityEngine
{
    // One global xorshift128 generator. Saving `state` and assigning it back later replays the
    // same sequence. Until InitState is called the generator starts from a fixed seed.
    public static partial class Random
    {
        [System.Serializable]
        public partial struct State
        {
            private int s0;
            private int s1;
            private int s2;
            private int s3;

            internal State(uint a, uint b, uint c, uint d)
            {
                s0 = (int)a;
                s1 = (int)b;
                s2 = (int)c;
                s3 = (int)d;
            }

            internal uint A => (uint)s0;
            internal uint B => (uint)s1;
            internal uint C => (uint)s2;
            internal uint D => (uint)s3;
        }

        private static uint x, y, z, w;

        static Random()
        {
            InitState(0);
        }

        public static void InitState(int seed)
        {
            // Fill the four words with a multiplicative recurrence; never leave them all zero.
            uint s = (uint)seed;
            x = s;
            y = s = 1812433253u * (s ^ (s >> 30)) + 1u;
            z = s = 1812433253u * (s ^ (s >> 30)) + 2u;
            w = 1812433253u * (s ^ (s >> 30)) + 3u;
            if ((x | y | z | w) == 0u)
                w = 1u;
        }

        public static State state
        {
            get => new State(x, y, z, w);
            set
            {
                x = value.A;
                y = value.B;
                z = value.C;
                w = value.D;
                if ((x | y | z | w) == 0u)
                    InitState(0);
            }
        }

        private static uint NextUInt()
        {
            uint t = x ^ (x << 11);
            x = y;
            y = z;
            z = w;
            w = w ^ (w >> 19) ^ t ^ (t >> 8);
            return w;
        }

        // Uniform in [0, 1], both ends included.
        public static float value => (NextUInt() & 0x7FFFFFu) / 8388607f;

        // Uniform in [min, max], both ends included.
        public static float Range(float min, float max) => min + (max - min) * value;

        // Uniform in [min, max): max is excluded unless min == max. With min > max the result
        // lies in (max, min].
        public static int Range(int min, int max)
        {
            if (min == max)
                return min;
            uint r = NextUInt();
            if (min < max)
                return (int)(min + (long)(r % (ulong)((long)max - min)));
            return (int)(min - (long)(r % (ulong)((long)min - max)));
        }

        // A uniformly distributed point inside the circle of radius 1.
        public static Vector2 insideUnitCircle
        {
            get
            {
                float angle = value * 2f * (float)System.Math.PI;
                float radius = (float)System.Math.Sqrt(value);
                return new Vector2(radius * (float)System.Math.Cos(angle), radius * (float)System.Math.Sin(angle));
            }
        }
    }
}
