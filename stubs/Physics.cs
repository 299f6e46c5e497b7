// Stand-in for the Unity engine: plain physics. Colliders are world-space boxes; no forces.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool isTrigger;

        // The world-space box around the collider.
        public virtual Bounds bounds => default;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        public override Bounds bounds
        {
            get
            {
                var m = transform.localToWorldMatrix;
                var box = new Bounds(m.MultiplyPoint3x4(center), Vector3.zero);
                for (int i = 0; i < 8; i++)
                {
                    var corner = new Vector3((i & 1) == 0 ? -0.5f : 0.5f, (i & 2) == 0 ? -0.5f : 0.5f, (i & 4) == 0 ? -0.5f : 0.5f);
                    box.Encapsulate(m.MultiplyPoint3x4(center + Vector3.Scale(corner, size)));
                }
                return box;
            }
        }
    }

    public class CharacterController : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;
        public float height = 2f;

        public bool isGrounded { get; private set; }

        /// <summary>
        /// The capsule is treated as an axis-aligned box, twice the radius wide and deep and height
        /// tall, not as Unity's rounded capsule.
        /// </summary>
        public override Bounds bounds => new Bounds(transform.TransformPoint(center),
            Vector3.Scale(transform.lossyScale, new Vector3(radius * 2, height, radius * 2)));

        // Moves along y, then x, then z, each axis stopping at contact with a solid collider.
        public void Move(Vector3 motion)
        {
            isGrounded = false;
            var touched = new List<Collider>();
            // Unlike Unity's Move, this has no step offset, slope limit or sliding along slanted
            // surfaces, and it returns no collision flags; each axis is only shortened against
            // boxes.
            foreach (int axis in new[] { 1, 0, 2 })
            {
                float step = motion[axis];
                if (step == 0) continue;
                var box = bounds;
                Collider blocker = null;
                foreach (var other in Physics.Colliders())
                {
                    if (other.isTrigger || IsOwn(other.transform)) continue;
                    var ob = other.bounds;
                    if (!Physics.Overlaps(box, ob, axis)) continue;
                    float gap = step > 0 ? ob.min[axis] - box.max[axis] : ob.max[axis] - box.min[axis];
                    if (step > 0 ? gap >= -Physics.Skin && gap < step : gap <= Physics.Skin && gap > step)
                    {
                        step = step > 0 ? Mathf.Max(gap, 0) : Mathf.Min(gap, 0);
                        blocker = other;
                    }
                }
                var move = Vector3.zero;
                move[axis] = step;
                transform.position += move;
                if (blocker == null) continue;
                if (axis == 1 && motion.y < 0) isGrounded = true;
                if (!touched.Contains(blocker)) touched.Add(blocker);
            }
            foreach (var other in touched)
            {
                var ob = other.bounds;
                var hit = new ControllerColliderHit
                {
                    controller = this,
                    collider = other,
                    point = Physics.ClosestPoint(ob, bounds.center),
                };
                gameObject.SendMessage("OnControllerColliderHit", hit, SendMessageOptions.DontRequireReceiver);
            }
        }

        bool IsOwn(Transform t) => t == null ? false : t == transform || IsOwn(t.parent);
    }

    /// <summary>
    /// Only controller, collider and point are filled here; Unity's hit also gives normal,
    /// moveDirection and moveLength.
    /// </summary>
    public class ControllerColliderHit
    {
        public CharacterController controller;
        public Collider collider;
        public Vector3 point;
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider;
        public Transform transform => collider.transform;
    }

    public static class Physics
    {
        internal const float Skin = 1e-4f;
        internal static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        internal static List<Collider> Colliders()
        {
            var all = new List<Collider>();
            foreach (var go in Engine.objects)
                if (go.activeInHierarchy)
                    foreach (var c in go.components)
                        if (c is Collider col) all.Add(col);
            return all;
        }

        // True when the boxes overlap by more than the skin on every axis but the one skipped.
        internal static bool Overlaps(Bounds a, Bounds b, int skipAxis = -1)
        {
            for (int i = 0; i < 3; i++)
                if (i != skipAxis && (a.max[i] - b.min[i] <= Skin || b.max[i] - a.min[i] <= Skin)) return false;
            return true;
        }

        // The point of the box nearest to point; point itself when it is inside.
        internal static Vector3 ClosestPoint(Bounds b, Vector3 point) => Vector3.Max(b.min, Vector3.Min(b.max, point));

        public static bool Raycast(Ray ray) => RaycastAll(ray.origin, ray.direction, Mathf.Infinity).Length > 0;

        // A ray that starts inside a box does not hit it; triggers are hit too.
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance)
        {
            direction = direction.normalized;
            var hits = new List<RaycastHit>();
            foreach (var c in Colliders())
            {
                var b = c.bounds;
                float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
                int enterAxis = -1;
                for (int i = 0; i < 3 && enter <= exit; i++)
                {
                    if (Mathf.Abs(direction[i]) < 1e-8f)
                    {
                        if (origin[i] < b.min[i] || origin[i] > b.max[i]) exit = float.NegativeInfinity;
                        continue;
                    }
                    float t1 = (b.min[i] - origin[i]) / direction[i], t2 = (b.max[i] - origin[i]) / direction[i];
                    if (t1 > t2) (t1, t2) = (t2, t1);
                    if (t1 > enter) { enter = t1; enterAxis = i; }
                    if (t2 < exit) exit = t2;
                }
                if (enterAxis < 0 || enter > exit || enter < 0 || enter > maxDistance) continue;
                var normal = Vector3.zero;
                normal[enterAxis] = direction[enterAxis] > 0 ? -1 : 1;
                hits.Add(new RaycastHit { point = origin + direction * enter, normal = normal, distance = enter, collider = c });
            }
            return hits.ToArray();
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius)
        {
            // Distance is measured to each collider's world box, not to its true shape as in
            // Unity.
            return Colliders().FindAll(c => Vector3.Distance(position, ClosestPoint(c.bounds, position)) <= radius).ToArray();
        }

        // After each frame's Updates: each trigger against every other collider.
        internal static void CheckTriggers()
        {
            var all = Colliders();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider a = all[i], b = all[j];
                    // Unlike Unity, no Rigidbody is needed on either side for trigger messages,
                    // and no OnTriggerStay is ever sent.
                    if ((a.isTrigger || b.isTrigger) && a.gameObject != b.gameObject && Overlaps(a.bounds, b.bounds))
                        now.Add(a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a));
                }
            foreach (var (a, b) in now)
                if (!touching.Contains((a, b))) Message("OnTriggerEnter", a, b);
            foreach (var (a, b) in touching)
                if (!now.Contains((a, b)) && a != null && b != null) Message("OnTriggerExit", a, b);
            touching = now;
        }

        static void Message(string name, Collider a, Collider b)
        {
            a.gameObject.SendMessage(name, b, SendMessageOptions.DontRequireReceiver);
            b.gameObject.SendMessage(name, a, SendMessageOptions.DontRequireReceiver);
        }
    }
}
