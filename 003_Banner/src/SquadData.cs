using System;
using UnityEngine;

/// <summary>
/// A squad in a saved lineup: its id and level.
/// </summary>
[Serializable]
public sealed class SquadData
{
    [SerializeField]
    public string id;
    [SerializeField]
    public int level;

    public SquadData()
    {
    }

    public SquadData(string id, int level)
    {
        this.id = id;
        this.level = level;
    }
}
