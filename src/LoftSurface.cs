/*
 * Builds a closed tube mesh around the BezierCurve on the same object, between LoftStart and
 * LoftEnd: a ring of Sides vertices at each segment boundary, quads between rings and a fan cap at
 * each end. Setup allocates the vertex, normal and index arrays for the current Sides and curve
 * Segments. Generate fills the vertices, then the triangles, then hands the mesh to the
 * MeshFilter. The arrays are sized only in Setup, so changes to Sides or Segments reach the mesh
 * once Setup runs again, as it does on enable and on each selected gizmo redraw.
 */
using System;
using UnityEngine;

[ExecuteAlways]
[RequireComponent(typeof(BezierCurve), typeof(MeshFilter), typeof(MeshRenderer))]
public class LoftSurface : MonoBehaviour {
    [Header("Base Geometry")]
    public float BaseRadius = 1.0f;

    [Range(3, 10)]
    public int Sides = 6;

    [Range(0, 1f)]
    public float LoftEnd = 1.0f;

    public float TipRadius;

    [Header("Layout")]
    [Range(0f, 1f)]
    public float LoftStart = 0.0f;

    [Range(0, 10f)]
    public float Twist;

    [Space(10)]
    [Header("Other")]
    public bool DrawWireframe = false;
    public bool DrawNormals = false;

    BezierCurve bezierCurve;
    MeshFilter meshFilter;
    Vector3[] vertices;
    Vector3[] normals;
    int[] triangles;
    Mesh mesh;



    private void Awake() {
        Setup();
    }

    void Start() {
        Generate();
    }

    private void Update() {
        Generate();
    }

    private void Setup() {
        // Setup runs again on each gizmo redraw, so the mesh from the last call is destroyed first.
        if (mesh != null) DestroyImmediate(mesh);
        mesh = new Mesh();
        mesh.name = "Lofted Surface";
        bezierCurve = GetComponent<BezierCurve>();
        meshFilter = GetComponent<MeshFilter>();

        int segments = bezierCurve.Segments;
        // One ring per segment boundary plus two cap centres: Sides 6 with 4 segments gives 6 × 5
        // + 2 = 32 vertices.
        int vertexCount = Sides * (segments + 1) + 2;
        vertices = new Vector3[vertexCount];
        normals = new Vector3[vertexCount];

        int quadCount = Sides * bezierCurve.Segments;
        int capTris = Sides * 2;
        triangles = new int[quadCount * 6 + capTris * 3];

    }

    void Generate() {
        try {
            GenerateVertices();
            GenerateTriangles();
        } catch (IndexOutOfRangeException) { return; }

        mesh.RecalculateBounds();
        mesh.RecalculateNormals();
        meshFilter.mesh = mesh;
    }

    void GenerateVertices() {
        int segments = bezierCurve.Segments;
        int v = 0;

        for (int seg = 0; seg <= segments; seg++) {
            // ( 0.0 --> 1.0 )
            float t = (float)seg / segments;
            // The ring's 0..1 position is mapped into the LoftStart..LoftEnd stretch of the curve,
            // and radius and twist below use this mapped t. With BaseRadius 1, TipRadius 0 and a
            // mapped t of 0.2, the ring radius is 0.8.
            t = HelperFunctions.Remap(t, 0f, 1f, LoftStart, LoftEnd);

            // Where on the spline are we?
            Vector3 pointOnCurve = bezierCurve.PositionAt(t);

            // Which way is from along our spline?
            Vector3 tangent = bezierCurve.TangentAt(t);

            // What radius should we have?
            float radius = Mathf.Lerp(BaseRadius, TipRadius, t);

            // How twisty do we want to be?
            float twistAngle = Mathf.Lerp(0f, Twist * 360f, t);

            for (int side = 0; side < Sides; side++) {
                Vector3 vertexPosition = pointOnCurve;

                // Angle around the spline
                float radians = 2f * Mathf.PI * ((float)side / Sides);

                // Vector that points from the bezier spline outwards towards the vertex
                Vector3 offset = new Vector3(Mathf.Sin(radians), 0f, Mathf.Cos(radians));

                // The ring is laid out in the XZ plane around +Y and turned about Y by the twist,
                // then rotated so +Y follows the tangent. With Sides 6 the vertices start at 0°,
                // 60° and so on up to 300°.
                Quaternion rot = Quaternion.FromToRotation(Vector3.up, tangent);
                Quaternion twistEffect = Quaternion.AngleAxis(twistAngle, Vector3.up);

                Vector3 rotOffset = rot * twistEffect * offset;
                vertexPosition += rotOffset * radius;

                vertices[v++] = vertexPosition;
            }
        }
        
        // The two cap centres come last: index Length-2 at LoftEnd is used by the first cap in
        // GenerateTriangles, and Length-1 at LoftStart by the second.
        vertices[v++] = bezierCurve.PositionAt(LoftEnd);
        vertices[v++] = bezierCurve.PositionAt(LoftStart);

        mesh.vertices = vertices;
        mesh.normals = normals;
    }

