// Stand-in for the Unity engine: the Unity.Mathematics package (float3, quaternion.Euler).
namespace Unity.Mathematics
{
    public struct float3
    {
        public float x, y, z;

        public static implicit operator float3(UnityEngine.Vector3 v) => new float3 { x = v.x, y = v.y, z = v.z };
    }

    public static class math
    {
        // The order in which the axis rotations are applied: ZXY is z first, then x, then y.
        public enum RotationOrder { XYZ, XZY, YXZ, YZX, ZXY, ZYX, Default = ZXY }
    }

    public struct quaternion
    {
        UnityEngine.Quaternion value;

        // Angles in radians.
        public static quaternion Euler(float3 xyz, math.RotationOrder order = math.RotationOrder.Default)
        {
            const float toDegrees = UnityEngine.Mathf.Rad2Deg;
            var qx = UnityEngine.Quaternion.AngleAxis(xyz.x * toDegrees, UnityEngine.Vector3.right);
            var qy = UnityEngine.Quaternion.AngleAxis(xyz.y * toDegrees, UnityEngine.Vector3.up);
            var qz = UnityEngine.Quaternion.AngleAxis(xyz.z * toDegrees, UnityEngine.Vector3.forward);
            switch (order)
            {
                case math.RotationOrder.XYZ: return new quaternion { value = qz * qy * qx };
                case math.RotationOrder.XZY: return new quaternion { value = qy * qz * qx };
                case math.RotationOrder.YXZ: return new quaternion { value = qz * qx * qy };
                case math.RotationOrder.YZX: return new quaternion { value = qx * qz * qy };
                case math.RotationOrder.ZYX: return new quaternion { value = qx * qy * qz };
                default: return new quaternion { value = qy * qx * qz };
            }
        }

        public static implicit operator UnityEngine.Quaternion(quaternion q) => q.value;
    }
}
