/*
 * Weapon stats: a reload time range and damage bounds, each rolled at random on use. GetLevelData
 * returns a new instance with delta added (level - 1) times.
 */
using System;
using UnityEngine;

[Serializable]
public sealed class WeaponData {

    [SerializeField]
    private Range reloadTime = new Range(0.5f, 1.5f);
    [SerializeField]
    private int minDamage = 10;
    [SerializeField]
    private int maxDamage = 20;

    public Range ReloadTime => reloadTime;
    public int MinDamage => minDamage;
    public int MaxDamage => maxDamage;

    /// <summary>
    /// The integer Random.Range excludes its maximum, so the defaults give 10 to 19.
    /// </summary>
    public int GetDamage() => UnityEngine.Random.Range(minDamage, maxDamage);

    public float GetReloadTime() => UnityEngine.Random.Range(reloadTime.Min, reloadTime.Max);

    public WeaponData GetLevelData(WeaponData delta, int level = 1)
    {
        // Level 1 adds nothing; e.g. level 3 with a delta minDamage of 5 gives 10 + 5 * 2 = 20.
        int factor = level - 1;

        return new WeaponData
        {
            reloadTime = new Range(reloadTime.Min + delta.reloadTime.Min * factor, reloadTime.Max + delta.reloadTime.Max * factor),
            minDamage = minDamage + delta.minDamage * factor,
            maxDamage = maxDamage + delta.maxDamage * factor,
        };
    }
}

/// <summary>
/// Carries no data; it only marks fields.
/// </summary>
public sealed class UnitIdAttribute : PropertyAttribute {
    public UnitIdAttribute() : base() {}
}
