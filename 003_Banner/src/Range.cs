using System;
using UnityEngine;

/// <summary>
/// Float range from Min to Max; declared globally so it wins over System.Range where System is used.
/// </summary>
[Serializable]
public struct Range
{
    [SerializeField] private float min;
    [SerializeField] private float max;

    public float Min => min;
    public float Max => max;

    public Range(float min, float max)
    {
        this.min = min;
        this.max = max;
    }

    public float Clamp(float value) => Mathf.Clamp(value, min, max);
}
