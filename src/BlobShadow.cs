/*
 * Keeps a shadow plane on the nearest surface below this object, also while editing: each frame it
 * casts downward, places the plane ShadowOffset above the closest hit and tilts the plane to that
 * surface's normal.
 */
using UnityEngine;

[ExecuteInEditMode]
public class BlobShadow : MonoBehaviour
{
    public GameObject ShadowPlane;
    public float RaycastDistance = 100;
    public float ShadowOffset = 0.1f;

    Transform shadowTransform;

    private void Start()
    {
        shadowTransform = ShadowPlane.transform;
    }

    // Update is called once per frame
    void Update()
    {
        // Without any hit, the plane stays at the parent's position with its last rotation.
        shadowTransform.position = transform.parent.position; 

        float closest = RaycastDistance;

        foreach (var hit in Physics.RaycastAll(transform.position, Vector3.down, RaycastDistance))
        {
            float distance = hit.distance;

            if (distance >= closest) continue;
            closest = distance;
            Vector3 placePosition = transform.position + Vector3.down * (hit.distance - ShadowOffset);
            Quaternion rot = Quaternion.FromToRotation(Vector3.up, hit.normal);
            ShadowPlane.transform.SetPositionAndRotation(placePosition, rot);
        }
    }
}
