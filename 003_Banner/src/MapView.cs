/*
 * Holds the hex map's cells in a flat array indexed x * size.y + y, spawns a tile prefab for each
 * cell, and converts between cell coordinates and world positions in a skewed layout centred on
 * the transform. Changes made through SetData, Clear or an inspector size edit rebuild the tiles
 * and drop the cached navigation Map. Map is then rebuilt lazily from cell types and neighbor
 * flags. Map objects register in it through SetObject, and TouchObject forwards a touch to the
 * object in a cell. At Start, cell heights are baked into a TriangularHeightMap.
 */
using System.Linq;
using Model.Battle;
using Model.Battle.Map;
using UnityEngine;

public sealed class MapView : MonoBehaviour
{
    [SerializeField] private Vector2Int size = new Vector2Int(10, 10);
    [SerializeField] private TilesSettings settings;
    /// <summary>
    /// y is the row spacing, about √3/2 of the width for regular hexes; x is the column step, and
    /// each row shifts sideways by half of it.
    /// </summary>
    [SerializeField] private Vector2 cellSize = new Vector2(1.0f, 0.866f);
    [SerializeField] private float heightFactor = 0.2f;
    [SerializeField] private bool showGizmos = true;

    /// <summary>
    /// The layout that cells was last built with; CheckSize uses it to find a cell's old index
    /// after the size changes.
    /// </summary>
    [SerializeField, HideInInspector] private Vector2Int arraySize;
    [SerializeField, HideInInspector] private CellData[] cells;
    [SerializeField, HideInInspector] private GameObject[] tileObjects;
    
    [SerializeField] private TriangularHeightMap heightMap;
    
    public Vector2Int Size => size;

    public CellData this[int x, int y] => GetCellData(new Vector2Int(x, y));
    public CellData this[Vector2Int coord] => GetCellData(coord);
    
    private Map navigationMap;
    public Map Map => GetMap();

    public void SetData(Vector2Int newSize, CellData[] newCells)
    {
        // Throws when the array length does not match the size; arraySize is set as well, so
        // OnValidate's CheckSize sees a matching layout and keeps the data.
        if (newSize.x * newSize.y != newCells.Length)
        {
            throw new System.Exception();
        }
        cells = newCells;
        size = newSize;
        arraySize = newSize;
        UpdateTiles();
        navigationMap = null;
    }

    public void SetObject(Vector2Int coord, ICellObject cellObject)
    {
        Map.SetObject(coord, cellObject);
    }

    public void ClearObject(Vector2Int coord)
    {
        Map.SetObject(coord, null);
    }

    public void TouchObject(Vector2Int coord)
    {
        Map[coord].CellObject?.Touch();
    }
    
    private void UpdateTiles()
    {
        if (cells == null)
        {
            return;
        }
        DestroyAllTiles();
        tileObjects = new GameObject[cells.Length];
        for (int i = 0; i < cells.Length; i++)
        {
            var cell = cells[i];
            // i / size.y and i % size.y invert x * size.y + y: with size.y 10, i = 23 is cell (2,
            // 3).
            tileObjects[i] = CreateTile(cell.id, new Vector2Int(i / size.y, i % size.y), cell.height, 0);
        }
    }

    private GameObject CreateTile(string id, Vector2Int coord, int height, int rotation)
    {
        var prefab = settings.TryGetPrefab(id)?.CellPrefab.asset;
        // Ids with no prefab in settings leave a null slot in tileObjects.
        if (prefab == null)
        {
            return null;
        }
        var instance = Instantiate(prefab);
        instance.name = id;
        instance.transform.SetParent(transform);
        // Tiles face one of six 60° steps offset by 30°; UpdateTiles passes 0, so every tile gets
        // 30°.
        instance.transform.SetPositionAndRotation(CellCoordToPosition(coord, height), Quaternion.Euler(0.0f, rotation * 60.0f + 30.0f, 0.0f));
        if (!instance.TryGetComponent<ICellView>(out var view))
        {
            return instance;
        }
        view.SetMapView(this, coord);
        return instance;
    }

    [ContextMenu("Clear")]
    private void Clear()
    {
        cells = null;
        DestroyAllTiles();
        CheckSize();
        navigationMap = null;
    }

    private void OnValidate()
    {
        CheckSize();
    }

