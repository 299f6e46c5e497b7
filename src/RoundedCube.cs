/*
 * Generates a box mesh of Size with a grid density set per axis and corners rounded over Roundness
 * grid cells, centred on the object's origin. Generate clamps the inspector settings and lays out
 * vertices as stacked rings around the sides, followed by the inner grids of the top and bottom
 * faces. It then stitches quads in that same index order and shifts everything by half of Size.
 * Normals are set per vertex during rounding and kept, not recalculated. BushCollision copies Size
 * onto its box collider during gizmo drawing.
 */
using UnityEngine;

[ExecuteAlways]
[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
public class RoundedCube : MonoBehaviour
{
    [Header("Base Geometry")]
    public Vector3 Size = new Vector3(1f, 1f, 1f);
    public Vector3Int Subdivisions = new Vector3Int(1,1,1);

    [Range(0, 10)]
    public int Roundness;

    /// <summary>
    /// Grid cell counts per axis, one more than the inspector Subdivisions. Vertex grid coordinates
    /// run from 0 to this count on each axis.
    /// </summary>
    Vector3Int subdivisions;
    Vector3[] vertices;
    Vector3[] normals;
    Mesh mesh;

    [Space(10)]
    [Header("Other")]
    public bool DrawWireframe = false;
    public bool DrawNormals = false;


    void Awake() {
        SetupMesh();
    }

    void Start() {
        Generate();
    }

    public void ForceUpdate() {
        Generate();
    }

    private void SetupMesh() {
        // Awake and OnEnable both set up a mesh, so the one from Awake is destroyed first.
        if (mesh != null) DestroyImmediate(mesh);
        mesh = new Mesh();
        GetComponent<MeshFilter>().mesh = mesh;
        mesh.name = "Procedural Bush";
    }

    // Create
    void Generate() {
        Subdivisions.x = Mathf.Max(Subdivisions.x, 1);
        Subdivisions.y = Mathf.Max(Subdivisions.y, 1);
        Subdivisions.z = Mathf.Max(Subdivisions.z, 1);

        subdivisions = new Vector3Int(Subdivisions.x + 1, Subdivisions.y + 1, Subdivisions.z + 1);

        // Roundness may not exceed half the smallest Subdivisions value, using integer division:
        // Subdivisions (4, 6, 5) allows 0..2, and (1, 1, 1) forces 0.
        Roundness = Mathf.Clamp(Roundness, 0, Mathf.Max(Mathf.Min(Subdivisions.x, Subdivisions.y, Subdivisions.z) / 2));

        GenerateVertices();
        GenerateTriangles();
        CenterMesh();
    }

    // Move center to the middle of the cube
    private void CenterMesh() {
        for (int i = 0; i < vertices.Length; i++) {
            vertices[i].x -= Size.x / 2f;
            vertices[i].y -= Size.y / 2f;
            vertices[i].z -= Size.z / 2f;
        }
        mesh.vertices = vertices;
        mesh.RecalculateBounds();
    }

    /* 
     * Vertices can be divided into three groups:
     * - Corners, with a single vertex.
     * - Edges, with one or more vertices depending on subdivision amount.
     * - Faces, with inner vertices depending on subdivision amount. 
     */

    void GenerateVertices() {
        int cornerVertices = 8;
        int edgeVertices = (subdivisions.x + subdivisions.y + subdivisions.z - 3) * 4;
        int faceVertices = (subdivisions.x - 1) * (subdivisions.y - 1) + (subdivisions.x - 1) * (subdivisions.z - 1) + (subdivisions.y - 1) * (subdivisions.z - 1);

        // Opposite faces share the same inner grid size, hence faceVertices twice. With
        // subdivisions (2, 2, 2) this gives 8 corners, 12 edge vertices and 2 × 3 face vertices,
        // 26 in all.
        vertices = new Vector3[cornerVertices + edgeVertices + faceVertices * 2];
        normals = new Vector3[vertices.Length];

        int v = 0;
        // Each y level adds one ring of 2 × (subdivisions.x + subdivisions.z) vertices. The ring
        // walks the z=0 edge in +x, the far x edge in +z, the far z edge in -x and the x=0 edge
        // back in -z, without repeating its starting corner.
        for (int y = 0; y <= subdivisions.y; ++y) {
            for (int x = 0; x <= subdivisions.x; ++x) {
                SetVertex(v++, x, y, 0);
            }
            for (int z = 1; z <= subdivisions.z; ++z) {
                SetVertex(v++, subdivisions.x, y, z);
            }
            for (int x = subdivisions.x - 1; x >= 0; --x) {
                SetVertex(v++, x, y, subdivisions.z);
            }
            for (int z = subdivisions.z - 1; z > 0; --z) {
                SetVertex(v++, 0, y, z);
            }
        }
        // The top face's inner grid follows all the rings, row by row in z, then comes the bottom
        // face's grid. The face triangle methods depend on this order.
        for (int z = 1; z < subdivisions.z; ++z) {
            for (int x = 1; x < subdivisions.x; ++x) {
                SetVertex(v++, x, subdivisions.y, z);
            }
        }
        for (int z = 1; z < subdivisions.z; ++z) {
            for (int x = 1; x < subdivisions.x; ++x) {
                SetVertex(v++, x, 0, z);
            }
        }
        // Cleared first, so the old triangles never point past a smaller vertex array.
        mesh.Clear();
        mesh.vertices = vertices;
        mesh.normals = normals;
    }

    void SetVertex(int i, float x, float y, float z) {
        Vector3 inner, outer;
        vertices[i] = outer = VertexPosition(x, y, z);

        inner = outer;

        // Rounding radius per axis, Roundness cells long. Vertices within that many cells of a
        // side get an inner point pulled in to this distance from the side.
        Vector3 roundingOffset = new Vector3(Size.x / subdivisions.x, Size.y / subdivisions.y, Size.z / subdivisions.z) * Roundness;

        if (x < Roundness) {
            inner.x = roundingOffset.x;
        } else if (x > subdivisions.x - Roundness) {
            inner.x = Size.x - roundingOffset.x;
        }
        if (y < Roundness) {
            inner.y = roundingOffset.y;
        } else if (y > subdivisions.y - Roundness) {
            inner.y = Size.y - roundingOffset.y;
        }
        if (z < Roundness) {
            inner.z = roundingOffset.z;
        } else if (z > subdivisions.z - Roundness) {
            inner.z = Size.z - roundingOffset.z;
        }

        // With no rounding the normal points out from the cube centre, and roundingOffset is zero,
        // so the vertex stays put.
        if (Roundness == 0) {
            normals[i] = (vertices[i] - new Vector3(Size.x / 2, Size.y / 2, Size.z / 2)).normalized;
        } else {
            normals[i] = (vertices[i] - inner).normalized;
        }

        // Puts the vertex on an ellipsoid of radii roundingOffset around inner. Example: Size 1,
        // subdivisions 4 and Roundness 1 give an offset of 0.25, and corner (0, 0, 0) gets inner
        // (0.25, 0.25, 0.25) and a normal near -0.577 per axis, ending at about (0.106, 0.106,
        // 0.106).
        vertices[i] = new Vector3(inner.x + normals[i].x * roundingOffset.x,
                                   inner.y + normals[i].y * roundingOffset.y,
                                   inner.z + normals[i].z * roundingOffset.z);
    }

    Vector3 VertexPosition(float x, float y, float z) {
        return new Vector3((x / subdivisions.x) * Size.x,
                            (y / subdivisions.y) * Size.y,
                            (z / subdivisions.z) * Size.z);
    }

    void GenerateTriangles() {
        int[] triangles = new int[2 * (subdivisions.x * subdivisions.y + subdivisions.x * subdivisions.z + subdivisions.y * subdivisions.z) * 6];

        // Vertices per ring. The quad after the inner loop joins the ring's last vertex to its
        // first, and the header's v++ then moves v onto the next ring.
        int ring = 2 * (subdivisions.x + subdivisions.z);
        int t = 0, v = 0;

        for (int y = 0; y < subdivisions.y; y++, v++) {
            for (int q = 0; q < ring - 1; q++, v++) {
                t = SetQuad(triangles, t, v, v + 1, v + ring, v + ring + 1);
            }
            t = SetQuad(triangles, t, v, v - ring + 1, v + ring, v + 1);
        }
        t = GenerateTopFaceTriangles(triangles, t, ring);
        t = GenerateBottomFaceTriangles(triangles, t, ring);
        mesh.triangles = triangles;
    }

    int GenerateTopFaceTriangles(int[] triangles, int t, int ringSize) {
        // Starts at the first vertex of the top ring. The rows run in order: one row against the
        // ring's first edge, then middle rows between the ring's two sides (vMin counting down,
        // vMax up) around the inner grid at vMid, then a last row against the far edge, read
        // backwards through vTop.
        int v = ringSize * subdivisions.y;
        for (int x = 0; x < subdivisions.x - 1; x++, v++) {
            t = SetQuad(triangles, t, v, v + 1, v + ringSize - 1, v + ringSize);
        }
        t = SetQuad(triangles, t, v, v + 1, v + ringSize - 1, v + 2);

        int vMin = ringSize * (subdivisions.y + 1) - 1;
        int vMid = vMin + 1;
        int vMax = v + 2;

        for (int z = 1; z < subdivisions.z - 1; z++, vMin--, vMid++, vMax++) {
            t = SetQuad(triangles, t, vMin, vMid, vMin - 1, vMid + subdivisions.x - 1);
            for (int x = 1; x < subdivisions.x - 1; x++, vMid++) {
                t = SetQuad(
                    triangles, t,
                    vMid, vMid + 1, vMid + subdivisions.x - 1, vMid + subdivisions.x);
            }
            t = SetQuad(triangles, t, vMid, vMax, vMid + subdivisions.x - 1, vMax + 1);
        }

        int vTop = vMin - 2;
        t = SetQuad(triangles, t, vMin, vMid, vTop + 1, vTop);
        for (int x = 1; x < subdivisions.x - 1; x++, vTop--, vMid++) {
            t = SetQuad(triangles, t, vMid, vMid + 1, vTop, vTop - 1);
        }
        t = SetQuad(triangles, t, vMid, vTop - 2, vTop, vTop - 1);

        return t;
    }

    int GenerateBottomFaceTriangles(int[] triangles, int t, int ringSize) {
        int v = 1;
        // First bottom inner-grid vertex, among the last (subdivisions.x - 1) × (subdivisions.z -
        // 1) entries. These rows use ring 0, at indices 0..ringSize-1, in place of the top ring.
        int vMid = vertices.Length - (subdivisions.x - 1) * (subdivisions.z - 1);
        t = SetQuad(triangles, t, ringSize - 1, vMid, 0, 1);
        for (int x = 1; x < subdivisions.x - 1; x++, v++, vMid++) {
            t = SetQuad(triangles, t, vMid, vMid + 1, v, v + 1);
        }
        t = SetQuad(triangles, t, vMid, v + 2, v, v + 1);

        int vMin = ringSize - 2;
        vMid -= subdivisions.x - 2;
        int vMax = v + 2;
        for (int z = 1; z < subdivisions.z - 1; z++, vMin--, vMid++, vMax++) {
            t = SetQuad(triangles, t, vMin, vMid + subdivisions.x - 1, vMin + 1, vMid);
            for (int x = 1; x < subdivisions.x - 1; x++, vMid++) {
                t = SetQuad(triangles, t, vMid + subdivisions.x - 1, vMid + subdivisions.x, vMid, vMid + 1);
            }
            t = SetQuad(triangles, t, vMid + subdivisions.x - 1, vMax + 1, vMid, vMax);
        }

        int vTop = vMin - 1;
        t = SetQuad(triangles, t, vTop + 1, vTop, vTop + 2, vMid);
        for (int x = 1; x < subdivisions.x - 1; x++, vTop--, vMid++) {
            t = SetQuad(triangles, t, vTop, vTop - 1, vMid, vMid + 1);
        }
        t = SetQuad(triangles, t, vTop, vTop - 1, vMid, vTop - 2);
        return t;
    }


    /// <summary>
    /// Writes triangles (v00, v01, v10) and (v10, v01, v11), so the third argument comes second:
    /// SetQuad(t, 0, 1, 8, 9) yields (0, 8, 1) and (1, 8, 9). The SetQuad in LoftSurface takes its
    /// corners in a different order.
    /// </summary>
    static int SetQuad(int[] triangles, int i, int v00, int v10, int v01, int v11) {
        triangles[i] = v00;
        triangles[i + 1] = triangles[i + 4] = v01;
        triangles[i + 2] = triangles[i + 3] = v10;
        triangles[i + 5] = v11;
        return i + 6;
    }

    private void OnDrawGizmos() {
        Gizmos.matrix = transform.localToWorldMatrix;

        if (DrawWireframe) {
            Gizmos.color = Color.white;
            Gizmos.DrawWireMesh(mesh);
        }

        if (DrawNormals) {
            for (int i = 0; i < vertices.Length; i++) {
                float normalSize = 0.5f;
                Vector3 normalDir = mesh.normals[i];
                Gizmos.color = new Color(Mathf.Abs(normalDir.x), Mathf.Abs(normalDir.y), Mathf.Abs(normalDir.z), 1f);
                Gizmos.DrawRay(mesh.vertices[i], normalDir * normalSize);
            }
        }
    }

    private void OnDrawGizmosSelected() {
        Generate();
    }

    private void OnEnable() {
        SetupMesh();
        Generate();
    }

    private void OnDisable() {
        DestroyImmediate(mesh);
    }
}
