/*
 * Pairs a cell's terrain type with its allowed neighbors; the constructor defaults to
 * TerrainType.None and NeigbhorsAvailable.All.
 */
namespace Model.Battle.Map
{
    public struct CellParameters
    {
        public TerrainType Type;
        public NeigbhorsAvailable Neigbhors;
        public CellParameters(TerrainType type = TerrainType.None,
            NeigbhorsAvailable availableNeigbhors = NeigbhorsAvailable.All)
        {
            Type = type;
            Neigbhors = availableNeigbhors;
        }
    }
}
