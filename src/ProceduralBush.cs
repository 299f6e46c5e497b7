/*
 * Draws a GPU-instanced leaf mesh at vertices of this object's shared mesh, each leaf turned to
 * its vertex normal with a random spin, small offset and tip colours. BuildBatchDataList bakes
 * world-space matrices and per-leaf colours into batches of at most 1023 from a shuffled vertex
 * order; DrawLeaves submits them with shared material settings from Update and OnDrawGizmos. While
 * the bush is selected, InteractiveUpdate compares cached vertex count, transform, bounds and
 * layout settings and delays the rebuild, and drawing pauses until it runs.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Unity.Mathematics;

[ExecuteAlways, RequireComponent(typeof(MeshFilter))]
public class ProceduralBush : MonoBehaviour
{
    [Header("Model")]
    public Mesh LeafMesh;
    MeshFilter meshFilter;
    Mesh mesh;
    /// <summary>
    /// A shuffled permutation of vertex indices; Coverage takes a prefix of it, so lower coverage
    /// drops a random subset of leaves.
    /// </summary>
    List<int> vertIndices;
    /// <summary>
    /// -1 matches no real vertex count, forcing a shuffle on the next build.
    /// </summary>
    int vertexCountCached = -1;
    /// <summary>
    /// Per batch: instance matrices, instance count, and a property block holding each instance's
    /// tip colours.
    /// </summary>
    List<Tuple<Matrix4x4[], int, MaterialPropertyBlock>> batchDataList;

    [Header("Material"), Space(10)]
    public Shader LeafShader;
    public Season LeafSeason;

    [Header("Spring")]
    public Color SpringBase;
    public Color SpringTipA;
    public Color SpringTipB;

    [Header("Summer")]
    public Color SummerBase;
    public Color SummerTipA;
    public Color SummerTipB;

    [Header("Autumn")]
    public Color AutumnBase;
    public Color AutumnTipA;
    public Color AutumnTipB;

    [Header("Winter")]
    public Color WinterBase;
    public Color WinterTipA;
    public Color WinterTipB;

    Material leafMaterial;
    public float LeafSize = 1;

    [Header("Wind"), Space(10)]
    public float DisplacementStrength = 0.2f;
    public float NoiseScale = 1;
    public Vector3 WindSpeed = new Vector3(5, 5, 5);

    [Header("Layout"), Space(10)]
    [Range(0, 1)]
    public float Coverage = 1;
    public float PositionJitter = 0;
    [Range(0, 1)]
    public float Flatten;
    [Range(0, 360)]
    public float Spin;
    /// <summary>
    /// The per-call instance limit of Graphics.DrawMeshInstanced, and the size of the random table.
    /// </summary>
    const int MAX_INSTANCES = 1023;
    /// <summary>
    /// Looked up by a leaf's index within its batch, so leaf j of every batch gets the same value.
    /// </summary>
    float[] rng;

    Bounds meshBoundsCached;
    Matrix4x4 transformCache;
    float coverageCached;
    float positionJitterCached;
    float flattenCached;
    float spinCached;

    [Header("Other"), Space(10)]
    [Range(0.01f, 0.5f)]
    public float InteractiveUpdateTime = 0.1f;
    /// <summary>
    /// Above zero means a rebuild is pending; DrawLeaves draws nothing until it runs.
    /// </summary>
    float interactiveUpdateTimer = 0;


    /// <summary>
    /// Random values must exist before batches are built. Unity calls OnEnable right after Awake,
    /// which repeats setup and the build with a new material.
    /// </summary>
    private void Awake()
    {
        SetupRandomNumbers();
        SetupMeshAndMaterial();
        BuildBatchDataList();
    }

    private void Start()
    {
        DrawLeaves();
    }

    /// <summary>
    /// Called while the bush is selected in the editor. Any detected change restarts the countdown,
    /// and the rebuild happens once it reaches zero. With 0.1 s at 60 fps, that is about
    /// six frames after the last edit, so dragging a slider rebuilds once rather than every frame.
    /// </summary>
    void InteractiveUpdate()
    {
        if (VertexCountChanged())
        {
            UpdateVertexCache();
            interactiveUpdateTimer = InteractiveUpdateTime;
        }

        if (TransformChanged())
        {
            UpdateTransformCache();
            interactiveUpdateTimer = InteractiveUpdateTime;
        }

        if (BoundsChanged())
        {
            UpdateBoundsCache();
            interactiveUpdateTimer = InteractiveUpdateTime;
        }

        if (LeafParamsChanged())
        {
            UpdateLeafParamsCache();
            interactiveUpdateTimer = InteractiveUpdateTime;
        }

        // If update timer has expired, rebuild the batch data
        if (interactiveUpdateTimer > 0)
        {
            interactiveUpdateTimer -= Time.deltaTime;

            // The rebuild runs only on the frame the countdown crosses zero; any change before
            // then restarts it.
            if (interactiveUpdateTimer <= 0)
                BuildBatchDataList();
        }
    }

    // Update is called once per frame
    void Update()
    {
        DrawLeaves();
    }

    /// <summary>
    /// Builds a new material, reshuffles the vertex order because setup resets the cached count,
    /// and rebuilds, then draws unless a countdown is pending.
    /// </summary>
    public void ForceUpdate()
    {
        SetupMeshAndMaterial();
        BuildBatchDataList();
        DrawLeaves();
    }

    void DrawLeaves()
    {
        // Can't draw leaves if we haven't got them yet!
        if (interactiveUpdateTimer > 0)
            return;

        // Material-wide colours, wind and season are pushed on every draw, so those edits show
        // without a rebuild.
        SetMaterialProperties();

        // Draw leaves in each batch
        int subMeshIndex = 0;
        foreach (var (matrices, count, mpb) in batchDataList)
        {
            // subMeshIndex stays 0, so only the leaf mesh's first submesh is drawn.
            Graphics.DrawMeshInstanced(LeafMesh, subMeshIndex, leafMaterial, matrices, count, mpb);
        }
    }

    void BuildBatchDataList() {
        // The vertex order is reshuffled only when the vertex count changed, so other rebuilds
        // keep the same leaf selection.
        UpdateMeshCache();
        batchDataList.Clear();

        // Create to split the vertices across the batches
        int vertLimit = Mathf.FloorToInt((mesh.vertices.Length * Coverage));

        // Example: 5000 vertices at Coverage 0.5 give 2500 leaves in batches of 1023, 1023 and
        // 454; Coverage 0 gives no batches.
        int spawnedVertsCount = 0;
        while (spawnedVertsCount < vertLimit)
        {
            int startInd = spawnedVertsCount;
            int offsetMax = vertLimit - spawnedVertsCount;
            int offset = Mathf.Min(MAX_INSTANCES, offsetMax);
            int endInd = spawnedVertsCount + offset;

            batchDataList.Add(GetBatchData(startInd, endInd));
            spawnedVertsCount += offset;
        }
    }

    Tuple<Matrix4x4[], int, MaterialPropertyBlock> GetBatchData(int indexStart, int indexEnd) {
        // Create batch data
        int batchCount = indexEnd - indexStart;
        // indexEnd is exclusive, so a batch covers shuffled positions indexStart to indexEnd - 1.
        Matrix4x4[] matrices = new Matrix4x4[batchCount];
        Vector4[] springTips = new Vector4[batchCount];
        Vector4[] summerTips = new Vector4[batchCount];
        Vector4[] autumnTips = new Vector4[batchCount];
        Vector4[] winterTips = new Vector4[batchCount];
        MaterialPropertyBlock mpb = new MaterialPropertyBlock();

        // Set new values for each leaf
        for (int j = 0; j < batchCount; j++)
        {
            // Get noise value for random properties
            float rngVal = GetRandomNumber(j);

            // Get vertex position and normal
            Vector3 vertex = mesh.vertices[vertIndices[j + indexStart]];
            Vector3 normal = mesh.normals[vertIndices[j + indexStart]];

            // Basics
            Quaternion originalRotation = transform.rotation;
            // rot1 points the leaf's x axis along the vertex normal, rot2 spins it about that axis
            // by rngVal × 360 + Spin degrees (rngVal 0.25 with Spin 10 gives 100°), and rot3 turns
            // it about its own y by Flatten × 90 degrees; Unity.Mathematics takes radians, hence
            // Deg2Rad.
            Quaternion rot1 = Quaternion.FromToRotation(Vector3.right, normal);
            Quaternion rot2 = Quaternion.AngleAxis((rngVal * 360) + Spin, Vector3.right);
            Quaternion rot3 = quaternion.Euler(Vector3.up * (Flatten * 90 * Mathf.Deg2Rad), math.RotationOrder.Default);

            // Change position randomly along the normal
            Vector3 position = transform.TransformPoint(vertex);
            float scaledJitter = PositionJitter * 0.1f;
            // The offset has length PositionJitter × 0.1, so 0.5 gives 0.05 units, and its
            // direction follows each leaf's spin.
            Vector3 offset = rot1 * rot2 * Vector3.up * scaledJitter;
            Vector3 finalPosition = position + offset;

            // Rotation is the position's rot vector with the main bush's rot vector.
            Quaternion finalRotation = originalRotation * rot1 * rot2 * rot3;

            // Scale is LeafSize alone; the bush's own scale spreads leaf positions but does not
            // resize leaves.
            Vector3 finalScale = Vector3.one * LeafSize;

            // Add to arrays
            matrices[j] = Matrix4x4.TRS(finalPosition, finalRotation, finalScale);
            // Each leaf mixes tip A and B by its random value; all four seasons are stored, so
            // switching season needs no rebuild.
            springTips[j] = Color.Lerp(SpringTipA, SpringTipB, rngVal);
            summerTips[j] = Color.Lerp(SummerTipA, SummerTipB, rngVal);
            autumnTips[j] = Color.Lerp(AutumnTipA, AutumnTipB, rngVal);
            winterTips[j] = Color.Lerp(WinterTipA, WinterTipB, rngVal);
        }

        mpb.SetVectorArray("_SpringTip", springTips);
        mpb.SetVectorArray("_SummerTip", summerTips);
        mpb.SetVectorArray("_AutumnTip", autumnTips);
        mpb.SetVectorArray("_WinterTip", winterTips);

        // Return new matrices in tuple
        return new Tuple<Matrix4x4[], int, MaterialPropertyBlock>(matrices, batchCount, mpb);
    }

    float GetRandomNumber(int n)
    {
        // The modulo keeps the index inside the 1023-entry table.
        return rng[n % MAX_INSTANCES];
    }

    void UpdateMeshCache()
    {
        if (VertexCountChanged())
            UpdateVertexCache();
    }

    bool VertexCountChanged() {
        if (mesh.vertices.Length != vertexCountCached)
            return true;

        return false;
    }

    void UpdateVertexCache() {
        vertexCountCached = mesh.vertices.Length;
        RandomizeVertexIndices();
    }

    bool TransformChanged()
    {
        // Leaf matrices are baked in world space, so they follow the bush only when a rebuild runs
        // here, in ForceUpdate or in OnEnable.
        if (transform.localToWorldMatrix != transformCache)
            return true;

        return false;
    }

    void UpdateTransformCache()
    {
        transformCache = transform.localToWorldMatrix;
    }

    bool BoundsChanged()
    {
        // Catches geometry edits that keep the same vertex count.
        if (mesh.bounds != meshBoundsCached)
            return true;

        return false;
    }

    void UpdateBoundsCache()
    {
        meshBoundsCached = mesh.bounds;
    }

    bool LeafParamsChanged()
    {
        if (coverageCached != Coverage || positionJitterCached != PositionJitter || flattenCached != Flatten || spinCached != Spin)
            return true;

        return false;
    }

    void UpdateLeafParamsCache()
    {
        coverageCached = Coverage;
        positionJitterCached = PositionJitter;
        flattenCached = Flatten;
        spinCached = Spin;
    }

    void SetupRandomNumbers()
    {
        // Seeds the shared generator with the instance ID for a per-bush sequence, then restores
        // the saved state so other users of UnityEngine.Random see no change.
        UnityEngine.Random.State curState = UnityEngine.Random.state;

        UnityEngine.Random.InitState(gameObject.GetInstanceID());

        rng = new float[MAX_INSTANCES];

        for (int i = 0; i < MAX_INSTANCES; i++)
        {
            rng[i] = UnityEngine.Random.value;
        }

        UnityEngine.Random.state = curState;
    }

    void SetupMeshAndMaterial()
    {
        meshFilter = GetComponent<MeshFilter>();
        mesh = meshFilter.sharedMesh;
        // Resetting the count forces a reshuffle; the new list drops the old batches.
        vertexCountCached = -1;
        batchDataList = new List<Tuple<Matrix4x4[], int, MaterialPropertyBlock>>();

        // A new material is created on every setup call, and the one from the last call destroyed.
        if (leafMaterial != null) DestroyImmediate(leafMaterial);
        leafMaterial = new Material(LeafShader);
        // Graphics.DrawMeshInstanced needs a material with instancing enabled.
        leafMaterial.enableInstancing = true;
    }

    void RandomizeVertexIndices()
    {
        // Unlike the random table, this generator is unseeded, so each shuffle gives a different
        // order; sorting by random keys does the shuffling.
        System.Random rnd = new System.Random();
        // Create ordered list of numbers from 0 to <vertCount>
        vertIndices = Enumerable.Range(0, mesh.vertices.Length).ToList();
        // Order the list into a list of random numbers
        vertIndices = Enumerable.OrderBy(vertIndices, item => rnd.Next()).ToList();
    }

    void SetMaterialProperties()
    {
        leafMaterial.SetColor("_SpringBase", SpringBase);
        leafMaterial.SetColor("_SummerBase", SummerBase);
        leafMaterial.SetColor("_AutumnBase", AutumnBase);
        leafMaterial.SetColor("_WinterBase", WinterBase);

        leafMaterial.SetFloat("_DisplacementStrength", DisplacementStrength);
        leafMaterial.SetFloat("_NoiseScale", NoiseScale);
        leafMaterial.SetVector("_WindSpeed", new Vector4(WindSpeed.x, WindSpeed.y, WindSpeed.z, 0));
        leafMaterial.SetInt("_Season", (int)LeafSeason);
    }

    private void OnEnable()
    {
        SetupMeshAndMaterial();
        BuildBatchDataList();
    }

    void OnDrawGizmos()
    {
        // Lets the leaves appear in the Scene view while editing.
        DrawLeaves();
    }

    void OnDrawGizmosSelected()
    {
        // Runs only while the bush is selected, so editor changes are picked up only then.
        InteractiveUpdate();
    }
}
