// Stand-in for the Unity engine: Object, the base of everything the engine owns, with Instantiate and DestroyImmediate.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int lastId;
        readonly int id = ++lastId;
        internal bool destroyed;

        public virtual string name { get; set; }

        public int GetInstanceID() => id;

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;

        public override int GetHashCode() => id;

        public static T Instantiate<T>(T original) where T : Object => Clone(original, t => { });

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            Clone(original, t => t.SetPositionAndRotation(position, rotation));

        public static T Instantiate<T>(T original, Transform parent) where T : Object =>
            Clone(original, t => t.SetParent(parent, false));

        public static void DestroyImmediate(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go)
            {
                var all = go.Hierarchy();
                go.transform.parent?.children.Remove(go.transform);
                foreach (var g in all)
                {
                    g.destroyed = true;
                    foreach (var c in g.components) c.destroyed = true;
                    Engine.Refresh(g);
                    Engine.objects.Remove(g);
                }
            }
            else if (obj is Component c)
            {
                c.destroyed = true;
                Engine.Refresh(c.gameObject);
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        // Clones the whole GameObject, copies the serialized (public) fields and points references
        // into the original hierarchy at their twins in the clone; then wakes the clone.
        static T Clone<T>(T original, Action<Transform> place) where T : Object
        {
            var source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var twins = new Dictionary<Object, Object>();
            var copy = CopyTree(source, twins);
            copy.name = source.name + "(Clone)";
            // The clone's root is made active here whatever the original's state, unlike Unity,
            // where a clone of an inactive GameObject stays inactive.
            copy.active = true;
            place(copy.transform);
            foreach (var pair in twins)
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, twins);
            Engine.Refresh(copy);
            return (T)twins[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> twins)
        {
            var copy = new GameObject(source.name) { tag = source.tag, active = source.active };
            twins[source] = copy;
            twins[source.transform] = copy.transform;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            foreach (var c in source.components)
            {
                if (c is Transform) continue;
                var twin = (Component)Activator.CreateInstance(c.GetType(), true);
                twin.gameObject = copy;
                copy.components.Add(twin);
                twins[c] = twin;
            }
            foreach (var child in source.transform.children)
                CopyTree(child.gameObject, twins).transform.SetParent(copy.transform, false);
            return copy;
        }

        // Scripts keep their public fields; the engine's own components keep all their state.
        static void CopyFields(Component from, Component to, Dictionary<Object, Object> twins)
        {
            for (var t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
            {
                bool engineType = t.Assembly == typeof(Object).Assembly;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Script fields that are not public are never copied, even those marked
                    // SerializeField, which Unity does copy; they keep the values the twin's
                    // constructor gave them.
                    if (f.IsInitOnly || f.IsNotSerialized || !(engineType || f.IsPublic)) continue;
                    f.SetValue(to, Twin(f.GetValue(from), twins));
                }
            }
        }

        static object Twin(object value, Dictionary<Object, Object> twins)
        {
            if (value is Object o && twins.TryGetValue(o, out var twin)) return twin;
            if (value is Array array)
            {
                var copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Twin(copy.GetValue(i), twins), i);
                return copy;
            }
            // Lists and other reference values that are not engine objects are shared between
            // original and clone here, while Unity serializes such fields and gives the clone its
            // own copy.
            return value;
        }
    }
}
