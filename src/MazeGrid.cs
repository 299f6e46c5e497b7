/*
 * Holds a rectangular grid of MazeCell stored as [row][column]. The constructor creates the cells
 * and then sets each cell's compass neighbours, with row 0 to the north, so North is row-1 and
 * South is row+1. Neighbours beyond the edge are null through GetCell's bounds check. EachRow and
 * EachCell iterate lazily, row by row, and Distances holds whatever result other code assigns.
 */
using System;
using System.Collections.Generic;
using DefaultNamespace;
using UnityEngine;
using Random = UnityEngine.Random;

public class MazeGrid
{
    private MazeCell[][] _grid;
    private int          _rows;
    private int          _columns;

    private Distances _distances;
    
    public MazeGrid(int columns, int rows)
    {
        _columns = columns;
        _rows = rows;

        PrepareGrid();
        // ConfigureCells reads cells from _grid, so PrepareGrid has to run first.
        ConfigureCells();
    }

    public Distances Distances
    {
        get { return _distances; }
        set { _distances = value; }
    }

    public int Size()
    {
        return _rows * _columns;
    }

    public MazeCell GetCell(int x, int y)
    {
        // x is the column and y is the row. Out-of-range input returns null, and ConfigureCells
        // relies on that for the edge cells.
        if ((0 <= x && x < _columns) && (0 <= y && y < _rows))
        {
            return _grid[y][x];
        }

        return null;
    }

    public IEnumerable<MazeCell[]> EachRow()
    {
        for (int i = 0; i < _grid.Length; i++)
        {
            yield return _grid[i];
        }
    }

    public IEnumerable<MazeCell> EachCell()
    {
        foreach (var row in EachRow())
        {
            foreach (var cell in row)
            {
                yield return cell;
            }
        }
    }

    public MazeCell RandomCell()
    {
        // The integer Random.Range excludes its upper bound, so every cell is a possible result.
        int col = Random.Range(0, _columns);
        int row = Random.Range(0, _rows);

        return GetCell(col, row);
    }

    public void PrepareGrid()
    {
        MazeCell[][] arr = new MazeCell[_rows][]; // array of rows
        
        for (int r = 0; r < _rows; r++)
        {
            arr[r] = new MazeCell[_columns]; // array of cells (within a row)

            for (int c = 0; c < _columns; c++)
            {
                arr[r][c] = new MazeCell(c, r); // row number is hidden within each cell
            }
        }

        _grid = arr;
    }

    public void ConfigureCells()
    {
        foreach (var cell in EachCell())
        {
            int col = cell.Column;
            int row = cell.Row; 

            cell.North = GetCell(col, row-1);
            cell.South = GetCell(col, row+1);
            cell.East = GetCell(col+1, row);
            cell.West = GetCell(col-1, row);
        }
    }
}
