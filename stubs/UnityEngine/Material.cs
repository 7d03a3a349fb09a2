// Stands in for Unity's engine: written from this project's callers.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Keeps its colours by property name and draws nothing.</summary>
    public sealed class Material : Object
    {
        private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public Material(Shader shader) { name = shader.name; }

        public Material(Material source)
        {
            name = source.name;
            colors = new Dictionary<string, Color>(source.colors);
        }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }

        public void SetColor(string propertyName, Color value) => colors[propertyName] = value;
        public Color GetColor(string propertyName) => colors.GetValueOrDefault(propertyName);
    }

    /// <summary>Every name is found; a shader here is only its name.</summary>
    public sealed class Shader : Object
    {
        public static Shader Find(string name) => new Shader { name = name };
    }
}
