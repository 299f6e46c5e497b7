/*
 * Builds a maze as scene objects under this transform. NewMaze creates a MazeGrid, links it with
 * the selected algorithm, puts the entry at the middle column of the last row and picks as exit
 * the row-0 cell farthest from the entry by passage count. It then stores the shortest
 * entry-to-exit path on the grid. BuildMaze creates one object per cell with walls on its closed
 * sides and a step counter on each path cell, then opens the entry and exit walls and can add a
 * door. Clear destroys the built objects so that Generate can build again.
 */
using System;
using UnityEngine;
using DefaultNamespace;

public class Maze : MonoBehaviour
{
    [Header("Generation")] 
    public MazeAlgorithm Algorithm;

    [Header("Layout")]
    [Space(10)]
    
    public Vector2Int MazeSize = new Vector2Int(4, 4);
    public float      CellSize    = 2f;
    public float      CellSpacing = 1f;
    
    [Header("Prefabs")]
    [Space(10)] 
    public GameObject Boundary;
    public GameObject Door;
    public GameObject TextCounter;

    [Header("Options")]
    public bool CreateDoorAtExit;
    
    
    GameObject      cellGroup;
    MazeGrid        _grid;
    GameObject[][] _cellObjects;
    Vector2Int      entryPos;
    Vector2Int      exitPos;

    private void Start()
    {
        Generate();
    }

    public void Generate()
    {
        // This returns early once a maze is built, but after Clear the destroyed cellGroup
        // compares equal to null in Unity, so a new maze is generated.
        if (cellGroup != null) return;
        
        // The array is indexed [row][column], the same layout MazeGrid uses.
        _cellObjects = new GameObject[MazeSize.y][];
        for (int i = 0; i < MazeSize.y; i++)
        {
            _cellObjects[i] = new GameObject[MazeSize.x];
        }
        
        NewMaze();
        BuildMaze();
    }

    public void Clear()
    {
        DestroyImmediate(cellGroup);
    }
    
    void NewMaze()
    {
        _grid = new MazeGrid(MazeSize.x, MazeSize.y);

        // An algorithm value not listed here leaves the grid without links.
        switch (Algorithm)
        {
            case MazeAlgorithm.BinaryTree:
                BinaryTree.On(_grid);
                break;
            case MazeAlgorithm.Sidewinder:
                Sidewinder.On(_grid);
                break;
        }
        
        // find the exit
        entryPos = new Vector2Int(Mathf.FloorToInt(MazeSize.x / 2f), MazeSize.y-1);
        
        // Example with a 4 by 4 maze: the entry is (2, 3), on the south edge, because row 0 is the
        // north edge.
        var start = _grid.GetCell(entryPos.x, entryPos.y);
        var goal = _grid.GetCell(entryPos.x, 0); // start at exit
        
        // Distances runs a fresh breadth-first search on every access, so it is read once and
        // reused.
        var distances = start.Distances;
        int maxDist = 0;
        // Only a strictly greater distance replaces goal, so ties keep the leftmost column, and
        // goal stays at (entry column, 0) if no cell beats 0.
        for (int c = 0; c < MazeSize.x; c++)
        {
            var newGoal = _grid.GetCell(c, 0);
            int newDist = distances[newGoal];
            
            if (newDist > maxDist)
            {
                maxDist = newDist;
                goal = newGoal;
            }
        }

        exitPos = new Vector2Int(goal.Column, goal.Row);
        // This replaces the grid's distances with the path cells only, and BuildCell places
        // counters from it.
        _grid.Distances = distances.PathTo(goal); // shortest path to exit
    }

