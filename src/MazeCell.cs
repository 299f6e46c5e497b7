/*
 * A maze cell with references to its four grid neighbours and a set of linked cells, which are the
 * open passages. Link and Unlink update both cells by default by calling back on the other cell
 * with bidirectional false. Distances runs a breadth-first search over the links and records, for
 * every reachable cell, how many passages separate it from this one.
 */
using System.Collections.Generic;
using System.Linq;
using DefaultNamespace;

public class MazeCell
{
    public MazeCell North;
    public MazeCell South;
    public MazeCell East;
    public MazeCell West;

    private int                         _row;
    private int                         _column;
    /// <summary>
    /// The dictionary is used as a set, and every stored value is true.
    /// </summary>
    private Dictionary<MazeCell, bool> _links = new Dictionary<MazeCell, bool>();
    
    public MazeCell(int column, int row)
    {
        _column = column;
        _row = row;
    }

    public int Row
    {
        get { return _row; }
    }
    
    public int Column
    {
        get { return _column; }
    }

    public Dictionary<MazeCell, bool>.KeyCollection Links
    {
        get { return _links.Keys; }
    }

    public bool IsLinked(MazeCell mazeCell)
    {
        if (mazeCell == null) return false;
        
        return Links.Contains(mazeCell);
    }

    public List<MazeCell>               Neighbors
    {
        get
        {
            var list = new List<MazeCell>();

            if (North != null) list.Add(North);
            if (South != null) list.Add(South);
            if (East != null) list.Add(East);
            if (West != null) list.Add(West);

            return list;
        }
    }

    // Creates link between cells. Bidirectionality defaults to true.
    public void Link(MazeCell mazeCell, bool bidirectional = true)
    {
        // Dictionary.Add throws on a key that is already present, so linking the same pair twice
        // throws.
        _links.Add(mazeCell, true);
        if (bidirectional) mazeCell.Link(this, false);
    }

    // Remove link between cells. Bidirectionality defaults to true.
    public void Unlink(MazeCell mazeCell, bool bidirectional = true)
    {
        // Removing a cell that is not linked does nothing.
        _links.Remove(mazeCell);
        if (bidirectional) mazeCell.Unlink(this, false);
    }

    public Distances Distances
    {
        get
        {
            Distances dist  = new Distances(this);
            List<MazeCell>  frontier = new List<MazeCell>();
            
            frontier.Add(this);

            // Each round handles cells one step further out, and the search stops when a round
            // finds no new cells.
            while (frontier.Any())
            {
                List<MazeCell> newFrontier = new List<MazeCell>();

                foreach (var cell in frontier)
                {
                    foreach (var link in cell.Links)
                    {
                        // Breadth-first order reaches a cell first by its fewest steps, so a
                        // recorded cell is never updated, and cells that are not connected never
                        // get an entry.
                        if (!dist.Cells.Contains(link))
                        {
                            dist[link] = dist[cell] + 1;
                            newFrontier.Add(link);
                        }
                    }
                }
                
                frontier = newFrontier; // loop until frontier is empty
            }

            return dist;
        }
    }
}
