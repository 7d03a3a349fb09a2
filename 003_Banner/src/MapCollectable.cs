/*
 * A map pickup that, when touched, adds its resource amounts to the player profile, saves it, and
 * floats a text listing them above itself. Its collected flag is stored in the level state under
 * its id as 1 or 0 and read back at Start. A collected pickup is deactivated, which also clears
 * its map cell.
 */
using System;
using System.Linq;
using Model.Battle;
using Model.Battle.Map;
using UnityEngine;

[SelectionBase]
public sealed class MapCollectable : MonoBehaviour, ICellObject
{
    [SerializeField] private MapView map;
    [SerializeField] private MapObjectsState levelState;
    [SerializeField] private Profile.ProfileController profile;
    [SerializeField] private TextEffectController effectController;
    [SerializeField] private string id;
    [SerializeField] private ResourceData[] items;
    [SerializeField] private Vector2Int coord;
    [SerializeField] private bool collected;

    [SerializeField] private int factionId;
    public int FactionId => factionId;

    public void Touch()
    {
        SetState(true);
        foreach (var item in items)
        {
            // Each item adds its value to the profile entry named by its id, so items with the
            // same id add up.
            profile.Player[item.id] += item.value;
        }
        profile.Save();
        effectController?.Spawn(GetTextDescription(), 1.0f, transform.position + Vector3.up * 0.3f, Vector3.up);
    }

    private string GetTextDescription()
    {
        // Gives one line per item: items gold 5 and wood 3 produce "gold: 5" and "wood: 3" on two
        // lines.
        return string.Join('\n', items.Select(item => item.id + ": " + item.value));
    }

    private void SetState(bool collected)
    {
        this.collected = collected;
        levelState.SetVariable(id, this.collected ? 1 : 0);
        SetView(collected);
    }

    private void Start()
    {
        FindDeps();
        UpdateCoord(coord);
        // This repeats OnEnable's registration because map may only be filled in by FindDeps here.
        map?.SetObject(coord, this);
        collected = levelState[id] > 0;
        SetView(collected);
    }

    private void SetView(bool collected)
    {
        gameObject.SetActive(!collected);
    }

    private void OnEnable()
    {
        map?.SetObject(coord, this);
    }

    private void OnDisable()
    {
        map?.ClearObject(coord);
    }

    private void UpdateCoord(Vector2Int coord)
    {
        if (map == null)
        {
            return;
        }
        transform.position = map.CellCoordToPosition(coord, map.GetHeight(coord));
    }
    
    private void Reset()
    {
        FindDeps();
        GenerateRandomId();
    }

    [ContextMenu("Generate Id")]
    private void GenerateRandomId()
    {
        FindDeps();
        // The prefix "obj." plus the first 12 characters of a new GUID string names this pickup's
        // level-state variable.
        id = $"obj.{Guid.NewGuid().ToString().Remove(12)}";
    }

    private void FindDeps()
    {
        if (map == null)
        {
            map = FindAnyObjectByType<MapView>();
        }
        if (levelState == null)
        {
            levelState = FindAnyObjectByType<MapObjectsState>();
        }
    }

    [Serializable]
    private sealed class ResourceData
    {
        [SerializeField] public string id;
        [SerializeField] public int value;
    }
}