    void BuildMaze()
    {
        cellGroup = new GameObject("cellGroup");
        cellGroup.transform.SetParent(transform);
        cellGroup.transform.localPosition = Vector3.zero;
        cellGroup.transform.localRotation = Quaternion.identity;

        foreach (MazeCell cell in _grid.EachCell())
        {
            var obj = BuildCell(cell);
            // Every cell's object must be stored before the entry and exit objects are looked up
            // below.
            _cellObjects[cell.Row][cell.Column] = obj;
        }

        var entryCell = _cellObjects[entryPos.y][entryPos.x];
        var exitCell = _cellObjects[exitPos.y][exitPos.x];
        
        //  remove entry boundary
        DestroyImmediate(entryCell.transform.Find("boundary_south").gameObject);
        
        // remove exit boundary
        DestroyImmediate(exitCell.transform.Find("boundary_north").gameObject);
        
        
        if (CreateDoorAtExit)
        {
            // The door goes at the world-space position of the exit cell's opened north wall.
            var pos = GetBoundaryPosition(exitCell, Direction.North);
            var rot = GetBoundaryRotation(exitCell, Direction.North);
            
            CreateDoor("door_exit", exitCell.transform, pos, rot);
        }
            
    }
    
    GameObject BuildCell(MazeCell cell)
    {
        // cell group
        GameObject go = new GameObject();
        go.name = $"cell_x{cell.Column}_y{cell.Row}";
        go.transform.parent = cellGroup.transform;
        
        // position and dimensions
        var posFlat = CellPosition(cell.Column, cell.Row);
        // CellPosition's height is dropped, so each cell root sits at y 0 and its walls are raised
        // by their offsets.
        go.transform.localPosition = new Vector3(posFlat.x, 0, posFlat.z);
        go.transform.localRotation = Quaternion.identity;
        
        
        // Walls sit halfway across the gap between cells. Example with CellSize 2 and CellSpacing
        // 1: the offset is 1.5, and each wall is centred at height 1 with a height of 2.
        var offset = (CellSize + CellSpacing) / 2f;
        Vector3 offsetNorth = new Vector3(0, CellSize/2, offset);
        Vector3 offsetSouth = new Vector3(0, CellSize/2, -offset);
        Vector3 offsetEast = new Vector3(offset, CellSize/2, 0);
        Vector3 offsetWest = new Vector3(-offset, CellSize/2, 0);
        
        // Walls are extended by the spacing at both ends, 4 long in the example, so they overlap
        // at the corners.
        Vector3 sizeZ = new Vector3(CellSize + CellSpacing * 2, CellSize, CellSpacing);
        Vector3 sizeX = new Vector3(CellSpacing, CellSize, CellSize + CellSpacing * 2);

        // North and west walls are built only on the outer edge, because inside the maze the
        // neighbour's south or east check already covers that shared edge, giving each edge one
        // wall.
        if (cell.North == null)
        {
            CreateBoundary("boundary_north", go.transform, offsetNorth, sizeZ);
        }

        if (cell.South == null || !cell.IsLinked(cell.South))
        {
            CreateBoundary("boundary_south", go.transform, offsetSouth, sizeZ);
        }
        
        if (cell.East == null || !cell.IsLinked(cell.East))
        {
            CreateBoundary("boundary_east", go.transform, offsetEast, sizeX);
        }
        
        if (cell.West == null)
        {
            CreateBoundary("boundary_west", go.transform, offsetWest, sizeX);
        }

        
        // Only cells on the stored entry-to-exit path get a step counter.
        if (_grid.Distances.Cells.Contains(cell))
        {
            var counter = Instantiate(TextCounter, go.transform);
            int count = _grid.Distances[cell];
            counter.GetComponent<TextCounter>().SetText(count.ToString());
        }


        return go;
    }

