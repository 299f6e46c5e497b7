/*
 * Draws Instances copies of Mesh with Material spread along the BezierCurve on this object. It
 * issues one Graphics.DrawMeshInstanced call on every Update and every gizmo redraw, so no objects
 * are kept in the scene. Awake fills a table of per-instance random values and fetches the curve
 * and material, and each draw builds a fresh matrix per instance from the curve position, tangent,
 * offsets and scale at its spot.
 */
using UnityEngine;
using quaternion = Unity.Mathematics.quaternion;

[ExecuteAlways]
[RequireComponent(typeof(BezierCurve))]
public class ScatterOnCurve : MonoBehaviour {
    [Header("Model")]
    public Mesh Mesh;
    public Material Material;
    private Material mat;
    private BezierCurve bezierCurve;

    [Space(10)]
    [Header("Scatter")]
    public int Instances;

    [Range(0, 1)]
    public float ScatterStart;
    [Range(0, 1)]
    public float ScatterEnd = 1;

    [Range(0, 1)]
    public float CutoffStart;
    [Range(0, 1)]
    public float CutoffEnd = 1;

    [Space(10)]
    [Header("Position")]
    public Vector3 OffsetBase;
    public Vector3 OffsetTip;

    public Vector3 Rotation;
    public Vector3 RandomRotation;

    public float ScaleBase = 1f;
    public float ScaleTip = 1f;

    /// <summary>
    /// Matches the 1023-instance limit of one DrawMeshInstanced call. Instances is clamped to it,
    /// and rng holds one value per slot.
    /// </summary>
    const int MAX_INSTANCES = 1023;
    float[] rng;

    private void Awake() {
        
        SetupRandomNumbers();
        SetupMeshAndMaterial();
    }

    private void Start() {
        DrawInstances();
    }

    void Update() {
        DrawInstances();
    }

    private void SetupMeshAndMaterial() {
        bezierCurve = GetComponent<BezierCurve>();

        // mat is the same Material asset as the inspector field, so instancing is switched on for
        // every user of it. With no material given yet, mat stays null until the first draw after
        // one is.
        mat = Material;
        if (mat != null) mat.enableInstancing = true;
    }

    private void SetupRandomNumbers() {
        Random.State prevState = Random.state;
        // Seeding with the object's instance ID and then restoring the old state gives each object
        // its own fixed values without disturbing other users of UnityEngine.Random.
        Random.InitState(gameObject.GetInstanceID());
        rng = new float[MAX_INSTANCES];
        for (int i = 0; i < MAX_INSTANCES; i++) {
            rng[i] = Random.value;
        }
        Random.state = prevState;
    }

    private void DrawInstances() {
        if (Instances == 0) {
            return;
        }
        if (mat == null) SetupMeshAndMaterial();

        Instances = Mathf.Clamp(Instances, 0, MAX_INSTANCES);

        const int subMeshIndex = 0;
        Matrix4x4[] transformMatrices = GetTransformMatrices();
        Graphics.DrawMeshInstanced(Mesh, subMeshIndex, mat, transformMatrices, Instances);
    }

    private Matrix4x4[] GetTransformMatrices() {
        Matrix4x4[] matrices = new Matrix4x4[Instances];

        for (int i = 0; i < Instances; i++) {
            // Instances are spaced evenly and never land on the ends: Instances 3 gives 0.25, 0.5
            // and 0.75 before mapping into ScatterStart..ScatterEnd.
            float t = (i + 1) / (Instances + 1f);
            t = HelperFunctions.Remap(t, 0f, 1f, ScatterStart, ScatterEnd);

            if (t < CutoffStart || t > CutoffEnd) {
                // A skipped instance keeps the all-zero default matrix but still counts toward the
                // Instances passed to DrawMeshInstanced.
                continue;
            }

            Quaternion alignRotation = Quaternion.FromToRotation(Vector3.up, bezierCurve.TangentAt(t));
            Quaternion rotationOffset = quaternion.Euler(Mathf.Deg2Rad * Rotation);
            // quaternion.Euler takes radians, hence Deg2Rad. rng[i] scales RandomRotation, so each
            // instance gets a share of it that stays the same from frame to frame.
            Quaternion randomRotOffset = quaternion.Euler(Mathf.Deg2Rad * rng[i] * RandomRotation);

            Quaternion rot = transform.rotation * alignRotation * rotationOffset * randomRotOffset;
            Vector3 pointOnCurve = transform.TransformPoint(bezierCurve.PositionAt(t));
            Vector3 localOffset = rot * Vector3.Lerp(OffsetBase, OffsetTip, t);
            Vector3 pos = pointOnCurve + localOffset;
            Vector3 scale = Vector3.one * Mathf.Lerp(ScaleBase, ScaleTip, t);

            matrices[i] = Matrix4x4.TRS(pos, rot, scale);
        }

        return matrices;
    }

    private void OnEnable() {
        Start();
    }

    void OnDrawGizmos() {
        Update();
    }

    private void OnDrawGizmosSelected() {
        SetupMeshAndMaterial();
        Update();
    }
}