    void GenerateTriangles() {
        int segments = bezierCurve.Segments;

        int t = 0;
        int v0 = 0;
        for (int seg = 0; seg < segments; seg++) {

            // walk around the sides generating two triangles for each (quad)
            for (int side = 0; side < Sides - 1; side++) {
                // A quad pairs a vertex and its neighbour with the same two one ring further on
                // (+Sides). The wrap quad after this loop pairs the ring's last vertex with its
                // first (v0 - Sides + 1), and v0 then lands on the next ring's index 0.
                t = SetQuad(t, v0, v0 + 1, v0 + Sides, v0 + Sides + 1);
                v0 += 1;
            }

            // We need another one at the end to wrap around to the beginning vertices
            t = SetQuad(t, v0, v0 - Sides + 1, v0 + Sides, v0 + 1);
            v0 += 1;
        }

        // BOT CAP
        int bottomCapCenterIndex = vertices.Length - 2;
        // First vertex of the last ring. The first triangle of this fan closes the gap between
        // that ring's last and first vertices around the LoftEnd centre.
        int bottomCapBaseOffset = bottomCapCenterIndex - Sides;
        t = SetTri(t, bottomCapCenterIndex - 1, bottomCapBaseOffset, bottomCapCenterIndex);
        for (int i = 0; i < Sides - 1; i++) {
            t = SetTri(t, bottomCapBaseOffset + 1, bottomCapCenterIndex, bottomCapBaseOffset);
            bottomCapBaseOffset += 1;
        }

        // TOP CAP
        int topCapCenterIndex = vertices.Length - 1;
        v0 = 0;
        for (int i = 0; i < Sides - 1; i++) {
            t = SetTri(t, v0, topCapCenterIndex, v0 + 1);
            v0 += 1;
        }

        t = SetTri(t, v0, topCapCenterIndex, 0);

        mesh.triangles = triangles;
    }

    /// <summary>
    /// Fills six indices from i with triangles (v00, v01, v10) and (v10, v01, v11), and returns the
    /// next free index.
    /// </summary>
    int SetQuad(int i, int v00, int v01, int v10, int v11) {
        triangles[i] = v00;
        triangles[i + 1] = triangles[i + 4] = v01;
        triangles[i + 2] = triangles[i + 3] = v10;
        triangles[i + 5] = v11;
        return i + 6;
    }

    int SetTri(int i, int v0, int v1, int v2) {
        triangles[i] = v0;
        triangles[i + 1] = v1;
        triangles[i + 2] = v2;
        return i + 3;
    }

    void OnDrawGizmosSelected() {
        // Re-sizes the arrays on every redraw while selected, so edits to Sides or curve Segments
        // show up, then regenerates through Update.
        Setup();
        Update();

        Gizmos.matrix = transform.localToWorldMatrix;

        if (DrawWireframe) {
            Gizmos.color = Color.white;
            Gizmos.DrawWireMesh(mesh);

            // Draw Vertices
            for (int i = 0; i < vertices.Length; i++) {
                Gizmos.DrawSphere(vertices[i], 0.005f);
            }
        }

        // Draw Normals
        if (DrawNormals) {
            for (int i = 0; i < vertices.Length; i++) {
                float normalSize = 0.5f;
                Vector3 normalDir = mesh.normals[i];
                Gizmos.color = new Color(Mathf.Abs(normalDir.x), Mathf.Abs(normalDir.y), Mathf.Abs(normalDir.z), 1f);
                Gizmos.DrawRay(mesh.vertices[i], normalDir * normalSize);
            }
        }
    }

    private void OnEnable() {
        Setup();
    }

    private void OnDisable() {
        DestroyImmediate(mesh);
    }
}
