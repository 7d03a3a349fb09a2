// Stands in for Unity's engine: written from this project's callers.
using System;

namespace UnityEngine
{
    /// <summary>Nothing here sets keys, so the gradient is the engine's default: white throughout.</summary>
    [Serializable]
    public class Gradient
    {
        public Color Evaluate(float time) => Color.white;
    }
}
