/*
 * Each frame, scales a vine's loft and scatter settings between zero and their starting values by
 * Growth. Growth 0.5 gives half the starting radii, twist, ends, scales and offsets; VineWall
 * drives Growth from its Open value.
 */
using UnityEngine;

[RequireComponent(typeof(BezierCurve), typeof(LoftSurface), typeof(ScatterOnCurve))]
public class VineGrow : MonoBehaviour
{
    [Range(0, 1)]
    public float Growth = 1;

    float baseRadius, tipRadius, loftEnd, twist;
    float scaleBase, scaleTip, scatterEnd, cutoffEnd;
    Vector3 offsetBase, offsetTip;
    LoftSurface loftSurface;
    ScatterOnCurve scatterOnCurve;

    private void Awake()
    {
        // Fetched in Awake so the components are ready when Start reads them.
        loftSurface = GetComponent<LoftSurface>();
        scatterOnCurve = GetComponent<ScatterOnCurve>();
    }

    // Start is called before the first frame update
    void Start()
    {
        // Full-grown values are read once here, so later edits to these LoftSurface or
        // ScatterOnCurve fields are overwritten every frame.
        baseRadius = loftSurface.BaseRadius;
        tipRadius = loftSurface.TipRadius;
        loftEnd = loftSurface.LoftEnd;
        twist = loftSurface.Twist;

        scaleBase = scatterOnCurve.ScaleBase;
        scaleTip = scatterOnCurve.ScaleTip;
        scatterEnd = scatterOnCurve.ScatterEnd;
        cutoffEnd = scatterOnCurve.CutoffEnd;
        offsetBase = scatterOnCurve.OffsetBase;
        offsetTip = scatterOnCurve.OffsetTip;
    }

    // Update is called once per frame
    void Update()
    {
        AnimateGrowth();
    }

    void AnimateGrowth()
    {
        // Every value shrinks from its cached one toward zero, so Growth 0 sets all radii, ends,
        // scales and offsets to zero.
        loftSurface.BaseRadius = Mathf.Lerp(0, baseRadius, Growth);
        loftSurface.TipRadius = Mathf.Lerp(0, tipRadius, Growth);
        loftSurface.LoftEnd = Mathf.Lerp(0, loftEnd, Growth);
        loftSurface.Twist = Mathf.Lerp(0, twist, Growth);

        scatterOnCurve.ScaleBase = Mathf.Lerp(0, scaleBase, Growth);
        scatterOnCurve.ScaleTip = Mathf.Lerp(0, scaleTip, Growth);
        scatterOnCurve.ScatterEnd = Mathf.Lerp(0, scatterEnd, Growth);
        scatterOnCurve.CutoffEnd = Mathf.Lerp(0, cutoffEnd, Growth);
        scatterOnCurve.OffsetBase = Vector3.Lerp(Vector3.zero, offsetBase, Growth);
        scatterOnCurve.OffsetTip = Vector3.Lerp(Vector3.zero, offsetTip, Growth);
    }
}
