// Stands in for Unity's engine: written from this project's callers.
using System;

namespace UnityEngine
{
    /// <summary>A reference to an asset; the asset is always at hand here.</summary>
    [Serializable]
    public struct LazyLoadReference<T> where T : Object
    {
        [SerializeField] private T m_Asset;

        public T asset { get => m_Asset; set => m_Asset = value; }

        public static implicit operator LazyLoadReference<T>(T asset) => new LazyLoadReference<T> { m_Asset = asset };
    }
}
