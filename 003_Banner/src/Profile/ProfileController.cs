using System.IO;
using Newtonsoft.Json;
using UnityEngine;
namespace Profile
{
    /// <summary>
    /// The asset that every scene and screen shares to reach the player's profile, which is read
    /// from its save file on first use.
    /// </summary>
    [CreateAssetMenu(fileName = "profile", menuName = "Settings/profile")]
    public sealed class ProfileController : ScriptableObject
    {
        private const string saveFile = "profile.json";

        /// <summary>
        /// Counts ResetSave calls, so a profile read before one is dropped and read again.
        /// </summary>
        private static int resetCount;

        private PlayerProfile player;
        private int playerResetCount;

        private static string FullName => Path.Combine(Application.persistentDataPath, saveFile);

        public PlayerProfile Player => GetPlayer();

        public void Save()
        {
            File.WriteAllText(FullName, JsonConvert.SerializeObject(Player, Formatting.Indented));
            Debug.Log($"Profile saved {FullName}");
        }

        public static void ResetSave()
        {
            resetCount++;
            if (File.Exists(FullName))
            {
                File.Delete(FullName);
                Debug.LogWarning($"removing profile file {FullName}");
            }
        }

        private PlayerProfile GetPlayer()
        {
            if (player == null || playerResetCount != resetCount)
            {
                player = Load();
                playerResetCount = resetCount;
            }
            return player;
        }

        private static PlayerProfile Load()
        {
            if (!File.Exists(FullName))
            {
                return new PlayerProfile();
            }
            return JsonConvert.DeserializeObject<PlayerProfile>(File.ReadAllText(FullName)) ?? new PlayerProfile();
        }
    }
}
