/*
 * Serializable description of one map cell: id, height, angle, terrain type and neighbour
 * availability. Empty stands for no terrain at height -1.
 */
using UnityEngine;

[System.Serializable]
public sealed class CellData
{
    /// <summary>
    /// One shared instance with public fields, so changing it affects every holder.
    /// </summary>
    public static readonly CellData Empty = new CellData() { type = Model.Battle.TerrainType.None, height = -1 };

    [SerializeField]
    public string id;
    [SerializeField]
    public int height;
    [SerializeField]
    public int angle;
    [SerializeField]
    public Model.Battle.TerrainType type = Model.Battle.TerrainType.Land;
    [SerializeField]
    public Model.Battle.Map.NeigbhorsAvailable neigbhors = Model.Battle.Map.NeigbhorsAvailable.All;
}
