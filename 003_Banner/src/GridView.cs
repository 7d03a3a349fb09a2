/*
 * Stores a set of grid point offsets relative to its own transform. The indexer returns a point's
 * world position by adding the transform position, without applying rotation. Generate fills the
 * offsets as a rows-by-columns layout centred on the origin, where size.x is the number of rows
 * along Z and size.y is the number of columns along X. Gizmos draw the stored points in yellow and
 * the layout Generate would produce in gray.
 */
using System;
using UnityEngine;

public sealed class GridView : MonoBehaviour
{
    [SerializeField] private Vector3[] grid;
    [SerializeField] private Vector2Int size = new Vector2Int(4, 4);
    [SerializeField] private Vector2 scale = new Vector2(1, 1);

    /// <summary>
    /// A null array is reported as empty, so callers that loop over it run zero times.
    /// </summary>
    public Vector3[] GridPoints => grid ?? Array.Empty<Vector3>();
    public Vector3 Position => transform.position;

    public Vector3 this[int idx] => GridPoints[idx] + Position;

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;
        if (grid != null)
        {
            foreach (var point in grid)
            {
                Gizmos.DrawWireCube(point + transform.position, new Vector3(1f, 0.1f, 1f));
            }
        }
        
        Gizmos.color = Color.gray;
        for (var r = 0; r < size.x; r++)
        {
            for (var c = 0; c < size.y; c++)
            {
                Gizmos.DrawWireSphere(transform.position + new Vector3((c - ((size.y - 1f) * 0.5f)) * scale.y, 0f, (r - ((size.x - 1f) * 0.5f)) * scale.x), .3f);
            }
        }
    }
    
    [ContextMenu("Generate grid")]
    public void Generate()
    {
        var grid = new System.Collections.Generic.List<Vector3>(size.x * size.y); 
        for (var r = 0; r < size.x; r++)
        {
            for (var c = 0; c < size.y; c++)
            {
                // Offsets are centred around zero. With size 4×4 and scale 1, X takes the values
                // -1.5, -0.5, 0.5 and 1.5, and the index order is r * size.y + c.
                grid.Add(new Vector3((c - ((size.y - 1f) * 0.5f)) * scale.y, 0f, (r - ((size.x - 1f) * 0.5f)) * scale.x));
            }
        }

        this.grid = grid.ToArray();
    }
}
