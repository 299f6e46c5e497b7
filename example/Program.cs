// The start: does the engine's part for one scene of the game. It builds the scene from the real
// scripts, plays it for a second and a half with W held, then prints what the scene holds.
using System;
using System.Linq;
using System.Text;
using DefaultNamespace;
using TMPro;
using UnityEngine;

static class Program
{
    static void Main()
    {
        // Top face at y 0: centre -0.5, one unit high, 30 by 30 wide.
        var ground = new GameObject("Ground");
        ground.transform.position = new Vector3(0, -0.5f, 0);
        ground.AddComponent<BoxCollider>().size = new Vector3(30, 1, 30);

        var maze = new GameObject("Maze").AddComponent<Maze>();
        maze.Algorithm = MazeAlgorithm.BinaryTree;
        maze.MazeSize = new Vector2Int(4, 4);
        maze.CreateDoorAtExit = true;
        maze.Boundary = BoundaryPrefab();
        maze.Door = Prefab("Door");
        maze.TextCounter = TextCounterPrefab();

        // The player stands south of the entry, facing north.
        var player = new GameObject("Player") { tag = "Player" };
        player.transform.position = new Vector3(1.5f, 1, -8);
        player.AddComponent<CharacterController>();
        player.AddComponent<PlayerController>();
        player.AddComponent<Animator>();
        player.AddComponent<PlayerAnimator>();
        var blob = new GameObject("BlobShadow");
        blob.transform.SetParent(player.transform, false);
        var shadowPlane = new GameObject("ShadowPlane");
        shadowPlane.transform.SetParent(blob.transform, false);
        blob.AddComponent<BlobShadow>().ShadowPlane = shadowPlane;

        var camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.AddComponent<Camera>();
        var follow = camera.AddComponent<CameraFollow>();
        follow.Target = player;
        follow.RotationAngle = 0;

        Input.SetKey(KeyCode.W, true);
        // Ninety frames of 1/60 s make the second and a half, with W held in every one of them.
        for (int frame = 0; frame < 90; frame++) Engine.RunFrame(1 / 60f);

        PrintMaze(maze.transform.Find("cellGroup"), maze.MazeSize);
        var animation = player.GetComponent<Animator>().GetInteger(Animator.StringToHash("animation"));
        Console.WriteLine($"Player at {player.transform.position}, state {player.GetComponent<PlayerController>().PlayerState}, animation {animation}");
        Console.WriteLine($"Shadow at {shadowPlane.transform.position}");
        Console.WriteLine($"Camera at {camera.transform.position}, looking {camera.transform.forward}");
        Console.WriteLine($"Leaves drawn this frame: {Graphics.Calls.Sum(c => c.matrices.Length)} in {Graphics.Calls.Count} instanced calls");
    }

    static GameObject Prefab(string name)
    {
        var prefab = new GameObject(name);
        // Left inactive, it acts as a prefab: its own behaviours stay asleep, and Instantiate
        // makes active clones.
        prefab.SetActive(false);
        return prefab;
    }

    static GameObject BoundaryPrefab()
    {
        var boundary = Prefab("Boundary");
        boundary.AddComponent<MeshFilter>();
        boundary.AddComponent<MeshRenderer>();
        boundary.AddComponent<RoundedCube>();
        var bush = boundary.AddComponent<ProceduralBush>();
        bush.LeafMesh = new Mesh { name = "Leaf" };
        bush.LeafShader = Shader.Find("Leaf");
        boundary.AddComponent<BoxCollider>();
        var leafParticles = Prefab("LeafParticles");
        // The particles are not under the boundary, so every cloned boundary shares this one
        // ParticleSystem.
        boundary.AddComponent<BushCollision>().LeafParticles = leafParticles.AddComponent<ParticleSystem>();
        return boundary;
    }

    static GameObject TextCounterPrefab()
    {
        var counter = Prefab("TextCounter");
        var text = new GameObject("TextObject");
        // As a child, the text is cloned with the counter, and each clone's TextObject points at
        // its own copy.
        text.transform.SetParent(counter.transform, false);
        text.AddComponent<TextMeshPro>();
        counter.AddComponent<TextCounter>().TextObject = text;
        return counter;
    }

    // Draws the maze from the objects it built: walls, the door, and each cell's step number.
    static void PrintMaze(Transform cells, Vector2Int size)
    {
        // Row 0 is the north row, holding the exit; a missing cell makes Find on null throw.
        Transform Cell(int c, int r) => cells.Find($"cell_x{c}_y{r}");
        bool Wall(int c, int r, string side) => c >= 0 && c < size.x && r >= 0 && r < size.y && Cell(c, r).Find("boundary_" + side) != null;
        string Step(int c, int r) => Cell(c, r).Find("TextCounter(Clone)")?.Find("TextObject").GetComponent<TextMeshPro>().text ?? "";

        var map = new StringBuilder();
        // The extra pass draws the bottom edge, then breaks.
        for (int r = 0; r <= size.y; r++)
        {
            for (int c = 0; c < size.x; c++)
            {
                bool door = r < size.y && Cell(c, r).Find("door_exit") != null;
                // A shared wall may sit on either cell, so both are checked; Wall is false off the
                // grid.
                bool wall = Wall(c, r, "north") || Wall(c, r - 1, "south");
                map.Append(door ? "+DDD" : wall ? "+---" : "+   ");
            }
            map.AppendLine("+");
            if (r == size.y) break;
            for (int c = 0; c < size.x; c++)
                map.Append(Wall(c, r, "west") || Wall(c - 1, r, "east") ? "|" : " ").Append(Step(c, r).PadLeft(2).PadRight(3));
            map.AppendLine(Wall(size.x - 1, r, "east") ? "|" : " ");
        }
        Console.WriteLine($"Maze {size.x} by {size.y}: walls, the door (D) at the exit, and the step numbers of the path");
        Console.Write(map);
        for (int c = 0; c < size.x; c++)
        {
            // Entry: any south-row cell without a south wall.
            if (!Wall(c, size.y - 1, "south")) Console.WriteLine($"Entry: column {c}, row {size.y - 1}");
            if (Cell(c, 0).Find("door_exit") != null) Console.WriteLine($"Exit: column {c}, row 0, step {Step(c, 0)}");
        }
    }
}
