/*
 * Turns the inspector-edited list of squad positions for an enemy army into a lookup from position
 * id to squad data (squad id and level), which EnemyArmy hands to the player profile before a
 * battle.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public sealed class ArmyDescription
{
    [SerializeField] private string enemyName = "Enemy army";
    [SerializeField] private SquadPosition[] squads;

    public Dictionary<int, SquadData> GetDescription()
    {
        Dictionary<int, SquadData> result = new Dictionary<int, SquadData>();
        foreach (var squad in squads)
        {
            // A repeated position id is logged with the army name, and the later entry then
            // overwrites the earlier one, so the last listed squad keeps that position.
            if (result.ContainsKey(squad.PositionId))
            {
                Debug.LogError($"Duplicated position {squad.PositionId}:{squad.SquadId} for army {enemyName}");
            }
            result[squad.PositionId] = new SquadData()
            {
                id = squad.SquadId,
                level = squad.Level
            };
        }
        return result;
    }
}
[Serializable]
public sealed class SquadPosition
{
    [SerializeField] private int positionId;
    [SerializeField, UnitId] private string squadId;
    [SerializeField] private int level = 1;

    public int PositionId => positionId;
    public string SquadId => squadId;
    public int Level => level;
}