    private void CheckSize()
    {
        if (cells?.Length == size.x * size.y)
        {
            return;
        }
        var newCells = new CellData[size.x * size.y];
        for (int x = 0; x < size.x; x++)
        {
            for (int y = 0; y < size.y; y++)
            {
                var offset = x + y;
                // Corner cells are cut off as None at height -1, and the rest become Land at
                // height 0: with size 10×10, cells with x + y ≤ 4 or x + y ≥ 14 are cut off.
                var data = offset + 1 <= size.x * 0.5f || offset + 1 >= size.x + size.y - size.x * 0.5f
                    ? new CellData { height = -1, type = TerrainType.None, angle = 30 }
                    : new CellData { height = 0, type = TerrainType.Land, angle = 30 };
                // Old index uses arraySize, the layout before this resize, so a cell keeps its (x,
                // y) coordinate when the column height changes; a row past the old height is new.
                var targetCellId = x * arraySize.y + y; 
                if (cells != null && y < arraySize.y && targetCellId >= 0 && targetCellId < cells.Length && cells[targetCellId] != null)
                {
                    data = cells[targetCellId];
                }
                var index = x * size.y + y;
                newCells[index] = data;
            }   
        }
        cells = newCells;
        UpdateTiles();
        navigationMap = null;
        // arraySize catches up with size only after the remap, so the next resize maps from this
        // layout.
        arraySize = size;
    }

    private void Start()
    {
        RegenerateHeightMap();
    }

    private void RegenerateHeightMap()
    {
        if (heightMap != null)
        {
            SetHeightMap(heightMap);
        }
    }

    public int GetHeight(Vector2Int coord)
    {
        return GetCellData(coord).height;
    }

    public Vector3 CellCoordToPosition(float x, float y, float z = 0.0f)
    {
        // This float version serves the gizmos and uses the same formula as the Vector2Int
        // overload below.
        x -= size.x / 2;
        y -= size.y / 2;
        return new Vector3(x * cellSize.x + y * cellSize.x * 0.5f, z * heightFactor, y * cellSize.y) + transform.position;
    }

    public Vector3 CellCoordToPosition(Vector2Int coordinate, float height = 0.0f)
    {
        // Integer halves of the size centre the grid on the transform, and each y row shifts x by
        // half a cell. With size 10×10 and cellSize (1, 0.866), cell (6, 7) at height 0 lands at
        // (2, 0, 1.732) from the transform.
        coordinate.x -= size.x / 2;
        coordinate.y -= size.y / 2;
        return new Vector3(coordinate.x * cellSize.x + coordinate.y * cellSize.x * 0.5f, height * heightFactor, coordinate.y * cellSize.y) + transform.position;
    }

    public Vector2Int PositionToCellCoord(Vector3 position)
    {
        // Undoes CellCoordToPosition's skew to get a fractional (x, y), rounds it to the nearest
        // grid point, and passes the in-cell fraction, 0.5 at the centre, to ClosestHexShift,
        // which says whether the point belongs to a neighbor instead.
        position -= transform.position;
        var y = position.z / cellSize.y;
        var x = position.x / cellSize.x - position.z / cellSize.y * 0.5f;
        var fracX = x - Mathf.Round(x) + 0.5f;
        var fracY = y - Mathf.Round(y) + 0.5f;
        var shift = ClosestHexShift(new Vector2(fracX, fracY));
        return new Vector2Int((int)Mathf.Round(x) + size.x / 2, (int)Mathf.Round(y) + size.y / 2) + shift;
    }

    private Vector2Int ClosestHexShift(Vector2 point)
    {
        // The point is folded by mirroring across the diagonal and then the anti-diagonal,
        // collecting the neighbor each fold points to; a final edge test decides. A centre point
        // (0.5, 0.5) passes and stays in the rounded cell, while (0.05, 0.02) fails and moves by
        // (0, -1).
        Vector2Int shift = new Vector2Int(0, -1);
        if (point.y > point.x)
        {
            point = new Vector2(point.y, point.x);
            shift = new Vector2Int(-1, 0);
        }
        var comp = new Vector2(1.0f - point.x, 1.0f - point.y);
        if (point.y > comp.x)
        {
            point = new Vector2(comp.y, comp.x);
            shift += new Vector2Int(1, 1);
        }
        if ((point.x - 0.5f) / 2.0f + point.y > 0.0f)
        {
            return Vector2Int.zero;
        }
        return shift;
    }
    
