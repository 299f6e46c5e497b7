// Stand-in for the Unity engine: meshes, materials, shaders and drawing. Nothing is rendered;
// draw calls and gizmos are recorded for the host to read.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Mesh : Object
    {
        Vector3[] verts = new Vector3[0], norms = new Vector3[0];
        int[] tris = new int[0];

        public Mesh() { name = ""; }

        // Get and set copy the arrays, as Unity does.
        public Vector3[] vertices { get => (Vector3[])verts.Clone(); set => verts = (Vector3[])value.Clone(); }
        public Vector3[] normals { get => (Vector3[])norms.Clone(); set => norms = (Vector3[])value.Clone(); }

        public int[] triangles
        {
            get => (int[])tris.Clone();
            set
            {
                tris = (int[])value.Clone();
                RecalculateBounds();
            }
        }

        public Bounds bounds { get; set; }

        // Empties the vertices, normals and triangles.
        public void Clear() => (verts, norms, tris) = (new Vector3[0], new Vector3[0], new int[0]);

        public void RecalculateBounds()
        {
            var b = new Bounds(verts.Length > 0 ? verts[0] : Vector3.zero, Vector3.zero);
            foreach (var v in verts) b.Encapsulate(v);
            bounds = b;
        }

        // Each triangle a, b, c faces cross(b - a, c - a); a vertex takes the area-weighted sum.
        public void RecalculateNormals()
        {
            norms = new Vector3[verts.Length];
            for (int i = 0; i + 2 < tris.Length; i += 3)
            {
                var face = Vector3.Cross(verts[tris[i + 1]] - verts[tris[i]], verts[tris[i + 2]] - verts[tris[i]]);
                for (int k = 0; k < 3; k++) norms[tris[i + k]] += face;
            }
            for (int i = 0; i < norms.Length; i++) norms[i] = norms[i].normalized;
        }

        internal Mesh Copy() => new Mesh { name = name + " Instance", verts = verts, norms = norms, tris = tris, bounds = bounds };
    }

    public class MeshFilter : Component
    {
        Mesh shared;
        [NonSerialized] bool ownsMesh;

        public Mesh sharedMesh { get => shared; set { shared = value; ownsMesh = false; } }

        // The first get gives this filter its own copy of the shared mesh.
        public Mesh mesh
        {
            get
            {
                if (!ownsMesh) shared = shared == null ? new Mesh() : shared.Copy();
                ownsMesh = true;
                return shared;
            }
            set { shared = value; ownsMesh = true; }
        }
    }

    /// <summary>
    /// Empty here: Unity's MeshRenderer also carries materials, bounds and an enabled flag.
    /// </summary>
    public class MeshRenderer : Component { }

    public class Shader : Object
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        internal static readonly Dictionary<int, object> globals = new Dictionary<int, object>();

        // HOST: the game's shaders are art; this gives a blank placeholder.
        public static Shader Find(string name) => new Shader { name = name };

        public static int PropertyToID(string name)
        {
            // IDs count up from 1 in the order names are first seen, so the first name gives 1 and
            // the second gives 2; in Unity the numbers carry no such order.
            if (!ids.TryGetValue(name, out int id)) ids[name] = id = ids.Count + 1;
            return id;
        }

        public static void SetGlobalInt(int id, int value) => globals[id] = value;
        public static void SetGlobalFloat(int id, float value) => globals[id] = value;
        public static void SetGlobalVector(int id, Vector4 value) => globals[id] = value;
        public static void SetGlobalFloatArray(int id, float[] values) => SetGlobalArray(id, values);
        public static void SetGlobalVectorArray(int id, Vector4[] values) => SetGlobalArray(id, values);

        // As in Unity, the first upload fixes an array's length: a longer one is cut to it, and a
        // shorter one leaves the entries past its end as they were.
        static void SetGlobalArray<T>(int id, T[] values)
        {
            if (globals.TryGetValue(id, out var old) && old is T[] kept) Array.Copy(values, kept, Math.Min(values.Length, kept.Length));
            else globals[id] = values.Clone();
        }

        // HOST: read the globals back.
        public static int GetGlobalInt(int id) => (int)globals[id];
        /// <summary>
        /// A property never set throws KeyNotFoundException here, while Unity gives the default
        /// value.
        /// </summary>
        public static float GetGlobalFloat(int id) => (float)globals[id];
        public static Vector4 GetGlobalVector(int id) => (Vector4)globals[id];
        public static float[] GetGlobalFloatArray(int id) => (float[])globals[id];
        public static Vector4[] GetGlobalVectorArray(int id) => (Vector4[])globals[id];
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader?.name;
        }

        /// <summary>
        /// Read-only here, while Unity lets a material's shader be set.
        /// </summary>
        public Shader shader { get; }
        public bool enableInstancing { get; set; }

        public void SetColor(string name, Color value) => values[name] = value;
        public void SetFloat(string name, float value) => values[name] = value;
        public void SetVector(string name, Vector4 value) => values[name] = value;
        public void SetInt(string name, int value) => values[name] = value;

        // HOST
        public Color GetColor(string name) => (Color)values[name];
        /// <summary>
        /// A name never set throws here, as does reading a value under a different type than it was
        /// set with, while Unity gives a default.
        /// </summary>
        public float GetFloat(string name) => (float)values[name];
        public Vector4 GetVector(string name) => (Vector4)values[name];
        public int GetInt(string name) => (int)values[name];
    }

    public class MaterialPropertyBlock
    {
        readonly Dictionary<string, Vector4[]> arrays = new Dictionary<string, Vector4[]>();

        public void SetVectorArray(string name, Vector4[] values) => arrays[name] = (Vector4[])values.Clone();

        // HOST
        public Vector4[] GetVectorArray(string name) => arrays[name];
    }

    public static class Graphics
    {
        public class DrawCall
        {
            public Mesh mesh;
            public int submeshIndex;
            public Material material;
            public Matrix4x4[] matrices;
            public MaterialPropertyBlock properties;
        }

        // HOST: this frame's calls; the frame loop empties it at the start of each frame.
        public static readonly List<DrawCall> Calls = new List<DrawCall>();

        public static void DrawMeshInstanced(Mesh mesh, int submeshIndex, Material material, Matrix4x4[] matrices, int count, MaterialPropertyBlock properties = null)
        {
            // No count limit is checked and material.enableInstancing is ignored, while Unity
            // refuses more than 1023 instances and needs instancing enabled.
            var drawn = new Matrix4x4[count];
            Array.Copy(matrices, drawn, count);
            Calls.Add(new DrawCall { mesh = mesh, submeshIndex = submeshIndex, material = material, matrices = drawn, properties = properties });
        }
    }

    public static class Gizmos
    {
        public class Call
        {
            public string kind;
            public Vector3[] points;
            public Color color;
            public float radius;
            public Vector3 size;
            public Mesh mesh;
        }

        // HOST: every call, its points carried through matrix; the host reads and clears it.
        public static readonly List<Call> Calls = new List<Call>();

        public static Matrix4x4 matrix = Matrix4x4.identity;
        public static Color color = Color.white;

        static void Record(string kind, Vector3[] points, float radius = 0, Vector3 size = default, Mesh mesh = null)
        {
            for (int i = 0; i < points.Length; i++) points[i] = matrix.MultiplyPoint3x4(points[i]);
            Calls.Add(new Call { kind = kind, points = points, color = color, radius = radius, size = size, mesh = mesh });
        }

        public static void DrawLine(Vector3 from, Vector3 to) => Record("Line", new[] { from, to });
        public static void DrawRay(Vector3 from, Vector3 direction) => Record("Ray", new[] { from, from + direction });
        public static void DrawSphere(Vector3 center, float radius) => Record("Sphere", new[] { center }, radius);
        public static void DrawWireSphere(Vector3 center, float radius) => Record("WireSphere", new[] { center }, radius);
        public static void DrawWireCube(Vector3 center, Vector3 size) => Record("WireCube", new[] { center }, 0, size);
        public static void DrawWireMesh(Mesh mesh) => Record("WireMesh", new Vector3[0], 0, default, mesh);
    }

    public static class Debug
    {
        /// <summary>
        /// Does nothing here; Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }
}

namespace UnityEngine.Rendering
{
    // ShaderManager imports this namespace; nothing in it is called.
    internal static class Placeholder { }
}
