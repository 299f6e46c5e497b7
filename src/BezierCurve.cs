/*
 * Stores four control points of a cubic Bézier curve in the object's local space and, while the
 * object is selected in the editor, draws the curve as Segments straight pieces with small spheres
 * at Base and Tip. The Bezier overloads evaluate linear, quadratic and cubic curves as weighted
 * sums of their points. PositionAt and TangentAt apply the cubic form and its derivative to the
 * stored points, so other code can sample a point and a direction for any t.
 */
using UnityEngine;

[ExecuteInEditMode]
public class BezierCurve : MonoBehaviour
{
    [Header("Curve")]
    public Vector3 Base = new Vector3(0, 0, 0);
    public Vector3 Mid1 = new Vector3(0, 0.33f, 0);
    public Vector3 Mid2 = new Vector3(0, 0.66f, 0);
    public Vector3 Tip  = new Vector3(0, 1, 0);
    
    [Range(1,50)]
    public int Segments = 1;


    private void OnDrawGizmosSelected()
    {
        // The control points are local, so this matrix makes the gizmos follow the object's
        // position, rotation and scale.
        Gizmos.matrix = transform.localToWorldMatrix;

        DrawCurveGizmo();

        Gizmos.color = Color.white;
        const float d = 0.025f;
        Gizmos.DrawWireSphere(Base, d);
        Gizmos.DrawWireSphere(Tip, d);
    }

    void DrawCurveGizmo()
    {
        for (int i = 0; i < Segments; i++)
        {
            // Example with Segments 4: segment i=1 runs from t=0.25 to t=0.5, and the last segment
            // ends at t=1, exactly on Tip.
            float t = (float)i / Segments;
            float tt = (float)(i+1) / Segments;
            Vector3 from = Bezier(Base, Mid1, Mid2, Tip, t);
            Vector3 to = Bezier(Base, Mid1, Mid2, Tip, tt);

            Gizmos.DrawLine(from, to);
        }
    }

    #region Utility functions
    public Vector3 Bezier(Vector3 p0, Vector3 p1, float t)
    {
        Vector3 a = p0;
        Vector3 b = t * (p1 - p0);

        return a + b;
    }

    public Vector3 Bezier(Vector3 p0, Vector3 p1, Vector3 p2, float t)
    {
        Vector3 a = Mathf.Pow(1 - t, 2) * p0;
        Vector3 b = 2 * (1-t) * t * p1;
        Vector3 c = Mathf.Pow(t, 2) * p2;
        
        return a + b + c;
    }

    public Vector3 Bezier(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
    {
        Vector3 a = Mathf.Pow(1 - t, 3) * p0;
        Vector3 b = 3 * Mathf.Pow((1 - t), 2) * t * p1;
        Vector3 c = 3 * (1 - t) * Mathf.Pow(t, 2) * p2;
        Vector3 d = Mathf.Pow(t, 3) * p3;

        return a + b + c + d;
    }

    /// Tangent as first derivative of the cubic equation
    public Vector3 Tangent(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
    {
        Vector3 a = 3 * Mathf.Pow((1 - t), 2) * (p1 - p0);
        Vector3 b = 6 * (1 - t) * t * (p2 - p1);
        Vector3 c = 3 * Mathf.Pow(t, 2) * (p3 - p2);

        // Vector3.Normalize returns a zero vector when the derivative is too small, for example
        // when all four points coincide.
        return Vector3.Normalize(a + b + c);
    }

    public Vector3 PositionAt(float t)
    {
        return Bezier(Base, Mid1, Mid2, Tip, t);
    }

    public Vector3 TangentAt(float t)
    {
        return Tangent(Base, Mid1, Mid2, Tip, t);
    }
    #endregion
    
}
