// Stand-in for the Unity engine: Camera, Animator, ParticleSystem, Input, the script attributes and
// enums, and TextMeshPro (a Unity package).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Component
    {
        public float orthographicSize = 5;

        // HOST: the fixed screen size that ScreenPointToRay maps from.
        public int pixelWidth = 800, pixelHeight = 600;

        public static Camera main
        {
            get
            {
                foreach (var go in Engine.objects)
                    if (go.activeInHierarchy && go.CompareTag("MainCamera") && go.GetComponent<Camera>() != null)
                        return go.GetComponent<Camera>();
                return null;
            }
        }

        // An orthographic view: the ray starts on the camera's plane and runs along its forward.
        public Ray ScreenPointToRay(Vector3 position)
        {
            // This stub always projects orthographically; a Unity Camera is perspective unless
            // orthographic is set.
            float halfHeight = orthographicSize, halfWidth = orthographicSize * pixelWidth / pixelHeight;
            var offset = new Vector3((position.x / pixelWidth * 2 - 1) * halfWidth, (position.y / pixelHeight * 2 - 1) * halfHeight, 0);
            return new Ray(transform.position + transform.rotation * offset, transform.forward);
        }
    }

    public class Animator : Component
    {
        readonly Dictionary<int, int> integers = new Dictionary<int, int>();

        public static int StringToHash(string name)
        {
            unchecked
            {
                int hash = (int)2166136261;
                foreach (char ch in name) hash = (hash ^ ch) * 16777619;
                return hash;
            }
        }

        public void SetInteger(int id, int value) => integers[id] = value;

        // HOST
        public int GetInteger(int id) => integers.TryGetValue(id, out int value) ? value : 0;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        /// <summary>
        /// Play only sets a flag here, which never clears; Unity's also emits particles.
        /// </summary>
        public void Play() => isPlaying = true;
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), heldLastFrame = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();

        public static Vector3 mousePosition;

        public static bool GetKey(KeyCode key) => held.Contains(key);

        // True in the first frame that a key is held.
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);

        // Mouse buttons are held and pressed as the keys Mouse0, Mouse0 + 1 and so on.
        public static bool GetMouseButton(int button) => held.Contains(KeyCode.Mouse0 + button);

        public static bool GetMouseButtonDown(int button) => down.Contains(KeyCode.Mouse0 + button);

        // HOST
        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed) held.Add(key);
            else held.Remove(key);
        }

        // HOST
        public static void SetMouseButton(int button, bool pressed) => SetKey(KeyCode.Mouse0 + button, pressed);

        internal static void NextFrame()
        {
            down.Clear();
            foreach (var key in held)
                if (!heldLastFrame.Contains(key)) down.Add(key);
            heldLastFrame.Clear();
            heldLastFrame.UnionWith(held);
        }

        internal static void Reset()
        {
            held.Clear();
            heldLastFrame.Clear();
            down.Clear();
            mousePosition = Vector3.zero;
        }
    }

    public enum KeyCode { Space, A, D, S, W, Mouse0 }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    [AttributeUsage(AttributeTargets.Class)]
    public class ExecuteAlways : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public readonly Type[] types;

        public RequireComponent(params Type[] types) => this.types = types;
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute
    {
        /// <summary>
        /// The bounds are dropped here; Unity keeps them for the Inspector slider.
        /// </summary>
        public RangeAttribute(float min, float max) { }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class SpaceAttribute : Attribute
    {
        public SpaceAttribute(float height) { }
    }
}

namespace TMPro
{
    public class TextMeshPro : UnityEngine.Component
    {
        public string text;
    }
}
