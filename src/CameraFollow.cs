/*
 * Places the camera a fixed distance from a target, looking down at it from a height (pitch) angle
 * and a rotation (yaw) angle, and uses orthographicSize as zoom. The public fields hold the goal
 * values, which are set directly or through the Set methods. Start records the inspector values as
 * the defaults that SetToDefaults restores. While playing, Update eases internal copies toward the
 * goals with SmoothDamp and keeps the velocities between frames. In edit mode it jumps straight to
 * the goals.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CameraFollow : MonoBehaviour
{
    public GameObject      Target;
    public float           SmoothTime     = 0.08f;
    public float           MaxMoveSpeed   = Mathf.Infinity;
    public float           MaxRotateSpeed = Mathf.Infinity;
    
    [Header("Defaults")]
    public float HeightAngle = 45f;
    public float RotationAngle = 45f;
    public float Zoom = 5f;

    Camera       cam;
    GameObject   defaultTarget;
    float        defaultHeight;
    float        defaultRotation;
    float        defaultZoom;
    /// <summary>
    /// pos is the smoothed target position and is separate from the camera's own position, which
    /// sits back along the view direction from it.
    /// </summary>
    Vector3      pos; // internal position because running smooth fn every update
    float        heightAngle;
    float        rotationAngle;
    float        zoom;
    // internal state for smoothing params, kept between frames
    Vector3      velPos;
    float        velHeight;
    float        velRot;
    float        velZoom;
    /// <summary>
    /// The camera sits 20 units from the target along the view direction, and this distance is not
    /// exposed in the inspector.
    /// </summary>
    float        zDistance = 20;

    private void Start()
    {
        cam = GetComponent<Camera>();
        SnapFollow();
        // The defaults are captured once here, so later Set calls or inspector edits do not change
        // what SetToDefaults restores.
        defaultTarget = Target; // nothing in state yet
        heightAngle = defaultHeight = HeightAngle;
        rotationAngle = defaultRotation = RotationAngle;
        zoom = defaultZoom = Zoom;
    }

    void Update()
    {
        if (Application.isPlaying)
            SmoothFollow();
        else
            SnapFollow();
    }

    public void SetTarget(GameObject t)
    {
        Target = t;
    }

    public void SetHeight(float h)
    {
        HeightAngle = h;
    }

    public void SetRotation(float r)
    {
        RotationAngle = r;
    }

    public void SetZoom(float z)
    {
        Zoom = z;
    }

    public void SetToDefaults()
    {
        Target = defaultTarget;
        HeightAngle = defaultHeight;
        RotationAngle = defaultRotation;
        Zoom = defaultZoom;
    }
    
    void SmoothFollow()
    {
        pos             = Vector3.SmoothDamp(pos, Target.transform.position, ref velPos, SmoothTime, MaxMoveSpeed);
        // SmoothDampAngle takes the short way round, so easing from 350 to 10 degrees moves
        // through 20 degrees rather than 340.
        heightAngle     = Mathf.SmoothDampAngle(heightAngle, HeightAngle, ref velHeight, SmoothTime, MaxRotateSpeed);
        rotationAngle   = Mathf.SmoothDampAngle(rotationAngle, RotationAngle, ref velRot, SmoothTime, MaxRotateSpeed);
        // Zoom reuses MaxMoveSpeed as its speed cap.
        zoom            = Mathf.SmoothDamp(zoom, Zoom, ref velZoom, SmoothTime, MaxMoveSpeed);
        Vector3 targetPos = GetTargetPosition(pos, heightAngle, rotationAngle);
        Quaternion targetRotation = GetTargetRotation(heightAngle, rotationAngle);
        transform.SetPositionAndRotation(targetPos, targetRotation);
        cam.orthographicSize = zoom;
    }

    void SnapFollow()
    {
        transform.position = GetTargetPosition(Target.transform.position, HeightAngle, RotationAngle);
        transform.rotation = GetTargetRotation(HeightAngle, RotationAngle);
        cam.orthographicSize = Zoom;
        
        // cache pos in case we switch to smooth
        pos = Target.transform.position;
    }

    Quaternion GetTargetRotation(float height, float rotation)
    {
        return Quaternion.Euler(height, -rotation, 0);
    }

    Vector3 GetTargetPosition(Vector3 targetPos, float height, float rotation)
    {
        Quaternion dir = GetTargetRotation(height, rotation);
        // Example with height 45 and rotation 0: the back vector turns to (0, 0.707, -0.707), and
        // at distance 20 the camera sits about 14.1 above and 14.1 behind the target.
        return targetPos + (dir * Vector3.back * zDistance);

    }
}
