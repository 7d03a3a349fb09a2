/// <summary>
/// Three unit kinds, one for each of Game's three squads.
/// </summary>
public enum UnitType
{
    Warrior,
    Shooter,
    Horseman
}
