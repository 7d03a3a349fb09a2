/// <summary>
/// Named whole numbers that a level keeps for its map objects.
/// </summary>
public interface IMapObjectState
{
    int this[string id] { get; set; }
}
