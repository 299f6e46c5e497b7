/*
 * A trigger box that overrides the main camera's follow settings while the player is inside it.
 * Awake adds the trigger collider, sized from Size. Start finds the CameraFollow and creates a
 * child "target" object at the local offset Target. On entry each enabled Change flag pushes its
 * value to the camera. On exit every setting goes back to the camera's defaults, whichever flags
 * were set.
 */
using UnityEngine;

public class CameraFocusZone : MonoBehaviour
{
    public Vector2 Size = Vector2.one;
    public Vector3 Target = Vector3.zero;
    
    public bool ChangeTarget;
    public bool ChangeHeight;
    public bool ChangeRotation;
    public bool ChangeZoom;
    public float HeightAngle = 45f;
    public float RotationAngle = 45f;
    public float Zoom = 5f;
    
    
    BoxCollider boxCollider;
    GameObject target;
    CameraFollow camScript;


    void Awake()
    {
        SetupCollider();
    }

    public void Start()
    {
        // Requires the main camera to carry a CameraFollow, because the trigger handlers use
        // camScript without a null check.
        camScript = Camera.main.GetComponent<CameraFollow>();
        target = new GameObject("target");
        target.transform.parent = transform;
        target.transform.localPosition = Target;
    }

    void SetupCollider()
    {
        boxCollider = gameObject.AddComponent<BoxCollider>();
        boxCollider.center = new Vector3(0, 0.5f, 0);
        // Size.x and Size.y set the box's X and Z extents, and its height is fixed, so the box
        // spans local y 0.25 to 0.75.
        boxCollider.size = new Vector3(Size.x, 0.5f, Size.y);
        boxCollider.isTrigger = true;
    }
    
    private void OnDrawGizmos()
    {
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            if (ChangeTarget)
            {
                camScript.SetTarget(target);
            }

            if (ChangeHeight)
            {
                camScript.SetHeight(HeightAngle);
            }

            if (ChangeRotation)
            {
                camScript.SetRotation(RotationAngle);
            }

            if (ChangeZoom)
            {
                camScript.SetZoom(Zoom);
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            camScript.SetToDefaults();
        }
    }
}
