/*
 * A map object that, when touched, records its target scene as the player's map, saves the profile
 * and loads that scene. It registers itself in its map cell at Start and on enable, and it leaves
 * the cell on disable.
 */
using Model.Battle;
using Model.Battle.Map;
using UnityEngine;
using UnityEngine.SceneManagement;

public sealed class MapPortal : MonoBehaviour, ICellObject
{
    [SerializeField] private MapView map;
    [SerializeField] private Profile.ProfileController profile;
    [SerializeField] private SceneLoader sceneLoader;
    [SerializeField] private MapObjectsState levelState;
    [SerializeField] private string targetWorld;
    [SerializeField] private Vector2Int coord;

    [SerializeField] private int factionId;
    public int FactionId => factionId;

    public void Touch()
    {
        profile.Player.Map = targetWorld;
        profile.Save();
        sceneLoader.LoadScene(targetWorld, null);
    }

    private void Start()
    {
        FindDeps();
        UpdateCoord(coord);
        // OnEnable runs before Start, when map may not be set until FindDeps runs, so the
        // registration is repeated here.
        map?.SetObject(coord, this);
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
}
