/*
 * Holds one unit's base stats. GetLevelData scales them linearly using a delta: each value becomes
 * base + delta × (level - 1). For example, maxLives 100 with a delta of 20 gives 140 at level 3,
 * and level 1 returns the base values. Type and size are always copied from the base.
 */
using System;
using UnityEngine;

[System.Serializable]
public sealed class UnitData
{
    [SerializeField] private UnitType type;
    [SerializeField] private UnitSize size;
    [SerializeField] private int maxLives = 100;
    [SerializeField] private float attackRange = 3f;
    [SerializeField] private float speed = 3f;

    public UnitType Type => type;
    public UnitSize Size => size;
    public int MaxLives => maxLives;
    public float AttackRange => attackRange;
    public float Speed => speed;
    
    public UnitData GetLevelData(UnitData delta, int level = 1)
    {
        var factor = level - 1;
        return new UnitData
        {
            type = type,
            size = size,
            maxLives = maxLives + delta.MaxLives * factor,
            attackRange = attackRange + delta.attackRange * factor,
            speed = speed + delta.speed * factor,
        };
    }
}
