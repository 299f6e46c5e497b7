/*
 * Tests for the bush pieces: a rounded-cube mesh builder, a bush that draws instanced leaves over
 * a mesh's vertices, and a collision component that spawns leaf particles. Objects are made
 * inactive through the Prefab helper from MazeTests, so fields can be set before activation, then
 * switched on. Frames are advanced with Engine.RunFrame. What each frame drew is read back from
 * Graphics.Calls, whose batches and matrices show how many leaves were drawn and where.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static MazeTests;

public class BushTests : SceneTest
{
    /// <summary>
    /// Logs the time, position and forward direction each time an object carrying it wakes, so the
    /// test can see where and when leaf prefabs were spawned. Log is static and shared, so a test
    /// must clear it before use.
    /// </summary>
    public class Spy : MonoBehaviour
    {
        public static List<(float, Vector3, Vector3)> Log = new();
        void Awake() => Log.Add((Time.time, transform.position, transform.forward));
    }

    [Theory]
    [InlineData(1, 1, 1, 26)]
    [InlineData(2, 3, 4, 96)]
    [InlineData(24, 12, 6, 1184)]
    public void RoundedCubeIsAClosedCentredMeshInItsBox(int x, int y, int z, int count)
    {
        var cube = new GameObject("Cube").AddComponent<RoundedCube>();
        (cube.Size, cube.Subdivisions, cube.Roundness) = (new Vector3(4, 2, 6), new Vector3Int(x, y, z), 9);
        cube.ForceUpdate();
        var mesh = cube.GetComponent<MeshFilter>().sharedMesh;
        int[] t = mesh.triangles;
        Assert.Equal((count, Mathf.Min(x, y, z) / 2), (mesh.vertices.Length, cube.Roundness));
        Assert.True(t.Min() >= 0 && t.Max() < count);
        // Each edge once each way: two triangles on it.
        var edges = Enumerable.Range(0, t.Length).Select(i => (t[i], t[i - i % 3 + (i + 1) % 3])).ToList();
        // Equal counts mean no directed edge occurs twice, so neighbouring triangles wind the same
        // way. The empty Except means every edge has its reverse, so the surface has no holes.
        Assert.Equal(edges.Count, edges.Distinct().Count());
        Assert.Empty(edges.Except(edges.Select(e => (e.Item2, e.Item1))));
        // The bounds hold every vertex.
        Assert.True(mesh.bounds.center.magnitude + (mesh.bounds.size - cube.Size).magnitude < 1e-4f);
        cube.gameObject.SetActive(false);
        // The mesh is expected to be destroyed when the cube is deactivated, and the overloaded ==
        // of engine objects reports a destroyed object as null.
        Assert.True(mesh == null);
    }

    /// <summary>
    /// Builds an active bush over an n-vertex mesh placed at (1, 2, 3) and turned 90° about y.
    /// Every vertex is non-negative, so each normal (p + one).normalized is a real direction.
    /// Season.Autumn shows up as the _Season value 2 that the draw test expects.
    /// </summary>
    static ProceduralBush Bush(int n, float coverage, float jitter = 0)
    {
        var go = Prefab("Bush", typeof(MeshFilter));
        go.transform.SetPositionAndRotation(new Vector3(1, 2, 3), Quaternion.Euler(0, 90, 0));
        var v = Enumerable.Range(0, n).Select(i => new Vector3(i, i % 7, i % 5)).ToArray();
        go.GetComponent<MeshFilter>().sharedMesh = new Mesh { vertices = v, normals = v.Select(p => (p + Vector3.one).normalized).ToArray() };
        var b = go.AddComponent<ProceduralBush>();
        (b.Coverage, b.PositionJitter, b.LeafSize, b.Spin, b.LeafSeason, b.WinterBase) = (coverage, jitter, 0.5f, 30, Season.Autumn, Color.green);
        go.SetActive(true);
        Engine.RunFrame(0.05f); // Start draws as well in the first frame
        return b;
    }

    [Theory]
    [InlineData(1500, 1f, 0)] // the fault: stepping by 1024 skipped slot 1023
    [InlineData(3000, 0.5f, 0)]
    [InlineData(2046, 1f, 0)]
    [InlineData(100, 0.375f, 2)]
    public void EachFrameDrawsALeafPerVertexSlotInBatchesOf1023(int n, float coverage, float jitter)
    {
        var bush = Bush(n, coverage, jitter);
        var mesh = bush.GetComponent<MeshFilter>().sharedMesh;
        var world = mesh.vertices.Select(bush.transform.TransformPoint).ToList();
        for (int frame = 0; frame < 3; frame++)
        {
            Engine.RunFrame(0.02f);
            var slots = new HashSet<int>();
            // This is the batch count n·coverage rounded up to whole batches of 1023. 1500 leaves
            // give (1500 + 1022) / 1023 = 2, 2046 fills exactly 2, and 100 · 0.375 truncates to
            // 37, which gives 1.
            Assert.Equal(((int)(n * coverage) + 1022) / 1023, Graphics.Calls.Count);
            foreach (var k in Graphics.Calls)
            {
                Assert.InRange(k.matrices.Length, 1, 1023);
                foreach (var s in new[] { "_SpringTip", "_SummerTip", "_AutumnTip", "_WinterTip" })
                    Assert.Equal(k.matrices.Length, k.properties.GetVectorArray(s).Length);
                var mat = k.material;
                Assert.Equal((Color.green, 2, new Vector4(5, 5, 5, 0)), (mat.GetColor("_WinterBase"), mat.GetInt("_Season"), mat.GetVector("_WindSpeed")));
                foreach (var m in k.matrices)
                {
                    // The leaf's origin must lie exactly jitter/10 from one vertex's world point,
                    // 0.2 for jitter 2, so this recovers the vertex each leaf was drawn for.
                    int i = world.FindIndex(p => Mathf.Abs((p - m.MultiplyPoint3x4(Vector3.zero)).magnitude - jitter / 10) < 1e-3f);
                    // Leaf x runs along the normal, LeafSize long.
                    Assert.True(slots.Add(i) && (m.MultiplyVector(Vector3.right) * 2 - bush.transform.rotation * mesh.normals[i]).magnitude < 1e-4f);
                }
            }
            // Every frame of the three must cover the truncated n·coverage distinct vertices
            // again, not just the first frame.
            Assert.Equal((int)(n * coverage), slots.Count);
        }
    }

    [Fact]
    public void EditorRebuildsOnceEditsSettleAndDrawsNothingMeanwhile()
    {
        // drawn collects the total leaves per frame. 600 is 1500 · 0.4; the 0.5 setting never
        // appears because 0.4 replaced it within the wait.
        Application.isPlaying = false; // in the editor
        var bush = Bush(1500, 1);
        List<int> drawn = new();
        void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                Engine.RunFrame(0.05f);
                drawn.Add(Graphics.Calls.Sum(k => k.matrices.Length));
                bush.gameObject.SendMessage("OnDrawGizmosSelected");
            }
        }
        Frames(3);
        // m23 is the z translation of the first leaf, used after the move to show the rebuild
        // picked up the new transform.
        float z = Graphics.Calls[0].matrices[0].m23;
        bush.Coverage = 0.5f;
        Frames(1);
        bush.Coverage = 0.4f;
        Frames(3);
        bush.transform.position += Vector3.forward;
        Frames(3);
        // A change waits 0.1 s (two frames), then rebuilds once.
        Assert.Equal(new[] { 1500, 0, 1500, 1500, 0, 0, 600, 600, 0, 600 }, drawn);
        Assert.Equal(z + 1, Graphics.Calls[0].matrices[0].m23, 4);
    }

    [Fact]
    public void WalkingIntoABushSpawnsLeavesAtTheHitOncePerEmissionRate()
    {
        Spy.Log.Clear();
        // The ground box is centred half a unit down with height 1, so its top is at y = 0.
        new GameObject("Ground") { transform = { position = Vector3.down / 2 } }.AddComponent<BoxCollider>().size = new Vector3(20, 1, 20);
        var bush = Prefab("Bush", typeof(RoundedCube), typeof(BoxCollider), typeof(BushCollision));
        bush.transform.position = new Vector3(0, 1, 1.5f);
        bush.GetComponent<BushCollision>().LeafParticles = Prefab("Leaves", typeof(Spy), typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        var player = Prefab("Player", typeof(CharacterController), typeof(PlayerController));
        var follow = Prefab("Camera", typeof(Camera), typeof(CameraFollow)).GetComponent<CameraFollow>();
        (follow.Target, follow.RotationAngle, follow.gameObject.tag, player.transform.position) = (player, 0, "MainCamera", Vector3.up);
        foreach (var g in new[] { bush, player, follow.gameObject }) g.SetActive(true);
        Input.SetKey(KeyCode.W, true);
        for (int i = 0; i < 60; i++) Engine.RunFrame(0.02f);
        // 60 frames of 0.02 s are 1.2 s. With spawns more than 0.1 s apart while the player pushes
        // into the bush, 8 to 10 are expected.
        Assert.InRange(Spy.Log.Count, 8, 10);
        for (int i = 0; i < Spy.Log.Count; i++)
            Assert.True((Spy.Log[i].Item2 - new Vector3(0, 1, 1)).magnitude < 1e-4f && Spy.Log[i].Item3.z < -0.99f && (i == 0 || Spy.Log[i].Item1 - Spy.Log[i - 1].Item1 > 0.0999f));
        // The chained assignment yields the assigned size. OnDrawGizmos is expected to copy it
        // onto the BoxCollider.
        var size = bush.GetComponent<RoundedCube>().Size = new Vector3(3, 1, 2);
        bush.SendMessage("OnDrawGizmos");
        Assert.Equal(size, bush.GetComponent<BoxCollider>().size);
    }
}
