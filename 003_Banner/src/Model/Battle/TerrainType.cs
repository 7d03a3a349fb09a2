/*
 * Terrain kinds of a map cell; Level marks water cells Empty.
 */
namespace Model.Battle
{
    public enum TerrainType
    {
        None,
        Land,
        Empty
    }
}
