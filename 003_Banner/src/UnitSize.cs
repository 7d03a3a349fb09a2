/// <summary>
/// Three unit sizes; Game's Upgrade stores one in each squad's data.
/// </summary>
public enum UnitSize
{
    Small,
    Medium,
    Big
}
