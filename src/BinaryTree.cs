/*
 * Links every cell to its north or east neighbour, picked at random when both exist. The cell in
 * row 0 and the last column has neither and adds no link of its own.
 */
using System.Collections.Generic;
using UnityEngine;

public class BinaryTree
{
    public static void On(MazeGrid grid)
    {
        foreach (var cell in grid.EachCell())
        {
            var neighbors = new List<MazeCell>();

            if (cell.North != null) neighbors.Add(cell.North);
            if (cell.East != null) neighbors.Add(cell.East);

            if (neighbors.Count > 0)
            {
                // The integer Random.Range excludes its upper bound, so index is 0 or 1 when both
                // neighbours exist.
                var index = Random.Range(0, neighbors.Count);
                var neighbor = neighbors[index];

                cell.Link(neighbor);
            }
        }
    }
}
