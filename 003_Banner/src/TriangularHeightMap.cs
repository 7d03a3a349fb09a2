using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Ground mesh over a lattice of size.x by size.y height points starting at the transform; every
/// odd row is shifted by half a step in x, so neighbouring rows make triangles. Point (x, y) is
/// vertex x * size.y + y.
/// </summary>
[RequireComponent(typeof(MeshFilter))]
public sealed class TriangularHeightMap : MonoBehaviour
{
    [SerializeField] private Vector2Int size = new Vector2Int(20, 20);
    [SerializeField] private Vector2 step = new Vector2(0.5f, 0.433f);

    private Mesh mesh;
    private Vector3[] vertices;

    public Vector2Int Size => size;

    public Vector3 CellCoordToPosition(int x, int y)
    {
        return GetVertices()[x * size.y + y] + transform.position;
    }

    public void SetHeight(int x, int y, float height)
    {
        GetVertices()[x * size.y + y].y = height;
        mesh.vertices = vertices;
        mesh.RecalculateNormals();
    }

    private void Awake()
    {
        GetVertices();
    }

    /// <summary>
    /// The flat mesh is built on first use, so heights can be set before Awake too.
    /// </summary>
    private Vector3[] GetVertices()
    {
        if (vertices == null)
        {
            BuildMesh();
        }
        return vertices;
    }

    private void BuildMesh()
    {
        vertices = new Vector3[size.x * size.y];
        for (int x = 0; x < size.x; x++)
        {
            for (int y = 0; y < size.y; y++)
            {
                vertices[x * size.y + y] = new Vector3(x * step.x + (y % 2) * step.x * 0.5f, 0.0f, y * step.y);
            }
        }
        var triangles = new List<int>();
        for (int x = 0; x < size.x - 1; x++)
        {
            for (int y = 0; y < size.y - 1; y++)
            {
                // a and b are neighbours in row y, c and d above them in row y + 1; the shifted row
                // decides which diagonal splits the quad. Both triangles wind clockwise from above.
                var a = x * size.y + y;
                var b = a + size.y;
                var c = a + 1;
                var d = b + 1;
                if (y % 2 == 0)
                {
                    triangles.AddRange(new[] { a, c, b, b, c, d });
                }
                else
                {
                    triangles.AddRange(new[] { a, c, d, a, d, b });
                }
            }
        }
        mesh = new Mesh { name = "height map" };
        mesh.vertices = vertices;
        mesh.triangles = triangles.ToArray();
        mesh.RecalculateNormals();
        GetComponent<MeshFilter>().sharedMesh = mesh;
    }
}
