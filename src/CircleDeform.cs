using UnityEngine;

/// <summary>
/// Edit-mode deformer that bends a mesh around a circle according to vertex x.
/// </summary>
[ExecuteInEditMode]
[RequireComponent(typeof(MeshFilter))] // require it to be added
public class CircleDeform : MonoBehaviour
{
    public float Amount;
    public float Radius;
    public bool LiveUpdate;
    
    Mesh mesh;
    Vector3[] originalVertices, vertices, normals;
    float radiusLimit;
    
    void Start()
    {
        // The mesh property gives a per-object copy, so the shared asset stays unchanged.
        mesh = GetComponent<MeshFilter>().mesh; // get access to the mesh
        originalVertices = mesh.vertices; // keep a original unmodified copy of the vertices
        radiusLimit = mesh.bounds.size.z/2; // the unbent depth, so live updates cannot grow Radius

        Deform(); // run the deform for the first time

    }

    void Update()
    {
        if (LiveUpdate) Deform();
    }

    void Deform()
    {
        vertices = mesh.vertices; 
        normals = mesh.normals;

        // Radius is held at no less than half the mesh depth, so the bend cannot fold through
        // itself.
        if (Radius < radiusLimit) Radius = radiusLimit;

        for (int i = 0; i < vertices.Length; i++)
        {
            DeformVertex(i);
        }

        mesh.vertices = vertices;
        mesh.normals = normals;
        mesh.RecalculateBounds(); // tell mesh filter where its vertices are
        // Recalculated normals overwrite the ones assigned above.
        mesh.RecalculateNormals(); // may need to recalc bounds/normals etc
    }

    /// <summary>
    /// Always reads the original vertices, so repeated deforms never pile up.
    /// </summary>
    void DeformVertex(int i)
    {
        Vector3 ov = originalVertices[i];
        Vector3 ovMid = new Vector3(ov.x, 0, 0);
        Vector3 relPos = ov - ovMid;

        // Amount is a percentage of one full turn per unit x; 25 at x 1 gives 90 degrees.
        float theta = (Amount / 100) * ovMid.x * Mathf.PI * 2f;
        Vector3 rotatedPos = Quaternion.AngleAxis(theta * Mathf.Rad2Deg, Vector3.up) * relPos;
        
        Vector3 v;
        v.x = Mathf.Sin(theta) * Radius + rotatedPos.x;
        v.y = ov.y;
        v.z = Mathf.Cos(theta) * Radius + rotatedPos.z;
        
        vertices[i] = v;
    }
}
