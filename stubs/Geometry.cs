// Stand-in for the Unity engine: Bounds, Ray, Plane (real math).
using System;
using System.Globalization;

namespace UnityEngine {
    public struct Bounds {
        Vector3 m_center, m_extents;

        public Bounds(Vector3 center, Vector3 size) { m_center = center; m_extents = size * 0.5f; }

        public Vector3 center { get => m_center; set => m_center = value; }
        public Vector3 size { get => m_extents * 2f; set => m_extents = value * 0.5f; }
        public Vector3 extents { get => m_extents; set => m_extents = value; }
        public Vector3 min => m_center - m_extents;
        public Vector3 max => m_center + m_extents;

        public void SetMinMax(Vector3 min, Vector3 max) {
            m_extents = (max - min) * 0.5f;
            m_center = min + m_extents;
        }

        public void Encapsulate(Vector3 point) => SetMinMax(Vector3.Min(min, point), Vector3.Max(max, point));

        public static bool operator ==(Bounds a, Bounds b) => a.m_center == b.m_center && a.m_extents == b.m_extents;
        public static bool operator !=(Bounds a, Bounds b) => !(a == b);

        public override bool Equals(object obj) => obj is Bounds o && m_center.Equals(o.m_center) && m_extents.Equals(o.m_extents);
        public override int GetHashCode() => HashCode.Combine(m_center, m_extents);
        public override string ToString() => $"Center: {m_center}, Extents: {m_extents}";
    }

    public struct Ray {
        Vector3 m_origin, m_direction;

        public Ray(Vector3 origin, Vector3 direction) { m_origin = origin; m_direction = direction.normalized; }

        public Vector3 origin { get => m_origin; set => m_origin = value; }
        public Vector3 direction { get => m_direction; set => m_direction = value.normalized; }

        public Vector3 GetPoint(float distance) => m_origin + m_direction * distance;

        public override string ToString() => $"Origin: {m_origin}, Dir: {m_direction}";
    }

    public struct Plane {
        Vector3 m_normal;
        float m_distance;

        // The plane holds the points p with Dot(normal, p) + distance == 0.
        public Plane(Vector3 inNormal, Vector3 inPoint) {
            m_normal = Vector3.Normalize(inNormal);
            m_distance = -Vector3.Dot(m_normal, inPoint);
        }

        public Vector3 normal { get => m_normal; set => m_normal = value; }
        public float distance { get => m_distance; set => m_distance = value; }

        // enter: distance along the ray to the plane (negative when the plane is behind the ray).
        public bool Raycast(Ray ray, out float enter) {
            float along = Vector3.Dot(ray.direction, m_normal);
            if (MathF.Abs(along) < 1e-6f) { enter = 0f; return false; }
            enter = -(Vector3.Dot(ray.origin, m_normal) + m_distance) / along;
            return enter > 0f;
        }

        public override string ToString() =>
            string.Format(CultureInfo.InvariantCulture, "(normal:{0}, distance:{1:F2})", m_normal, m_distance);
    }
}
