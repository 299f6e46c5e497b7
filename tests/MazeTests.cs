/*
 * Tests maze generation. Build makes a seeded 5 by 4 maze at (7, 0, -3), turned about y, with
 * inactive door, boundary and step-counter prefabs, and runs one frame so the maze is generated.
 * The test reads cells and walls back by name, collects the open passages, and uses Flood to check
 * that the maze is perfect, where the exit is, and which cells carry step labels. Prefab is shared
 * with BushTests.
 */
using System.Collections.Generic;
using System.Linq;
using DefaultNamespace;
using TMPro;
using UnityEngine;
using Xunit;

public class MazeTests : SceneTest
{
    /// <summary>
    /// The object is left inactive so a test can fill in fields and add components before
    /// activating it.
    /// </summary>
    internal static GameObject Prefab(string name, params System.Type[] parts)
    {
        var g = new GameObject(name);
        g.SetActive(false);
        foreach (var t in parts) g.AddComponent(t);
        return g;
    }

    // 5 by 4 cells at (7, 0, -3); cell i is column i % 5, row i / 5.
    static Maze Build(MazeAlgorithm a, int seed, float turn)
    {
        Random.InitState(seed);
        var m = new GameObject("Maze") { transform = { position = new Vector3(7, 0, -3), rotation = Quaternion.Euler(0, turn, 0) } }.AddComponent<Maze>();
        (m.Algorithm, m.MazeSize, m.CreateDoorAtExit, m.Door) = (a, new Vector2Int(5, 4), true, Prefab("Door"));
        m.Boundary = Prefab("Boundary", typeof(RoundedCube), typeof(ProceduralBush), typeof(BoxCollider));
        m.TextCounter = Prefab("TextCounter", typeof(TextCounter), typeof(TextMeshPro));
        m.TextCounter.GetComponent<TextCounter>().TextObject = m.TextCounter;
        Engine.RunFrame(0.02f);
        return m;
    }

    // Steps from one cell over the open passages.
    static int[] Flood(int from, List<(int, int)> open)
    {
        var d = Enumerable.Repeat(-1, 20).ToArray();
        d[from] = 0;
        for (int n = 0; n < 40; n++)
            foreach (var (a, b) in open.Concat(open.Select(e => (e.Item2, e.Item1))))
                if (d[a] >= 0 && d[b] < 0) d[b] = d[a] + 1;
        return d;
    }

