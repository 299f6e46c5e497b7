/*
 * Exercises the vine components through the scene's frame loop. Make keeps each vine object
 * inactive until its components, curve points and the test's own settings are in place, then
 * activates it. Frames are then advanced with Run or Engine.RunFrame, and the tests check meshes,
 * gizmos and the instanced draws recorded in Gizmos.Calls and Graphics.Calls. Expected values are
 * rebuilt from BezierCurve.PositionAt and TangentAt, so the loft, scatter and gizmo checks lean on
 * the curve test. Near compares vectors within 1e-4, and R rounds to four places so arrays compare
 * exactly.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Random = UnityEngine.Random;

public class VineTests : SceneTest
{
    /// <summary>
    /// Rest positions of the two middle control points that every made vine receives; later tests
    /// measure movement against them.
    /// </summary>
    static Vector3 M1 = new Vector3(0.3f, 0.33f, 0), M2 = new Vector3(-0.2f, 0.66f, 0.1f);

    /// <summary>
    /// T must bring a BezierCurve along, because c is used without a null check; the callback runs
    /// after the defaults below and before activation.
    /// </summary>
    static GameObject Make<T>(Action<GameObject> set = null) where T : Component
    {
        var go = new GameObject("vine");
        go.SetActive(false);
        go.AddComponent<T>();
        var s = G<ScatterOnCurve>(go);
        // Three instances give the scatter tests exactly three matrices per draw.
        if (s != null) (s.Material, s.Instances) = (new Material(Shader.Find("Leaf")), 3);
        var c = G<BezierCurve>(go);
        (c.Segments, c.Mid1, c.Mid2) = (4, M1, M2);
        set?.Invoke(go);
        go.SetActive(true);
        return go;
    }

    static T G<T>(GameObject go) => go.GetComponent<T>();

    /// <summary>
    /// Each frame lasts 0.1 s, so Run(5) advances half a second.
    /// </summary>
    static void Run(int frames) { for (int i = 0; i < frames; i++) Engine.RunFrame(0.1f); }

    static void Near(Vector3 a, Vector3 b) => Assert.True((a - b).magnitude < 1e-4f);

    static float[] R(params float[] f) => f.Select(x => MathF.Round(x, 4)).ToArray();

    /// <summary>
    /// Flattens the matrix row by row: i = 6 reads m[1, 2].
    /// </summary>
    static float[] R(Matrix4x4 m) => R(Enumerable.Range(0, 16).Select(i => m[i / 4, i % 4]).ToArray());

    [Fact]
    public void BezierCurve_DrawsItsCurveWhenSelected()
    {
        var go = Make<BezierCurve>();
        go.transform.position = new Vector3(1, 2, 3);
        go.SendMessage("OnDrawGizmosSelected");
        var lines = Gizmos.Calls.Where(g => g.kind == "Line").ToArray();
        Assert.Equal(4, lines.Length);
        // Integer division pairs the endpoints so that neighbouring lines meet: i = 1 and i = 2
        // both use t = 0.25. Line k therefore spans t = k/4 to (k+1)/4.
        for (int i = 0; i < 8; i++) Near(lines[i / 2].points[i % 2], go.transform.TransformPoint(G<BezierCurve>(go).PositionAt((i + 1) / 2 / 4f)));
        // The spheres mark the base at the object's origin and the tip, which rests one unit up.
        Assert.Equal(new[] { new Vector3(1, 2, 3), new Vector3(1, 3, 3) }, Gizmos.Calls.Where(g => g.kind == "WireSphere").Select(g => g.points[0]));
    }

    [Fact]
    public void BezierCurve_CallsFollowTheirBernsteinForms()
    {
        var c = G<BezierCurve>(Make<BezierCurve>());
        Vector3 p0 = Vector3.right, p1 = Vector3.up * 2, p2 = Vector3.forward * 4, p3 = Vector3.one;
        Near(c.Bezier(p0, p1, 0.25f), 0.75f * p0 + 0.25f * p1);
        // At t = 0.25 the weights are 0.75² = 0.5625, 2·0.75·0.25 = 0.375 and 0.25² = 0.0625.
        Near(c.Bezier(p0, p1, p2, 0.25f), 0.5625f * p0 + 0.375f * p1 + 0.0625f * p2);
        Near(c.Bezier(p0, p1, p2, p3, 0.5f), (p0 + 3 * p1 + 3 * p2 + p3) / 8);
        // The base rests at zero, so it drops out of the 1-3-3-1 weights.
        Near(c.PositionAt(0.5f), (3 * M1 + 3 * M2 + c.Tip) / 8);
        Near(c.TangentAt(0), M1.normalized);
        // The cubic derivative at 0.5 is ¾(P3 + P2 − P1 − P0); with P0 at zero this is Tip + M2 −
        // M1.
        Near(c.TangentAt(0.5f), (c.Tip + M2 - M1).normalized);
        Near(c.TangentAt(1), (c.Tip - M2).normalized);
    }

    [Fact]
    public void LoftSurface_BuildsATubeAlongTheCurveEachFrame()
    {
        var go = Make<LoftSurface>();
        var (c, l, f) = (G<BezierCurve>(go), G<LoftSurface>(go), G<MeshFilter>(go));
        (l.BaseRadius, l.TipRadius, l.LoftStart, l.LoftEnd) = (0.2f, 0.1f, 0.2f, 0.8f);
        Run(1);
        var v = f.sharedMesh.vertices;
        // Four segments give 5 rings of 6 vertices, plus two cap centres.
        Assert.Equal(6 * 5 + 2, v.Length);
        for (int i = 0; i < 30; i++)
        {
            // Ring k = i/6 sits at t = 0.2 + 0.6k/4, so ring 2 is at t = 0.5. The radius is lerped
            // by t itself, which gives 0.15 there.
            float t = 0.2f + 0.6f * (i / 6) / 4;
            Assert.Equal(Mathf.Lerp(0.2f, 0.1f, t), (v[i] - c.PositionAt(t)).magnitude, 4);
        }
        // The last two vertices are the cap centres, end first.
        Near(v[30], c.PositionAt(0.8f));
        Near(v[31], c.PositionAt(0.2f));
        (c.Tip, l.BaseRadius) = (Vector3.one, 0.5f);
        Run(1);
        Near(f.sharedMesh.vertices[30], c.PositionAt(0.8f));
        // Lerp(0.5, 0.1, 0.2) = 0.42, which shows the change made after activation reaches the
        // next frame's mesh.
        Assert.Equal(0.42f, (f.sharedMesh.vertices[0] - c.PositionAt(0.2f)).magnitude, 4);
        var mesh = f.sharedMesh;
        go.SetActive(false);
        // Deactivating destroys the mesh, and Unity's == overload reports a destroyed object as
        // null.
        Assert.True(mesh == null);
    }

    [Fact]
    public void LoftSurface_MeshIsClosedAndWoundOutward()
    {
        var go = Make<LoftSurface>(g => G<LoftSurface>(g).BaseRadius = G<LoftSurface>(g).TipRadius = 0.1f);
        G<BezierCurve>(go).Tip = new Vector3(0.5f, 1, 0.2f);
        Run(1);
        var mesh = G<MeshFilter>(go).sharedMesh;
        var tris = mesh.triangles;
        // Each triangle yields three directed edges, with the third vertex wrapping back to the
        // first.
        var edges = Enumerable.Range(0, tris.Length).Select(i => (tris[i], tris[i % 3 == 2 ? i - 2 : i + 1])).ToList();
        Assert.Equal(edges.Count, edges.Distinct().Count());
        // No duplicate directed edge, together with a reverse for each one, means the surface is
        // closed and every face is wound the same way.
        Assert.All(edges, e => Assert.Contains((e.Item2, e.Item1), edges));
        // With the default range each ring k lies at t = k/4, and its normals must point away from
        // that curve point.
        for (int i = 0; i < 30; i++) Assert.True(Vector3.Dot(mesh.normals[i], mesh.vertices[i] - G<BezierCurve>(go).PositionAt(i / 6 / 4f)) > 0);
    }

    [Fact]
    public void LoftSurface_TwistTurnsTheRings()
    {
        // Two segments give rings at t = 0, 0.5 and 1 on a straight upward curve.
        var go = Make<LoftSurface>(g => G<BezierCurve>(g).Segments = 2);
        var (c, l) = (G<BezierCurve>(go), G<LoftSurface>(go));
        (c.Mid1, c.Mid2, l.TipRadius, l.Twist) = (Vector3.up / 3, Vector3.up * 2 / 3, 1, 0.5f);
        Run(1);
        var v = G<MeshFilter>(go).sharedMesh.vertices;
        // With twist 0.5 the first vertex turns from forward at the base, to right halfway up, to
        // back at the tip: a half turn over the curve.
        Near(v[0], Vector3.forward);
        Near(v[6], new Vector3(1, 0.5f, 0));
        Near(v[12], new Vector3(0, 1, -1));
    }

    [Fact]
    public void LoftSurface_DrawsWireframeAndNormalsWhenAsked()
    {
        var go = Make<LoftSurface>();
        G<LoftSurface>(go).DrawWireframe = G<LoftSurface>(go).DrawNormals = true;
        go.transform.position = Vector3.right;
        Run(1);
        var old = G<MeshFilter>(go).sharedMesh;
        go.SendMessage("OnDrawGizmosSelected");
        var mesh = G<MeshFilter>(go).sharedMesh;
        // Drawing the gizmo rebuilt the mesh and destroyed the previous one.
        Assert.True(old == null);
        Assert.Same(mesh, Gizmos.Calls.Single(g => g.kind == "WireMesh").mesh);
        var rays = Gizmos.Calls.Where(g => g.kind == "Ray").ToArray();
        // One ray and one sphere are drawn for each of the 32 vertices.
        Assert.Equal(new[] { 32, 32 }, new[] { rays.Length, Gizmos.Calls.Count(g => g.kind == "Sphere") });
        for (int i = 0; i < 32; i++) Near(rays[i].points[1] - rays[i].points[0], mesh.normals[i] * 0.5f);
    }

    [Theory]
    [InlineData(0)]
    [InlineData(90)]
    public void ScatterOnCurve_DrawsItsInstancesAlongTheCurve(float turn)
    {
        var go = Make<ScatterOnCurve>(g =>
        {
            var s = G<ScatterOnCurve>(g);
            (s.ScatterStart, s.ScatterEnd, s.CutoffStart, s.CutoffEnd) = (0.2f, 0.6f, 0.35f, 0.45f);
            (s.OffsetBase, s.OffsetTip, s.Rotation, s.ScaleBase, s.ScaleTip) = (Vector3.right, Vector3.forward, new Vector3(0, 90, 0), 1, 2);
        });
        (go.transform.position, go.transform.rotation) = (new Vector3(1, 2, 3), Quaternion.Euler(0, turn, 0));
        Run(2);
        var call = Graphics.Calls.Single();
        Assert.True(call.material == G<ScatterOnCurve>(go).Material && call.material.enableInstancing);
        // The instances fall at t = 0.2, 0.4 and 0.6, and only 0.4 lies inside the 0.35..0.45
        // cutoff, so the outer two matrices stay zero.
        Assert.True(call.matrices[0] == default && call.matrices[2] == default);
        var c = G<BezierCurve>(go);
        // Object rotation, then up turned onto the tangent, then the fixed Rotation.
        var rot = go.transform.rotation * Quaternion.FromToRotation(Vector3.up, c.TangentAt(0.4f)) * Quaternion.Euler(0, 90, 0);
        var pos = go.transform.TransformPoint(c.PositionAt(0.4f)) + rot * Vector3.Lerp(Vector3.right, Vector3.forward, 0.4f);
        // The scale is Lerp(1, 2, 0.4) = 1.4.
        Assert.Equal(R(Matrix4x4.TRS(pos, rot, Vector3.one * 1.4f)), R(call.matrices[1]));
    }

    [Fact]
    public void ScatterOnCurve_DrawsWithAMaterialGivenAfterItWasAdded()
    {
        // Outside play mode, with the material assigned only after AddComponent, a draw must still
        // happen and instancing must be switched on.
        Application.isPlaying = false;
        var s = new GameObject("vine").AddComponent<ScatterOnCurve>();
        (s.Material, s.Instances) = (new Material(Shader.Find("Leaf")), 3);
        Run(2);
        Assert.True(Graphics.Calls.Single().material == s.Material && s.Material.enableInstancing);
    }

    [Theory]
    [InlineData(0, 0)]
    [InlineData(-5, 0)]
    [InlineData(2000, 1023)]
    public void ScatterOnCurve_HoldsTheCountTo0To1023(int instances, int drawn)
    {
        Make<ScatterOnCurve>(g => G<ScatterOnCurve>(g).Instances = instances);
        Run(2);
        // The count is clamped: −5 draws nothing and 2000 draws 1023, summed over all calls.
        Assert.Equal(drawn, Graphics.Calls.Sum(d => d.matrices.Length));
    }

    [Fact]
    public void ScatterOnCurve_RandomTurnsStayAndRandomIsRestored()
    {
        Random.InitState(5);
        float next = Random.value;
        Random.InitState(5);
        Make<ScatterOnCurve>(g => G<ScatterOnCurve>(g).RandomRotation = new Vector3(0, 360, 0));
        // Setting up random rotations must leave the global Random sequence where it was.
        Assert.Equal(next, Random.value);
        Run(2);
        var first = Graphics.Calls[0].matrices;
        Run(1);
        // The random turns are chosen once and reused on later frames.
        Assert.Equal(first, Graphics.Calls[0].matrices);
    }

    [Fact]
    public void VineGrow_ScalesLoftAndScatterFromZeroToStartValues()
    {
        var go = Make<VineGrow>(g =>
        {
            var (l, s) = (G<LoftSurface>(g), G<ScatterOnCurve>(g));
            (l.BaseRadius, l.TipRadius, l.LoftEnd, l.Twist) = (0.2f, 0.1f, 0.8f, 2);
            (s.ScaleBase, s.ScaleTip, s.ScatterEnd, s.CutoffEnd, s.OffsetBase, s.OffsetTip) = (1, 0.5f, 0.9f, 0.7f, Vector3.up, Vector3.right);
        });
        var (l, s, grow) = (G<LoftSurface>(go), G<ScatterOnCurve>(go), G<VineGrow>(go));
        // The first frame captures the start values that Growth then scales.
        Run(1);
        grow.Growth = 0.5f;
        Run(1);
        // Half growth halves every captured value, for example LoftEnd 0.8 to 0.4 and CutoffEnd
        // 0.7 to 0.35.
        Assert.Equal(R(0.1f, 0.05f, 0.4f, 1, 0.5f, 0.25f, 0.45f, 0.35f, 0.5f, 0.5f), R(l.BaseRadius, l.TipRadius, l.LoftEnd, l.Twist, s.ScaleBase, s.ScaleTip, s.ScatterEnd, s.CutoffEnd, s.OffsetBase.y, s.OffsetTip.x));
        grow.Growth = 1;
        Run(1);
        Assert.Equal(R(0.2f, 2, 1), R(l.BaseRadius, l.Twist, s.OffsetBase.y));
    }

    [Fact]
    public void VineAnimator_MovesThePointsByNoiseAroundTheirRest()
    {
        var go = Make<VineAnimator>();
        var (a, c) = (G<VineAnimator>(go), G<BezierCurve>(go));
        (a.BaseStrength, a.Mid1Strength, a.TipStrength) = (0.5f, 1, 2);
        Engine.RunFrame(0.3f);
        var first = new[] { c.Base, c.Mid1, c.Tip };
        // Mid2 has no strength, so it stays at rest.
        Assert.Equal(M2, c.Mid2);
        // Base rests at zero and Tip rests one unit up; each is moved by a small but nonzero
        // amount.
        Assert.All(new[] { c.Base, c.Mid1 - M1, c.Tip - Vector3.up }, d => Assert.InRange(d.magnitude, 1e-3f, 2));
        Engine.RunFrame(0.3f);
        Assert.NotEqual(first, new[] { c.Base, c.Mid1, c.Tip });
        Time.time = 0;
        Engine.RunFrame(0.3f);
        // Rewinding Time.time reproduces the first offsets, so the motion depends only on time.
        Assert.Equal(first, new[] { c.Base, c.Mid1, c.Tip });
    }

    [Fact]
    public void VineWall_OpensForATorchAndClosesWhenItLeaves()
    {
        var wall = new GameObject("wall");
        wall.SetActive(false);
        var vines = new GameObject("vines").transform;
        vines.SetParent(wall.transform, false);
        var grows = new[] { 0, 1 }.Select(_ => G<VineGrow>(Make<VineGrow>(g => { g.AddComponent<VineAnimator>(); g.transform.SetParent(vines, false); }))).ToArray();
        var w = wall.AddComponent<VineWall>();
        // The first BoxCollider is the trigger; the two added after it are the barriers.
        wall.AddComponent<BoxCollider>().isTrigger = true;
        (w.BarrierLeft, w.BarrierRight) = (wall.AddComponent<BoxCollider>(), wall.AddComponent<BoxCollider>());
        w.BarrierLeft.size = w.BarrierRight.size = new Vector3(2, 1, 0.1f);
        var leaves = new GameObject("leaves").AddComponent<ParticleSystem>();
        w.LeafParticles = new[] { leaves };
        w.RandomPosition = new Vector3(0.1f, 0.2f, 0.3f);
        // An untagged collider must not open the wall.
        new GameObject("stick").AddComponent<BoxCollider>();
        var torch = new GameObject("torch") { tag = "Torch" }.AddComponent<BoxCollider>().transform;
        torch.position = Vector3.back * 5;
        wall.SetActive(true);
        // Both vines grow by 1 − open, and the barriers shrink in mirror image. The centre equals
        // 1 − width/2, which keeps their outer edges at ±1: open 0.4 gives width 0.8 and centre
        // 0.6.
        void Check(float open, float width, float centre) => Assert.Equal(R(open, 1 - open, 1 - open, width, width, -centre, centre),
            R(w.Open, grows[0].Growth, grows[1].Growth, w.BarrierLeft.size.x, w.BarrierRight.size.x, w.BarrierLeft.center.x, w.BarrierRight.center.x));
        Run(2);
        Check(0, 2, 0);
        Assert.False(leaves.isPlaying);
        Assert.All(grows, g =>
        {
            var d = G<BezierCurve>(g.gameObject).Mid2 - M2;
            // Each vine's Mid2 is shifted by a nonzero offset that stays within RandomPosition on
            // every axis.
            Assert.True(d != Vector3.zero && Mathf.Abs(d.x) <= 0.1f && Mathf.Abs(d.y) <= 0.2f && Mathf.Abs(d.z) <= 0.3f);
        });
        torch.position = Vector3.zero;
        // The torch now stands inside the trigger, so the wall starts to open and the leaves play.
        Run(5);
        Assert.True(leaves.isPlaying);
        Check(0.4f, 0.8f, 0.6f);
        Run(6);
        Check(1, 0, 1);
        torch.position = Vector3.back * 5;
        Run(11);
        Check(0, 2, 0);
    }
}
