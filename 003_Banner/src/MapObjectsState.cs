/*
 * Stores a level's named integer variables as a JSON dictionary, one file per levelId, under the
 * persistent data folder. Awake loads that file if it exists and otherwise applies
 * initialVariables. Execution order -999 makes this run before scripts with default order. Every
 * change sets a dirty flag and raises OnUpdate. Dirty state is written every saveTimePeriod
 * seconds of unscaled time, and also on focus change, pause, quit and destroy.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

[DefaultExecutionOrder(-999)]
public sealed class MapObjectsState : MonoBehaviour, IMapObjectState
{
    private bool isDirty;
    private float saveTimer;
    private const string levelSaveFolder = "levels";

    [SerializeField]
    private string levelId = string.Empty;
    [SerializeField]
    private List<Variable> initialVariables = new List<Variable>();
    [SerializeField]
    private float saveTimePeriod = 10;

    /// <summary>
    /// Only non-zero values are kept; a missing key reads as 0.
    /// </summary>
    private readonly Dictionary<string, int> variables = new Dictionary<string, int>();
    
    public event Action<string, int> OnUpdate;

    private static string SavePath => Path.Combine(Application.persistentDataPath, levelSaveFolder);
    private string FullName => Path.Combine(SavePath, levelId + ".json");

    /// <summary>
    /// Indexer over GetVariable and SetVariable, so reads and writes share the zero-means-absent
    /// rule.
    /// </summary>
    public int this[string id] { get => GetVariable(id); set => SetVariable(id, value); }

    public int GetVariable(string id)
    {
        if (variables.TryGetValue(id, out int value))
        {
            return value;
        }

        return 0;
    }

    public void SetVariable(string id, int value = 0) {
        // Setting 0 removes the key, so the file holds only non-zero values. The flag is set and
        // the event raised even when nothing changed.
        if (value == 0) {
            if (variables.ContainsKey(id)) {
                variables.Remove(id);
            }
        } else {
            variables[id] = value;
        }

        isDirty = true;
        OnUpdate?.Invoke(id, value);
    }

    private void Awake()
    {
        TryLoad();
    }

    private void OnDestroy()
    {
        TrySaveState();
    }

    private void TryLoad()
    {
        if (File.Exists(FullName))
        {
            // Loaded keys are merged into the dictionary rather than replacing it.
            var loadedVariables = JsonConvert.DeserializeObject<Dictionary<string, int>>(File.ReadAllText(FullName));

            if (loadedVariables != null)
            {
                foreach (var variable in loadedVariables)
                {
                    variables[variable.Key] = variable.Value;
                }
            }

            Debug.Log($"Level '{levelId}' state loaded {FullName}");
        } else 
        {
            // Defaults go through SetVariable, so they mark the state dirty and are written on the
            // next save; a default of 0 is not stored.
            SetDefaultVariables();
        }
    }

    private void Update()
    {
        // Unscaled time keeps saving while the game's time scale is 0. saveTimer starts at 0, so
        // the first frame already tries to save.
        saveTimer -= Time.unscaledDeltaTime;

        if (saveTimer < 0)
        {
            saveTimer = saveTimePeriod;
            TrySaveState();
        }
    }

    private void TrySaveState()
    {
        if (!isDirty)
            return;

        SaveState();
    }

    private void SaveState()
    {
        isDirty = false;

        if (!Directory.Exists(SavePath))
        {
            Directory.CreateDirectory(SavePath);
        }

        var jsonText = JsonConvert.SerializeObject(variables, Formatting.Indented);

        File.WriteAllText(FullName, jsonText);

        Debug.Log($"Level '{levelId}' state saved {FullName}");
    }

    private void SetDefaultVariables()
    {
        foreach(var variable in initialVariables)
        {
            SetVariable(variable.id, variable.value);
        }
    }

    private void OnValidate()
    {
        if (string.IsNullOrEmpty(levelId))
        {
            // Runs in the editor so that every instance has a levelId, and therefore a file name,
            // before play.
            levelId = $"level_{UnityEngine.Random.Range(0, 100000)}";
        }
    }

    /// <summary>
    /// Deletes every level file in the folder, not just this level's.
    /// </summary>
    public static void ResetSave()
    {
        if (!Directory.Exists(SavePath))
            return;

        foreach(var fileName in Directory.GetFiles(SavePath))
        {
            File.Delete(fileName);
            Debug.LogWarning($"removing level state file {fileName}");
        }
    }

    [Serializable]
    private sealed class Variable
    {
        [SerializeField]
        public string id;
        [SerializeField]
        public int value;
    }

    private void OnApplicationFocus(bool focus) => TrySaveState();
    private void OnApplicationPause(bool pause) => TrySaveState();
    private void OnApplicationQuit() => TrySaveState();
}
