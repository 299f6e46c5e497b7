using System.Collections.Generic;
using Random = UnityEngine.Random;
using UnityEngine;

/// <summary>
/// Sidewinder generator: builds horizontal runs row by row and closes each run by carving north
/// from one member.
/// </summary>
public class Sidewinder
{
    /// <summary>
    /// The run is closed when Random.Range(0, maxRun - 1) returns 0; with 5 that is a 1-in-4 chance
    /// per cell.
    /// </summary>
    public static int maxRun = 5;
    
    public static void On(MazeGrid grid)
    {
        foreach (var row in grid.EachRow())
        {
            List<MazeCell> run = new List<MazeCell>();

            foreach (var cell in row)
            {
                run.Add(cell);
                bool eastBoundary = cell.East == null;
                bool northBoundary = cell.North == null;

                // Randomly close out the current run and punch through to the north.
                // if we hit the eastern edge, we must close out the run.
                if (eastBoundary || (!northBoundary && Random.Range(0, maxRun - 1) == 0))
                {
                    var member = run[Random.Range(0, run.Count)];
                    // On the top row there is no north cell, so closing a run there carves
                    // nothing.
                    if (member.North != null)
                        member.Link(member.North);

                    run.Clear();
                }
                else
                {
                    // Reached only when an east neighbour exists, because a missing one closes the
                    // run above.
                    cell.Link(cell.East);
                }
            }
        }
    }
}
