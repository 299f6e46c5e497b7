// Stand-in for the Unity engine: Mathf (real math).
using System;

namespace UnityEngine
{
    public static class Mathf
    {
        public const float PI = MathF.PI;
        public const float Deg2Rad = MathF.PI / 180;
        public const float Rad2Deg = 180 / MathF.PI;
        public const float Infinity = float.PositiveInfinity;

        public static float Sin(float f) => MathF.Sin(f);
        public static float Cos(float f) => MathF.Cos(f);
        public static float Pow(float f, float p) => MathF.Pow(f, p);
        public static float Abs(float f) => MathF.Abs(f);
        public static int FloorToInt(float f) => (int)MathF.Floor(f);

        public static float Min(float a, float b) => MathF.Min(a, b);
        public static float Max(float a, float b) => MathF.Max(a, b);
        public static int Min(params int[] values) => values.Length == 0 ? 0 : System.Linq.Enumerable.Min(values);
        public static int Max(params int[] values) => values.Length == 0 ? 0 : System.Linq.Enumerable.Max(values);

        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
        public static int Clamp(int value, int min, int max) => value < min ? min : value > max ? max : value;
        public static float Clamp01(float value) => Clamp(value, 0, 1);

        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);

        // A critically damped spring toward target over about smoothTime seconds of Time.deltaTime;
        // it never overshoots.
        public static float SmoothDamp(float current, float target, ref float currentVelocity, float smoothTime, float maxSpeed = Infinity)
        {
            float deltaTime = Time.deltaTime;
            if (deltaTime <= 0) return current;
            smoothTime = MathF.Max(0.0001f, smoothTime);
            float omega = 2 / smoothTime, k = omega * deltaTime;
            float decay = 1 / (1 + k + 0.48f * k * k + 0.235f * k * k * k);
            float offset = Clamp(current - target, -maxSpeed * smoothTime, maxSpeed * smoothTime);
            float step = (currentVelocity + omega * offset) * deltaTime;
            currentVelocity = (currentVelocity - omega * step) * decay;
            float result = current - offset + (offset + step) * decay;
            if (target - current > 0 == result > target)
            {
                result = target;
                currentVelocity = 0;
            }
            return result;
        }

        // As SmoothDamp, the shortest way round, in degrees.
        public static float SmoothDampAngle(float current, float target, ref float currentVelocity, float smoothTime, float maxSpeed)
        {
            float delta = (target - current) % 360;
            if (delta > 180) delta -= 360;
            if (delta < -180) delta += 360;
            return SmoothDamp(current, current + delta, ref currentVelocity, smoothTime, maxSpeed);
        }

        // 2D gradient noise in [0, 1]: hashed gradients at whole-number points, a smooth fade
        // between them, 0.5 at the points themselves.
        public static float PerlinNoise(float x, float y)
        {
            int ix = FloorToInt(x), iy = FloorToInt(y);
            float dx = x - ix, dy = y - iy;
            float u = Fade(dx), v = Fade(dy);
            float low = Lerp(Corner(ix, iy, dx, dy), Corner(ix + 1, iy, dx - 1, dy), u);
            float high = Lerp(Corner(ix, iy + 1, dx, dy - 1), Corner(ix + 1, iy + 1, dx - 1, dy - 1), u);
            // Clamped here, and hashed its own way, so values differ from Unity's, whose
            // PerlinNoise can fall slightly outside 0 to 1.
            return Clamp01(0.5f + Lerp(low, high, v));
        }

        static float Fade(float t) => t * t * t * (t * (t * 6 - 15) + 10);

        static float Corner(int ix, int iy, float dx, float dy)
        {
            uint h = unchecked((uint)ix * 0x8DA6B343u ^ (uint)iy * 0xD8163841u);
            h = unchecked((h ^ (h >> 15)) * 0x2C1B3C6Du);
            h = unchecked((h ^ (h >> 12)) * 0x297A2D39u);
            float angle = ((h ^ (h >> 15)) & 0xFFFF) * (2 * MathF.PI / 65536);
            return MathF.Cos(angle) * dx + MathF.Sin(angle) * dy;
        }
    }
}
