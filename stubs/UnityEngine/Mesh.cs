// Stands in for Unity's engine: written from this project's callers.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Keeps its data and draws nothing.</summary>
    public sealed class Mesh : Object
    {
        private readonly Dictionary<int, Vector2[]> uvs = new Dictionary<int, Vector2[]>();
        private Vector3[] vertexData = new Vector3[0];
        private int[] triangleData = new int[0];
        private Color[] colorData = new Color[0];

        // Arrays go in and out as copies, as in the engine.
        public Vector3[] vertices { get => (Vector3[])vertexData.Clone(); set => vertexData = (Vector3[])value.Clone(); }
        public int[] triangles { get => (int[])triangleData.Clone(); set => triangleData = (int[])value.Clone(); }
        public Color[] colors { get => (Color[])colorData.Clone(); set => colorData = (Color[])value.Clone(); }

        public void SetVertices(List<Vector3> inVertices) => vertexData = inVertices.ToArray();
        public void SetVertices(Vector3[] inVertices) => vertices = inVertices;
        /// <summary>
        /// The submesh index is ignored, so each call replaces the single triangle list, while
        /// Unity keeps a separate list for each submesh.
        /// </summary>
        public void SetTriangles(List<int> inTriangles, int submesh) => triangleData = inTriangles.ToArray();
        public void SetTriangles(int[] inTriangles, int submesh) => triangles = inTriangles;
        public void SetUVs(int channel, Vector2[] inUVs) => uvs[channel] = (Vector2[])inUVs.Clone();
        public void GetUVs(int channel, List<Vector2> outUVs)
        {
            outUVs.Clear();
            if (uvs.TryGetValue(channel, out var kept))
                outUVs.AddRange(kept);
        }
        public void SetColors(Color[] inColors) => colors = inColors;

        /// <summary>
        /// This does nothing here, whereas Unity recomputes the bounds from the vertices.
        /// </summary>
        public void RecalculateBounds() { }
        public void RecalculateNormals() { }
        /// <summary>The data stays readable here.</summary>
        public void UploadMeshData(bool markNoLongerReadable) { }
    }
}
