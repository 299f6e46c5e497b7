using UnityEngine;

/// <summary>
/// Smooth 3D gradient noise, about -1 to 1, and 0 at whole-number points.
/// </summary>
public static class Perlin
{
    public static float Noise(float x, float y, float z)
    {
        // Floor, not truncation, so negative inputs land in the right cell: -0.25 gives cell -1,
        // fraction 0.75.
        int ix = Mathf.FloorToInt(x), iy = Mathf.FloorToInt(y), iz = Mathf.FloorToInt(z);
        x -= ix;
        y -= iy;
        z -= iz;
        float u = Fade(x), v = Fade(y), w = Fade(z);

        float bottom = Mathf.Lerp(
            Mathf.Lerp(Grad(ix, iy, iz, x, y, z), Grad(ix + 1, iy, iz, x - 1, y, z), u),
            Mathf.Lerp(Grad(ix, iy + 1, iz, x, y - 1, z), Grad(ix + 1, iy + 1, iz, x - 1, y - 1, z), u), v);
        float top = Mathf.Lerp(
            Mathf.Lerp(Grad(ix, iy, iz + 1, x, y, z - 1), Grad(ix + 1, iy, iz + 1, x - 1, y, z - 1), u),
            Mathf.Lerp(Grad(ix, iy + 1, iz + 1, x, y - 1, z - 1), Grad(ix + 1, iy + 1, iz + 1, x - 1, y - 1, z - 1), u), v);
        return Mathf.Lerp(bottom, top, w);
    }

    static float Fade(float t)
    {
        // 6t^5 - 15t^4 + 10t^3 runs 0 to 1 with flat first and second derivatives at both ends, so
        // neighbouring cells join smoothly.
        return t * t * t * (t * (t * 6 - 15) + 10);
    }

    /// <summary>
    /// Dot product of the offset with one of twelve edge gradients, picked by hashing the corner.
    /// </summary>
    static float Grad(int ix, int iy, int iz, float x, float y, float z)
    {
        // Sixteen cases cover the twelve edges; 12 to 15 repeat four of them.
        int h = Hash(ix, iy, iz) & 15;
        float a = h < 8 ? x : y;
        float b = h < 4 ? y : (h == 12 || h == 14 ? x : z);
        return ((h & 1) == 0 ? a : -a) + ((h & 2) == 0 ? b : -b);
    }

    static int Hash(int x, int y, int z)
    {
        unchecked
        {
            int h = x * 73856093 ^ y * 19349663 ^ z * 83492791;
            h ^= h >> 13;
            h *= 0x5bd1e995;
            return h ^ (h >> 15);
        }
    }
}
