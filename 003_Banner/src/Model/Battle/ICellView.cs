using UnityEngine;
namespace Model.Battle
{
    /// <summary>
    /// A tile's view: its terrain type, and its place on the map it was built for.
    /// </summary>
    public interface ICellView
    {
        TerrainType TerrainType { get; }
        void SetMapView(MapView map, Vector2Int coord);
    }
}
