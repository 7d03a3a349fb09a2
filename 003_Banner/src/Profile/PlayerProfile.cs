using System.Collections.Generic;
using Newtonsoft.Json;
namespace Profile
{
    /// <summary>
    /// What the profile saves: the player's items, the map scene the player is on, and the squad
    /// lineups (grid point index to squad) of the player and of the enemy met.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public sealed class PlayerProfile
    {
        [JsonProperty("items")]
        private readonly ProfileItems items = new ProfileItems();
        [JsonProperty("playerSquad")]
        private Dictionary<int, SquadData> playerSquad;
        [JsonProperty("enemySquad")]
        private Dictionary<int, SquadData> enemySquad;

        [JsonProperty("map")]
        public string Map { get; set; }

        public ProfileItems Items => items;
        public IReadOnlyDictionary<int, SquadData> PlayerSquad => playerSquad;
        public IReadOnlyDictionary<int, SquadData> EnemySquad => enemySquad;

        public int this[string id] { get => items[id]; set => items[id] = value; }

        public void SetPlayerSquad(Dictionary<int, SquadData> squad)
        {
            playerSquad = squad;
        }

        public void SetEnemySquad(Dictionary<int, SquadData> squad)
        {
            enemySquad = squad;
        }
    }
}
