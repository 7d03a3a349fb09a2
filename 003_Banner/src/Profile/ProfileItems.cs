using System;
using System.Collections.Generic;
using Newtonsoft.Json;
namespace Profile
{
    /// <summary>
    /// The player's named whole numbers: resources, squad levels and the last battle's "win".
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public sealed class ProfileItems
    {
        [JsonProperty("values")]
        private readonly Dictionary<string, int> values = new Dictionary<string, int>();

        public event Action<string, int> OnUpdate;

        public int this[string id]
        {
            get => values.TryGetValue(id, out var value) ? value : 0;
            set
            {
                values[id] = value;
                OnUpdate?.Invoke(id, value);
            }
        }
    }
}
