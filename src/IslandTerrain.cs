/*
 * Pushes this object's mesh vertices back along local -Z by a Perlin noise height that fades
 * toward the island's edge, then blends the result with the original shape by Mix. Start copies
 * the original vertices once and measures the radius from them. Every UpdateMesh rebuilds
 * displacedVertices from those untouched originals, so repeated updates never pile up, and with
 * LiveUpdate on the whole mesh is redone each frame.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
public class IslandTerrain : MonoBehaviour {

    [Range(0f, 1f)]
    public float Mix;

    public float Cutoff = -0.1f;
    public float NoiseScale = 1.0f;
    public float DeformFalloff = 0.5f;
    public float DeformStrength = 0.5f;
    public bool LiveUpdate = false;

    Mesh mesh;
    Vector3[] originalVertices;
    Vector3[] displacedVertices;
    Vector3 DeformDirection = Vector3.forward;
    float islandRadius;

    // Start is called before the first frame update
    void Start() {
        mesh = GetComponent<MeshFilter>().mesh;
        originalVertices = mesh.vertices;
        displacedVertices = new Vector3[originalVertices.Length];
        for (int i = 0; i < originalVertices.Length; i++) {
            displacedVertices[i] = originalVertices[i];
        }
        // The radius is measured once, in world XZ. Moving or scaling the object later doesn't
        // change it, though Height keeps using the live transform.
        islandRadius = CalculateRadius();
        UpdateMesh();
    }

    void Update() {
        if (LiveUpdate) {
            UpdateMesh();
        }
    }


    private void UpdateMesh() {

        for (int i = 0; i < displacedVertices.Length; i++) {
            UpdateVertex(i);
        }

        mesh.vertices = displacedVertices;
        mesh.RecalculateNormals();
    }

    private void UpdateVertex(int i) {
        // Vertices whose local z lies above Cutoff are skipped and keep their current displaced
        // value, which starts as a copy of the original.
        if (originalVertices[i].z > Cutoff)
            return;
        float height = Height(originalVertices[i]);

        Vector3 v = originalVertices[i];
        v -= DeformDirection * (height * DeformStrength);

        // Example: a height of 0.6 with DeformStrength 0.5 moves v by 0.3 along -Z, and Mix 0.5
        // then places the vertex 0.15 from its original position.
        displacedVertices[i] = Vector3.Lerp(originalVertices[i], v, Mix);
    }


    float Height(Vector3 p) {
        Vector3 worldP = transform.TransformPoint(p);
        Vector2 noiseVec = new Vector2(
            worldP.x, 
            worldP.z);


        Vector2 origin = new Vector2(
            transform.position.x, 
            transform.position.z);

        float noise = Mathf.PerlinNoise(noiseVec.x * NoiseScale, noiseVec.y * NoiseScale);


        float distOrigin = Vector2.Distance(noiseVec, origin);
        // Falloff applies to the distance's share of the radius. For example, with d=4,
        // DeformFalloff=0.5 and islandRadius=16, the factor is (4/16)^0.5=0.5.
        distOrigin = Mathf.Pow(distOrigin / islandRadius, DeformFalloff);
        // Mathf.Lerp clamps its factor to 0..1, so points at or beyond islandRadius get height 0
        // and the centre gets the full noise value.
        return Mathf.Lerp(noise, 0.0f, distOrigin);
    }

    float CalculateRadius() {
        float radius = 0.0f;
        Vector2 origin = new Vector2(transform.position.x, transform.position.z);
        for (int i = 0; i < originalVertices.Length; i++) {
            Vector3 worldPos = transform.TransformPoint(originalVertices[i]);
            Vector2 v = new Vector2(worldPos.x, worldPos.z);
            float dist = Vector2.Distance(v, origin);
            if (dist > radius) {
                radius = dist;
            } 
        }
        return radius;
    }
}