    GameObject CreateBoundary(string          name, Transform parent, Vector3 position,
                             Vector3         size)
    {
        var b = Instantiate(Boundary, position, Quaternion.identity);
        const int kSubDiv = 6;
        b.name = name;
        // With worldPositionStays false, the position given to Instantiate becomes a local offset
        // from the cell.
        b.transform.SetParent(parent, false);
        b.GetComponent<RoundedCube>().Size = size;
        // The wall is subdivided six times per unit along each axis, so a 4-long side gets 24
        // subdivisions.
        b.GetComponent<RoundedCube>().Subdivisions = new Vector3Int(
            Mathf.FloorToInt(size.x * kSubDiv), 
            Mathf.FloorToInt(size.y * kSubDiv),
            Mathf.FloorToInt(size.z * kSubDiv)
        );
        
        const float d = 0.025f;
        // The collider is 0.025 smaller than the wall's size on each axis.
        b.GetComponent<BoxCollider>().size = new Vector3(size.x - d, size.y - d, size.z - d);
        
        var rc = b.GetComponent<RoundedCube>();
        // The Boundary prefab must carry RoundedCube, BoxCollider and ProceduralBush components,
        // or these lookups return null.
        rc.Roundness = 2;
        rc.ForceUpdate();
        var bush = b.GetComponent<ProceduralBush>();
        bush.Flatten = 0.8f;
        bush.ForceUpdate();

        return b;
    }

    GameObject CreateDoor(string name, Transform parent, Vector3 position, Quaternion rotation)
    {
        GameObject go = Instantiate(Door, position, rotation);
        go.name = name;
        // SetParent keeps the door's world position and rotation here, unlike the walls.
        go.transform.SetParent(parent);
        
        return go;
    }

    Vector3 GetBoundaryPosition(GameObject cell, Direction direction)
    {
        // This works in world space from the cell's transform, which is why the door is
        // instantiated without a local offset.
        var pos = cell.transform.position;
        var rot = cell.transform.rotation;
        var offset = (CellSize + CellSpacing) / 2f;
        switch(direction)
        {
            case Direction.North:
                pos += rot * (Vector3.forward * offset);
                break;
            case Direction.South:
                pos += rot * (Vector3.back * offset);
                break;
            case Direction.East:
                pos += rot * (Vector3.right * offset);
                break;
            case Direction.West:
                pos += rot * (Vector3.left * offset);
                break;
        }

        return pos;
    }

    Quaternion GetBoundaryRotation(GameObject cell, Direction direction)
    {
        var rot = cell.transform.rotation;
        // North keeps the cell's own rotation, and the other directions turn about the cell's up
        // axis.
        switch (direction)
        {
            case Direction.South:
                rot *= Quaternion.AngleAxis(180, cell.transform.up);
                break;
            case Direction.East:
                rot *= Quaternion.AngleAxis(90, cell.transform.up);
                break;
            case Direction.West:
                rot *= Quaternion.AngleAxis(270, cell.transform.up);
                break;
        }

        return rot;
    }
    
    private void OnDrawGizmos()
    {
        Gizmos.matrix = transform.localToWorldMatrix;
        Gizmos.color = new Color(1, 0, 0, 0.5f);

        for (int r = 0; r < MazeSize.y; r++)
        {
            for (int c = 0; c < MazeSize.x; c++)
            {
                // Draws one cube for every grid slot from MazeSize, whether or not a maze has been
                // built.
                Gizmos.DrawWireCube(CellPosition(c, r), Vector3.one * CellSize);
            }
        }
    }

    Vector3 CellPosition(int col, int row)
    {
        Vector2 gridPos = new Vector2(col, row);
        // Both terms are the same as gridPos * (CellSize + CellSpacing), the distance between cell
        // centres.
        gridPos = (gridPos * CellSize) + (gridPos * CellSpacing);
        // start at centre or 'origin' of grid then offset by cell size and spacing.
        gridPos -= new Vector2(MazeSize.x - 1, MazeSize.y - 1) * (CellSpacing + CellSize)/2; 
        // Example with 4 columns, CellSize 2 and spacing 1: column 0 lands at x -4.5 and column 3
        // at 4.5, and rows are negated so row 0 lies at +z, the north side.
        return new Vector3(gridPos.x, CellSize / 2, -gridPos.y);
    }
}

public enum Direction
{
    North,
    South,
    East,
    West
}
