// Stands in for Unity's engine: written from this project's callers.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Prints as its type name here; Unity prints position and size.
    /// </summary>
    [Serializable]
    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
        public Rect(Vector2 position, Vector2 size) : this(position.x, position.y, size.x, size.y) { }

        public Vector2 size => new Vector2(width, height);
        public Vector2 center => new Vector2(x + width / 2f, y + height / 2f);
        public float xMin => x;
        public float xMax => x + width;
        public float yMin => y;
        public float yMax => y + height;
    }
}
