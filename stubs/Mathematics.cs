// Stand-in for the Unity engine: the Unity.Mathematics package (float3, quaternion.Euler).
using System;

#pragma warning disable CS8981 // lower-case type names, as the package has them

namespace Unity.Mathematics {
    public struct float3 {
        public float x, y, z;

        public float3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static implicit operator float3(UnityEngine.Vector3 v) => new float3(v.x, v.y, v.z);
        public static implicit operator UnityEngine.Vector3(float3 v) => new UnityEngine.Vector3(v.x, v.y, v.z);

        public override string ToString() => $"float3({x}f, {y}f, {z}f)";
    }

    public static class math {
        // The order in which the axis rotations are applied: ZXY is z first, then x, then y.
        public enum RotationOrder { XYZ, XZY, YXZ, YZX, ZXY, ZYX, Default = ZXY }
    }

    public struct quaternion {
        public float x, y, z, w;

        public quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        // Angles in radians.
        public static quaternion Euler(float3 xyz, math.RotationOrder order = math.RotationOrder.Default) {
            var qx = new UnityEngine.Quaternion(MathF.Sin(xyz.x * 0.5f), 0f, 0f, MathF.Cos(xyz.x * 0.5f));
            var qy = new UnityEngine.Quaternion(0f, MathF.Sin(xyz.y * 0.5f), 0f, MathF.Cos(xyz.y * 0.5f));
            var qz = new UnityEngine.Quaternion(0f, 0f, MathF.Sin(xyz.z * 0.5f), MathF.Cos(xyz.z * 0.5f));
            UnityEngine.Quaternion q;
            switch (order) {
                case math.RotationOrder.XYZ: q = qz * qy * qx; break;
                case math.RotationOrder.XZY: q = qy * qz * qx; break;
                case math.RotationOrder.YXZ: q = qz * qx * qy; break;
                case math.RotationOrder.YZX: q = qx * qz * qy; break;
                case math.RotationOrder.ZYX: q = qx * qy * qz; break;
                default: q = qy * qx * qz; break; // ZXY
            }
            return new quaternion(q.x, q.y, q.z, q.w);
        }

        public static implicit operator UnityEngine.Quaternion(quaternion q) => new UnityEngine.Quaternion(q.x, q.y, q.z, q.w);
    }
}
