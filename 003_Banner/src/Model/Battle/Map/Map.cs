using System;
using System.Collections.Generic;
using Navigation;
using UnityEngine;
namespace Model.Battle.Map
{
    /// <summary>
    /// Navigation map in axial hex coordinates: each cell's terrain, the directions it can be left
    /// by, and the object standing on it.
    /// </summary>
    public sealed class Map
    {
        /// <summary>
        /// The six axial steps; an index is a direction, as in NeigbhorsAvailable's bits, and the
        /// opposite of direction i is (i + 3) % 6.
        /// </summary>
        public static readonly Vector2Int[] Neighbors =
        {
            new Vector2Int(1, 0),
            new Vector2Int(1, -1),
            new Vector2Int(0, -1),
            new Vector2Int(-1, 0),
            new Vector2Int(-1, 1),
            new Vector2Int(0, 1)
        };

        private readonly Cell[,] cells;

        /// <summary>
        /// Cells off the map read as this one: no terrain and never an object.
        /// </summary>
        private static readonly Cell OffMap = new Cell(new CellParameters());

        public Cell this[Vector2Int coord] => InRange(coord) ? cells[coord.x, coord.y] : OffMap;

        public Map(CellParameters[,] parameters)
        {
            cells = new Cell[parameters.GetLength(0), parameters.GetLength(1)];
            for (int x = 0; x < cells.GetLength(0); x++)
            {
                for (int y = 0; y < cells.GetLength(1); y++)
                {
                    cells[x, y] = new Cell(parameters[x, y]);
                }
            }
        }

        /// <summary>
        /// Steps between two cells: the largest of the three cube coordinate differences.
        /// </summary>
        public static int CubeDistance(Vector2Int a, Vector2Int b)
        {
            var dx = a.x - b.x;
            var dy = a.y - b.y;
            return (Math.Abs(dx) + Math.Abs(dy) + Math.Abs(dx + dy)) / 2;
        }

        public void SetObject(Vector2Int coord, ICellObject cellObject)
        {
            if (InRange(coord))
            {
                cells[coord.x, coord.y].CellObject = cellObject;
            }
        }

        /// <summary>
        /// A* search from from: the path is listed to first and from last. A target holding an
        /// object is reached on a cell next to it; with no way the list holds from alone.
        /// </summary>
        public List<Vector2Int> FindInvertedPath(Vector2Int from, Vector2Int to, TerrainType type)
        {
            var targetTaken = this[to].CellObject != null;
            // distances holds steps from from plus one, so zero still reads as not reached;
            // backSteps holds the direction back to the cell that reached a cell, plus one.
            var distances = new MarkersSet();
            var backSteps = new MarkersSet();
            var open = new PriorityQueueCustom<Vector2Int, int>();
            distances[from] = 1;
            open.Enqueue(from, 1 + CubeDistance(from, to));
            var end = from;
            while (open.Count > 0)
            {
                var coord = open.Dequeue();
                if (coord == to || (targetTaken && CubeDistance(coord, to) == 1))
                {
                    end = coord;
                    break;
                }
                var distance = distances[coord] + 1;
                for (int i = 0; i < Neighbors.Length; i++)
                {
                    var next = coord + Neighbors[i];
                    if (!this[coord].Parameters.Neigbhors.CanMoveToDirection(i) || !CanEnter(next, type))
                    {
                        continue;
                    }
                    if (distances[next] != 0 && distances[next] <= distance)
                    {
                        continue;
                    }
                    distances[next] = distance;
                    backSteps[next] = (i + 3) % Neighbors.Length + 1;
                    // CubeDistance never overestimates the steps left (next to a taken target it is
                    // one more on every cell alike), so the first end popped has a shortest path.
                    open.Enqueue(next, distance + CubeDistance(next, to));
                }
            }
            var path = new List<Vector2Int>();
            for (var coord = end; coord != from; coord += Neighbors[backSteps[coord] - 1])
            {
                path.Add(coord);
            }
            path.Add(from);
            return path;
        }

        private bool CanEnter(Vector2Int coord, TerrainType type)
        {
            return InRange(coord) && this[coord].Parameters.Type == type && this[coord].CellObject == null;
        }

        private bool InRange(Vector2Int coord)
        {
            return coord.x >= 0 && coord.y >= 0 && coord.x < cells.GetLength(0) && coord.y < cells.GetLength(1);
        }

        public sealed class Cell
        {
            public CellParameters Parameters { get; }
            public ICellObject CellObject { get; internal set; }

            public Cell(CellParameters parameters)
            {
                Parameters = parameters;
            }
        }
    }
}