    [Theory]
    [InlineData(MazeAlgorithm.BinaryTree, 1, 0)]
    [InlineData(MazeAlgorithm.BinaryTree, 2, 90)]
    [InlineData(MazeAlgorithm.Sidewinder, 1, 0)]
    [InlineData(MazeAlgorithm.Sidewinder, 2, 90)]
    public void StartBuildsAPerfectMazeWithWallsDoorStepsAndGizmos(MazeAlgorithm a, int seed, float turn)
    {
        var m = Build(a, seed, turn);
        var group = m.transform.Find("cellGroup");
        Transform Cell(int i) => group.Find($"cell_x{i % 5}_y{i / 5}");
        bool Wall(int i, string side) => Cell(i).Find("boundary_" + side) != null;
        var open = new List<(int, int)>();
        int walls = 0;
        for (int i = 0; i < 20; i++)
        {
            int c = i % 5, r = i / 5;
            // Cells are 3 apart and centred on the maze: columns at x = -6 to 6, rows at z = 4.5
            // down to -4.5.
            Assert.Equal(new Vector3(c * 3 - 6, 0, 4.5f - r * 3), Cell(i).localPosition);
            if (c < 4 && !Wall(i, "east")) open.Add((i, i + 1));
            if (r < 3 && !Wall(i, "south")) open.Add((i, i + 5));
            Assert.Equal(c == 0, Wall(i, "west"));
            // The last column always has an east wall. The bottom row has south walls except in
            // column 2, which is the entrance at cell 17 where Flood starts.
            Assert.True((c < 4 || Wall(i, "east")) && (r < 3 || Wall(i, "south") == (c != 2)));
            foreach (var w in Enumerable.Range(0, Cell(i).childCount).Select(Cell(i).GetChild).Where(t => t.name.StartsWith("boundary_")))
            {
                // Names ending in "th" are north and south walls, 4 wide and 1 deep; east and west
                // walls are turned the other way. The subdivisions are 6 per metre, with 12 in
                // height, and the collider is 0.025 smaller than the wall on each axis.
                var size = w.name.EndsWith("th") ? new Vector3(4, 2, 1) : new Vector3(1, 2, 4);
                var cube = w.GetComponent<RoundedCube>();
                Assert.Equal((size, new Vector3Int((int)size.x * 6, 12, (int)size.z * 6), 2, 0.8f, size - Vector3.one * 0.025f),
                    (cube.Size, cube.Subdivisions, cube.Roundness, w.GetComponent<ProceduralBush>().Flatten, w.GetComponent<BoxCollider>().size));
                Assert.True((w.forward - m.transform.forward).magnitude < 1e-4f);
                walls++;
            }
        }
        var steps = Flood(17, open);
        // Nineteen passages joining all 20 cells form a spanning tree, so each pair of cells has
        // exactly one route.
        Assert.Equal(19, open.Count);
        Assert.DoesNotContain(-1, steps);
        // The exit is the top-row cell farthest from the entrance. OrderByDescending keeps ties in
        // order, so the lowest column wins.
        int exit = Enumerable.Range(0, 5).OrderByDescending(c => steps[c]).First();
        var toExit = Flood(exit, open);
        for (int i = 0; i < 20; i++)
        {
            Assert.Equal(i < 5 && i != exit, Wall(i, "north"));
            var step = Cell(i).Find("TextCounter(Clone)")?.GetComponent<TextMeshPro>().text;
            // A cell lies on the entrance-to-exit path exactly when its distances to both ends add
            // up to the path length. Only those cells get a label, showing their step count from
            // the entrance.
            Assert.Equal(steps[i] + toExit[i] == steps[exit] ? $"{steps[i]}" : null, step);
        }
        Assert.True((Cell(exit).Find("door_exit").localPosition - new Vector3(0, 0, 1.5f)).magnitude < 1e-4f);
        // The outer edges number 2·(5 + 4) = 18, less entry and exit, giving 16. The inner edges
        // number 4·4 + 5·3 = 31, less 19 passages, giving 12. That is 28 walls in all.
        Assert.Equal(16 + 31 - 19, walls); // outer edges less entry and exit, inner edges less passages
        Engine.RunFrame(0.02f); // Start draws as well in the walls' first frame
        Engine.RunFrame(0.02f); // a leaf on each of a wall's 1184 vertices
        // Each wall's subdivisions are 24, 12, 6 or the same numbers across the other axes. That
        // gives the 1184 vertices checked in BushTests, and one leaf per vertex at full coverage.
        Assert.Equal(walls * 1184, Graphics.Calls.Sum(k => k.matrices.Length));
        m.Clear();
        m.Generate();
        m.gameObject.SendMessage("OnDrawGizmos");
        // Clear destroys the old group, which then compares equal to null, and Generate builds a
        // new group of 20 cells.
        Assert.True(group == null && m.transform.Find("cellGroup").childCount == 20);
        // One 2-unit wire cube per cell is expected, drawn at height 1. Another gizmo must start
        // at the world position of the first cell, raised to y = 1.
        Assert.Equal(20, Gizmos.Calls.Count(k => k.kind == "WireCube" && k.size == Vector3.one * 2 && k.points[0].y == 1));
        Assert.Contains(Gizmos.Calls, k => (k.points[0] - m.transform.TransformPoint(new Vector3(-6, 1, 4.5f))).magnitude < 1e-4f);
    }
}
