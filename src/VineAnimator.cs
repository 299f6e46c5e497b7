/*
 * Sways a BezierCurve's four control points around their starting positions, using time-scrolled
 * Perlin noise sampled at each point's world position and scaled per point.
 */
using UnityEngine;

[RequireComponent(typeof(BezierCurve))]
public class VineAnimator : MonoBehaviour
{
    public float BaseStrength;
    public float Mid1Strength;
    public float Mid2Strength;
    public float TipStrength;
    public float Speed = 1;

    BezierCurve bezierCurve;
    Vector3 p0, p1, p2, p3;

    /// <summary>
    /// Rest positions are cached once, so each frame's offset replaces the last instead of adding
    /// to it.
    /// </summary>
    private void Start()
    {
        bezierCurve = GetComponent<BezierCurve>();

        p0 = bezierCurve.Base;
        p1 = bezierCurve.Mid1;
        p2 = bezierCurve.Mid2;
        p3 = bezierCurve.Tip;
    }

    // Update is called once per frame
    void Update()
    {
        bezierCurve.Base = p0 + Noise3D(transform.TransformPoint(p0)) * BaseStrength;
        bezierCurve.Mid1 = p1 + Noise3D(transform.TransformPoint(p1)) * Mid1Strength;
        bezierCurve.Mid2 = p2 + Noise3D(transform.TransformPoint(p2)) * Mid2Strength;
        bezierCurve.Tip = p3 + Noise3D(transform.TransformPoint(p3)) * TipStrength;
    }

    /// <summary>
    /// One scrolling term is added to all three axes; the y and z channels sample shifted locations
    /// so the three components differ.
    /// </summary>
    Vector3 Noise3D(Vector3 p)
    {
        Vector3 noise;
        float t = Time.time * Speed;
        Vector3 offset = new Vector3(p.x + t, p.y + t, p.z + t);
        noise.x = Perlin.Noise(offset.x, offset.y, offset.z);
        noise.y = Perlin.Noise(offset.x + 2185f, offset.y + 9411f, offset.z + 502f);
        noise.z = Perlin.Noise(offset.x + 295f, offset.y + 140f, offset.z + 85112f);
        return noise;
    }
}
