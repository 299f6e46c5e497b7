using System.Collections.Generic;

namespace DefaultNamespace
{
    /// <summary>
    /// Step counts from a root cell; the root has distance 0.
    /// </summary>
    public class Distances
    {
        private MazeCell                    _root;
        private Dictionary<MazeCell, int> _cells = new Dictionary<MazeCell, int>();

        public Distances(MazeCell root)
        {
            _root = root;
            _cells[root] = 0;
        }

        public int this[MazeCell cell]
        {
            get { return _cells[cell]; }
            set { _cells[cell] = value; }
        }

        public Dictionary<MazeCell, int>.KeyCollection Cells
        {
            get { return _cells.Keys; }
        }

        /// <summary>
        /// Walks back from goal through linked cells one step nearer the root each time, keeping
        /// only the cells of that shortest path with their distances.
        /// </summary>
        public Distances PathTo(MazeCell goal)
        {
            var current = goal;
            var breadcrumbs = new Distances(_root);
            breadcrumbs[current] = _cells[current];

            while (current != _root)
            {
                foreach (var neighbor in current.Links)
                {
                    if (_cells[neighbor] < _cells[current])
                    {
                        breadcrumbs[neighbor] = _cells[neighbor];
                        current = neighbor;
                        break;
                    }
                }
            }

            return breadcrumbs;
        }
    }
}
