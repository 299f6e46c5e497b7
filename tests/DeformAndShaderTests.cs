/*
 * Tests for two mesh deformers and a shader-global manager. Grid builds a test mesh from a
 * function of two coordinates; Place attaches it to a new object with the component under test;
 * Now reads back the mesh the MeshFilter holds after frames run. The deform tests compare that
 * result with formulas worked out here and check that the source mesh keeps its vertices. The
 * manager tests read the globals back from Shader by property id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class DeformAndShaderTests : SceneTest
{
    /// <summary>
    /// Makes a 5 by 5 vertex grid with coordinates -1, -0.5, 0, 0.5, 1. Vertex k = i·5 + j, and
    /// each of the 16 cells adds the triangles (k, k+1, k+5) and (k+1, k+6, k+5), 32 in all.
    /// </summary>
    static Mesh Grid(Func<float, float, Vector3> at)
    {
        var v = new List<Vector3>();
        var t = new List<int>();
        for (int i = 0; i < 5; i++)
            for (int j = 0; j < 5; j++)
            {
                v.Add(at(i / 2f - 1, j / 2f - 1));
                int k = i * 5 + j;
                if (i < 4 && j < 4) t.AddRange(new[] { k, k + 1, k + 5, k + 1, k + 6, k + 5 });
            }
        var m = new Mesh { vertices = v.ToArray(), triangles = t.ToArray() };
        m.RecalculateNormals();
        return m;
    }

    static T Place<T>(Mesh m) where T : MonoBehaviour
    {
        var go = new GameObject("deformed");
        go.AddComponent<MeshFilter>().sharedMesh = m;
        return go.AddComponent<T>();
    }

    static Vector3[] Now(Component c) => c.GetComponent<MeshFilter>().sharedMesh.vertices;

    static void Near(IEnumerable<Vector3> expected, Vector3[] actual) =>
        Assert.All(expected.Zip(actual), p => Assert.True((p.First - p.Second).magnitude < 1e-4f, $"{p.First} != {p.Second}"));

    static Mesh Strip() => Grid((u, v) => new Vector3(u, v, v / 2));

    /// <summary>
    /// The expected bend wraps local x around a circle: the angle is amount/100 · x · 2π, and the
    /// depth z adds to the radius. With amount 25 and x = 1 the angle is π/2, so the vertex lands
    /// at (r + z, y, 0).
    /// </summary>
    static IEnumerable<Vector3> Bent(Vector3[] o, float amount, float r) => o.Select(p =>
    {
        float th = amount / 100 * p.x * 2 * Mathf.PI;
        return new Vector3(Mathf.Sin(th) * (r + p.z), p.y, Mathf.Cos(th) * (r + p.z));
    });

    /// <summary>
    /// Strip's z runs from -0.5 to 0.5, a depth of 1. Radius 0.2 is below half of that, so 0.5 is
    /// expected instead; radius 2 is used as given.
    /// </summary>
    [Theory]
    [InlineData(2f, 2f, 90f)]
    [InlineData(0.2f, 0.5f, 0f)]
    public void CircleDeformBendsItsOwnCopyAroundACircleOfRadiusAtLeastHalfTheDepth(float radius, float used, float tilt)
    {
        var shared = Strip();
        var o = shared.vertices;
        var d = Place<CircleDeform>(shared);
        // The tilt must not change the result, which shows the bend works in local space.
        d.transform.rotation = Quaternion.Euler(tilt, 0, 0);
        d.Amount = 25;
        d.Radius = radius;
        Engine.RunFrame(0.1f);
        Near(Bent(o, 25, used), Now(d));
        // The shared mesh must keep its vertices, so the deformer bends its own copy.
        Assert.Equal(o, shared.vertices);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void CircleDeformLiveUpdateRebendsFromTheOriginalInEditMode(bool live)
    {
        Application.isPlaying = false;
        var o = Strip().vertices;
        var d = Place<CircleDeform>(Strip());
        d.Amount = 25;
        d.Radius = 2;
        d.LiveUpdate = live;
        Engine.RunFrame(0.1f);
        d.Amount = 50;
        Engine.RunFrame(0.1f);
        Engine.RunFrame(0.1f);
        // With LiveUpdate off, the later change of Amount to 50 is not applied. With it on, the
        // bend is redone from the original vertices, so 50 replaces 25 rather than adding to it.
        Near(Bent(o, live ? 50 : 25, 2), Now(d));
    }

    /// <summary>
    /// Local z = u - 0.5 runs from -1.5 to 0.5; only the rows with negative z count as underside
    /// below.
    /// </summary>
    static Mesh Island() => Grid((u, v) => new Vector3(2 * u, 2 * v, u - 0.5f));

    [Fact]
    public void IslandTerrainPushesTheUndersideByNoiseFadingToNothingAtTheEdge()
    {
        var shared = Island();
        var o = shared.vertices;
        var it = Place<IslandTerrain>(shared);
        var t = it.transform;
        t.position = new Vector3(3, 1, 5);
        t.rotation = Quaternion.Euler(-90, 0, 0);
        it.Mix = 0.5f;
        it.DeformStrength = 2;
        it.NoiseScale = 0.7f;
        Engine.RunFrame(0.1f);

        // The -90° turn about x sends local (x, y, z) to (x, z, -y), so the island lies flat in
        // world x and z around (3, 5).
        var flat = o.Select(p => t.TransformPoint(p)).Select(w => new Vector2(w.x, w.z)).ToArray();
        var centre = new Vector2(3, 5);
        float edge = flat.Max(w => Vector2.Distance(w, centre));
        // Vertices with z above -0.1 stay put. The others move along -z by Mix · DeformStrength
        // (0.5 · 2 = 1) times Perlin noise, faded by 1 - √(distance/edge), which is zero at the
        // farthest vertex.
        Near(o.Select((p, i) => p.z > -0.1f ? p : p - Vector3.forward * 0.5f * 2 *
            Mathf.PerlinNoise(flat[i].x * 0.7f, flat[i].y * 0.7f) * (1 - Mathf.Pow(Vector2.Distance(flat[i], centre) / edge, 0.5f))), Now(it));
        // o[0] is the corner at u = v = -1, one of the farthest points from the centre, so its
        // fade is 1 - 1 = 0 even though it lies underneath.
        Assert.Equal(o[0], Now(it)[0]);
        Assert.Equal(o, shared.vertices);
        Assert.NotEqual(shared.normals, it.GetComponent<MeshFilter>().sharedMesh.normals);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void IslandTerrainLiveUpdateRedoesItFromTheOriginal(bool live)
    {
        var o = Island().vertices;
        var it = Place<IslandTerrain>(Island());
        it.LiveUpdate = live;
        Engine.RunFrame(0.1f);
        // Before Mix is set, the first frame leaves the vertices as they were.
        Assert.Equal(o, Now(it));
        it.Mix = 1;
        Engine.RunFrame(0.1f);
        var once = Now(it);
        Engine.RunFrame(0.1f);
        // A second frame must give the same vertices, so a live update starts again from the
        // original rather than deforming the last result.
        Assert.Equal(once, Now(it));
        Assert.Equal(live, !once.SequenceEqual(o));
    }

    /// <summary>
    /// There are thirteen ids, in the order the asserts index them: 0 switches the edge, 1 is its
    /// colour, 2 to 7 are the six edge floats, and 8 to 12 are the seed count, positions, radii,
    /// seasons and outline colours.
    /// </summary>
    static readonly int[] Ids = new[] { "_EnableEdge", "_EdgeColor", "_EdgeWidth", "_EdgeNoiseWidth", "_EdgeNoiseScale",
        "_EdgeNoiseSpeed", "_EdgeFeather", "_FeatherTighten", "_SeedCount", "_SeedPositions", "_SeedRadii", "_SeedSeasons",
        "_SeedOutlineColors" }.Select(Shader.PropertyToID).ToArray();

    static ShaderManager Manager()
    {
        // Two seeds are made. Their seasons Autumn and Winter come back as 2 and 3 in
        // _SeedSeasons.
        var seeds = new[] { (new Vector3(1, 2, 3), 1.5f, Season.Autumn, Color.red), (new Vector3(-4, 0, 6), 3f, Season.Winter, Color.green) }
            .Select(s =>
            {
                var go = new GameObject("seed");
                go.transform.position = s.Item1;
                var si = go.AddComponent<SeedItem>();
                (si.Radius, si.SeedSeason, si.EdgeColor) = (s.Item2, s.Item3, s.Item4);
                return go;
            }).ToArray();
        var m = new GameObject("shaders").AddComponent<ShaderManager>();
        (m.Seeds, m.EnableEdge, m.EdgeColor, m.EdgeWidth, m.EdgeNoiseWidth, m.EdgeNoiseScale, m.EdgeNoiseSpeed, m.EdgeFeather, m.FeatherTighten)
            = (seeds, false, Color.green, 0.2f, 0.3f, 4, 5, 0.6f, 7);
        return m;
    }

    [Fact]
    public void ShaderManagerSetsTheEdgeAndSeedGlobalsAtStart()
    {
        Manager();
        Engine.RunFrame(0.1f);
        Assert.Equal(0, Shader.GetGlobalInt(Ids[0]));
        Assert.Equal((Vector4)Color.green, Shader.GetGlobalVector(Ids[1]));
        Assert.Equal(new[] { 0.2f, 0.3f, 4, 5, 0.6f, 7 }, Ids[2..8].Select(Shader.GetGlobalFloat));
        Assert.Equal(2, Shader.GetGlobalInt(Ids[8]));
        // Only the first two entries are compared. The Vector3 positions become Vector4s with w =
        // 0 through the implicit conversion.
        Assert.Equal(new Vector4[] { new Vector3(1, 2, 3), new Vector3(-4, 0, 6) }, Shader.GetGlobalVectorArray(Ids[9])[..2]);
        Assert.Equal(new[] { 1.5f, 3 }, Shader.GetGlobalFloatArray(Ids[10])[..2]);
        Assert.Equal(new[] { 2f, 3 }, Shader.GetGlobalFloatArray(Ids[11])[..2]);
        Assert.Equal(new Vector4[] { Color.red, Color.green }, Shader.GetGlobalVectorArray(Ids[12])[..2]);
    }

    [Theory]
    [InlineData(true, true, true)]
    [InlineData(false, true, true)]
    [InlineData(true, false, false)]
    public void ShaderManagerFollowsChangesEachUpdateOnlyInTheEditor(bool playing, bool editor, bool follows)
    {
        (Application.isPlaying, Application.isEditor) = (playing, editor);
        var m = Manager();
        Engine.RunFrame(0.1f);
        m.EdgeWidth = 9;
        m.Seeds[1].transform.position = Vector3.one;
        m.Seeds = m.Seeds.Append(m.Seeds[0]).ToArray();
        Engine.RunFrame(0.1f);
        Assert.Equal(follows ? 9 : 0.2f, Shader.GetGlobalFloat(Ids[2]));
        Assert.Equal(follows, Shader.GetGlobalVectorArray(Ids[9])[1] == (Vector4)Vector3.one);
        // Appending seed 0 again should raise the count to 3 and put its radius 1.5 in slot 2.
        // Without following, the count stays 2 and slot 2 reads 0.
        Assert.Equal((follows ? 3 : 2, follows ? 1.5f : 0), (Shader.GetGlobalInt(Ids[8]), Shader.GetGlobalFloatArray(Ids[10])[2]));
    }
}