    private Map GetMap()
    {
        // Built on first access after a change; every method that replaces cells sets
        // navigationMap to null, so the next Map call rebuilds it.
        if (navigationMap == null)
        {
            navigationMap = CreateMap();
        }

        return navigationMap;
    }

    private Map CreateMap()
    {
        var parameters = new CellParameters[size.x, size.y];
        for (int x = 0; x < size.x; x++)
        {
            for (int y = 0; y < size.y; y++)
            {
                var param = new CellParameters();
                var data = this[x, y];
                param.Type = data.type;
                param.Neigbhors = data.neigbhors;
                parameters[x, y] = param;
            }
        }
        return new Map(parameters);
    }

    private void SetHeightMap(TriangularHeightMap heightMap)
    {
        // Four probe points sit 0.004 around each height-map cell centre, so a centre on an edge
        // between hexes takes the highest of those cells, scaled by heightFactor.
        var vertices = new[]
        {
            new Vector3(0.004f, 0, 0.004f),
            new Vector3(-0.004f, 0, 0.004f),
            
            new Vector3(-0.004f, 0, -0.004f),
            new Vector3(0.004f, 0, -0.004f)
        };
        for (int x = 0; x < heightMap.Size.x; x++)
        {
            for (int y = 0; y < heightMap.Size.y; y++)
            {
                float maxHeight = float.MinValue;
                var centerPos = heightMap.CellCoordToPosition(x, y);
                foreach (var vertex in vertices)
                {
                    var coord = PositionToCellCoord(centerPos + vertex);
                    maxHeight = Mathf.Max(maxHeight, GetHeight(coord) * heightFactor);
                }
                heightMap.SetHeight(x, y, maxHeight);
            }
        }
    }

    private void OnDrawGizmosSelected()
    {
        if (!showGizmos)
        {
            return;
        }

        for (int x = 0; x < size.x; x++)
        {
            for (int y = 0; y < size.y; y++)
            {
                DrawCell(this[x, y], x, y);
            }
        }
    }

    private void DrawCell(CellData cellData, int x, int y)
    {
        var position = CellCoordToPosition(x, y, cellData.height);
        Gizmos.color = Color.white;
        // Cut-off cells are drawn gray and get no movement lines.
        if (GetCellData(x, y).type == TerrainType.None)
        {
            Gizmos.color = Color.gray;
        }
        Gizmos.DrawWireCube(position, new Vector3(cellSize.x * 0.9f, 0, cellSize.y * 0.9f));
        if (cellData.type == TerrainType.None)
        {
            return;
        }
        Gizmos.color = Color.green;
        for (int i = 0; i < Map.Neighbors.Length; i++)
        {
            var shift = Map.Neighbors[i];
            var neighborPosition = CellCoordToPosition(x + shift.x, y + shift.y, cellData.height);
            if (cellData.neigbhors.CanMoveToDirection(i))
            {
                // Lines run 45% of the way toward each allowed neighbor, so lines from two facing
                // cells stop short of meeting.
                Gizmos.DrawLine(position, Vector3.LerpUnclamped(position, neighborPosition, 0.45f));
            }
        }
    }

    public CellData GetCellData(int x, int y)
    {
        return GetCellData(new Vector2Int(x, y));
    }
        
    public CellData GetCellData(Vector2Int coord)
    {
        if (OutOfRange(coord))
        {
            return CellData.Empty;
        }
        var idx = coord.x * size.y + coord.y;
        // This also covers a cells array shorter than size implies.
        if (idx < 0 || idx >= cells.Length)
        {
            return CellData.Empty;
        }
        return cells[idx];
    }

    private bool OutOfRange(Vector2Int coord)
    {
        return coord.x < 0 || coord.y < 0 || coord.x >= size.x || coord.y >= size.y;
    }

    private void DestroyAllTiles()
    {
        if (tileObjects == null)
        {
            return;
        }
        foreach (var tile in tileObjects)
        {
            DestroySafe(tile);
        }
        tileObjects = null;
    }

    private void DestroySafe(GameObject tile)
    {
        // Destroy is meant for play mode; outside play mode in the editor, DestroyImmediate
        // removes the tiles at once.
        if (Application.isPlaying) Destroy(tile); else DestroyImmediate(tile);
    }

    public TilesSettings.TileSettings[] GetTiles()
    {
        return settings != null ? settings.Tiles : null;
    }
}
