/*
 * Sparse grid of integer markers keyed by cell coordinates, where an absent cell reads as 0.
 * Setting 0 removes the entry, so only non-zero values are stored, and only positive ones count as
 * marked for GetCoordList and Add.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
namespace Model.Battle
{
    public class MarkersSet
    {
        private readonly Dictionary<Vector2Int, int> elements = new Dictionary<Vector2Int, int>();
        public int this[int x, int y]
        {
            get
            {
                return GetElement(new Vector2Int(x, y));
            }
            set
            {
                SetElement(new Vector2Int(x, y), value);
            }
        }
        public int this[Vector2Int coord]
        {
            get
            {
                return GetElement(coord);
            }
            set
            {
                SetElement(coord, value);
            }
        }
        /// <summary>
        /// Each listed coordinate is marked with 1; a duplicate just sets it again.
        /// </summary>
        public MarkersSet(List<Vector2Int> list = null)
        {
            list?.ForEach((Vector2Int coord) =>
            {
                SetElement(coord, 1);
            });
        }
        public void Clear()
        {
            elements.Clear();
        }
        /// <summary>
        /// Copies only positive markers and keeps existing entries: if this set already holds a
        /// coordinate, even with a negative value, that value is not replaced.
        /// </summary>
        public void Add(MarkersSet markers)
        {
            foreach (var element in markers.elements)
            {
                if (element.Value <= 0)
                {
                    continue;
                }
                if (elements.ContainsKey(element.Key) == false)
                {
                    elements.Add(element.Key, element.Value);
                }
            }
        }
        /// <summary>
        /// The order follows dictionary enumeration, not coordinate order.
        /// </summary>
        public List<Vector2Int> GetCoordList()
        {
            return elements.Where((KeyValuePair<Vector2Int, int> element) =>
            {
                return element.Value > 0;
            }).Select(element =>
            {
                return element.Key;
            }).ToList();
        }
        private void SetElement(Vector2Int coord, int value)
        {
            // Zero is never stored, which keeps the dictionary limited to marked cells.
            if (value == 0)
            {
                if (elements.ContainsKey(coord))
                {
                    elements.Remove(coord);
                }
                return;
            }
            if (elements.ContainsKey(coord))
            {
                elements[coord] = value;
            } else
            {
                elements.Add(coord, value);
            }
        }
        private int GetElement(Vector2Int coord)
        {
            if (elements.ContainsKey(coord))
            {
                return elements[coord];
            }
            return 0;
        }
    }
}
