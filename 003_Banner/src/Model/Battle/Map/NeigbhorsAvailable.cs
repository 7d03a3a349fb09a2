using System;
namespace Model.Battle.Map
{
    /// <summary>
    /// One bit per Map.Neighbors index: the directions a cell can be left by.
    /// </summary>
    [Flags]
    public enum NeigbhorsAvailable
    {
        East = 1 << 0,
        SouthEast = 1 << 1,
        SouthWest = 1 << 2,
        West = 1 << 3,
        NorthWest = 1 << 4,
        NorthEast = 1 << 5,
        All = East | SouthEast | SouthWest | West | NorthWest | NorthEast
    }

    public static class NeigbhorsAvailableExtensions
    {
        public static bool CanMoveToDirection(this NeigbhorsAvailable neigbhors, int direction)
        {
            return (neigbhors & (NeigbhorsAvailable)(1 << direction)) != 0;
        }
    }
}
