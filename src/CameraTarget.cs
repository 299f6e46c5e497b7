/*
 * Holds a distance, a height angle and a rotation angle as inspector data, and nothing in the
 * class reads them.
 */
using UnityEngine;

public class CameraTarget : MonoBehaviour
{
    public float Distance = 10;
    public float HeightAngle = 30;
    public float RotationAngle;
}
