/*
 * A ScriptableObject asset that maps string squad ids to lazy-loaded squad prefabs. GetSquadPrefab
 * returns the first entry whose id matches. If none matches, it logs an error and returns the
 * default prefab. In the editor, prefabs added to squadPrefabsToImport are added as new entries on
 * validation, using each prefab's lower-case name as its id, and the import list is then emptied.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[CreateAssetMenu(fileName = "Squads_configuration", menuName = "Configuragion/Squads config")]
public sealed class SquadsConfiguration : ScriptableObject
{
    [System.Serializable]
    public sealed class SquadConfiguration
    {
        [SerializeField] private string id;
        [SerializeField] private LazyLoadReference<SquadController> prefab;

        public string Id => id;
        public LazyLoadReference<SquadController> Prefab => prefab;

        public SquadConfiguration(string squadId = null, SquadController squadPrefab = null)
        {
            id = squadId;
            prefab = squadPrefab;
        }
    }
    
    [SerializeField] private SquadConfiguration[] squads;
    [SerializeField] private SquadController defaultSquadPrefab;
    [SerializeField] private List<SquadController> squadPrefabsToImport;

    public SquadConfiguration[] Squads => squads;

    public SquadController GetSquadPrefab(string id)
    {
        foreach (var config in squads)
        {
            if (config.Id == id)
                return config.Prefab.asset;
        }
        Debug.LogError("no squad with id " + id);
        return defaultSquadPrefab;
    }

    private void OnValidate()
    {
        TryImport();
    }

    private void TryImport()
    {
        if (squadPrefabsToImport == null || squadPrefabsToImport.Count == 0)
            return;
        var configs = new List<SquadConfiguration>();
        configs.AddRange(squads);
        foreach (var squadPrefab in squadPrefabsToImport)
        {
            // Prefabs that are already configured are skipped, so importing the same prefab again
            // does not create a duplicate entry.
            if (configs.Any(squadConfig => squadConfig.Prefab.asset == squadPrefab))
                continue;
            if (squadPrefab == null)
                continue;
            
            configs.Add(new SquadConfiguration(squadPrefab.name.ToLower(), squadPrefab));
        }

        squads = configs.ToArray();
        // Emptying the list stops later validations from processing the same prefabs again.
        squadPrefabsToImport.Clear();
    }
}
