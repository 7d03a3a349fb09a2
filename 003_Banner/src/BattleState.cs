/*
 * Runs the pre-battle deployment screen and then the battle. Start spawns three groups of squads:
 * the player's reserve, the player's field formation and the enemy formation, each placed on a
 * GridView point. Each group is held in a dictionary keyed by its grid index. Drag and EndDrag let
 * the player move squads between the reserve and field grids, and every change to the field is
 * written to the profile and saved. StartBattle removes the reserve and enables all units, after
 * which Update checks each frame whether one side is wiped out, records the result and loads the
 * map scene.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Profile;
using UI;
using UnityEngine;
using UnityEngine.SceneManagement;

public sealed class BattleState : MonoBehaviour, ISquadsController
{
    [SerializeField] private int playterFactionId;
    [SerializeField] private int enemyFactionId = 1;
    [SerializeField] private Vector3 squadDragOffset = Vector3.zero;
    
    [SerializeField] private SceneLoader sceneLoader;
    [SerializeField] private UIController uiController;
    [SerializeField] private CameraController cameraController;
    [SerializeField] private ProfileController playerProfile;
    [SerializeField] private string[] playerTroopsIds = { "med_archers", null, "med_horsemen", "small_warriors" };
    [SerializeField] private string[] enemyTroopsIds = { "med_archers", null, "med_horsemen", "small_warriors" };
    
    [SerializeField] private SquadsConfiguration squadsConfiguration;
    [SerializeField] private GridView playerGrid;
    [SerializeField] private GridView enemyGrid;
    [SerializeField] private GridView reserveGrid;
    
    [SerializeField] private GameObject reserveObject;
    [SerializeField] private GameObject selectionMarker;
    [SerializeField] private GameObject canPlaceMarker;
    [SerializeField] private GameObject canNotPlaceMarker;

    /// <summary>
    /// Each of the three dictionaries maps a grid point index in its own grid (reserveGrid,
    /// playerGrid or enemyGrid) to the squad standing there.
    /// </summary>
    private Dictionary<int, SquadController> reserveSquads = new Dictionary<int, SquadController>();
    private Dictionary<int, SquadController> playerSquads = new Dictionary<int, SquadController>();
    private Dictionary<int, SquadController> enemySquads = new Dictionary<int, SquadController>();
    /// <summary>
    /// Stays false during deployment so that Update skips victory checks until StartBattle has
    /// enabled all units.
    /// </summary>
    private bool battleStarted;

    /// <summary>
    /// A 180° turn about Y, so player squads face the opposite way from enemy squads, which use the
    /// identity rotation.
    /// </summary>
    private static readonly Quaternion PlayerRotation = Quaternion.Euler(0, 180, 0);
    private static readonly Quaternion EnemyRotation = Quaternion.Euler(0, 0, 0);
    
    /// <summary>
    /// Lets one int from GetClosestGridPoint name a point on either grid: ids below 1000 are
    /// playerGrid indices and ids of 1000 or more are reserveGrid indices plus 1000.
    /// </summary>
    private const int reserveIdOffset = 1000;

    public void Start()
    {
        uiController.Show(new BattlePresenter(cameraController, this, OnStartBattle));
        
        reserveObject.SetActive(true);
        
        selectionMarker.SetActive(false);
        canPlaceMarker.SetActive(false);
        canNotPlaceMarker.SetActive(false);
        
        // ShowPlayerTroops must run before the loop below, which replaces each field squad's
        // configured level with the profile's value for that squad id.
        ShowPlayerReserve();
        ShowPlayerTroops();
        ShowEnemyTroops();

        foreach (var squad in playerSquads.Values)
        {
            squad.SetLevel(playerProfile.Player[squad.Id]);
        }
    }

    /// <summary>
    /// A false argument leaves deployment without fighting and returns to the map scene.
    /// </summary>
    private void OnStartBattle(bool start)
    {
        if (start)
            StartBattle();
        else
            sceneLoader.LoadScene(playerProfile.Player.Map);
    }

    private void StartBattle()
    {
        // The reserve is destroyed so that reserve squads can neither fight nor be dragged once
        // the battle begins.
        Clear(reserveSquads);
        reserveObject.SetActive(false);
        selectionMarker.SetActive(false);
        canPlaceMarker.SetActive(false);
        canNotPlaceMarker.SetActive(false);
        
        uiController.HideAll();

        foreach (var squad in playerSquads.Values)
        {
            squad.ActivateUnits();
        }
        foreach (var squad in enemySquads.Values)
        {
            squad.ActivateUnits();
        }
        
        // Set last, so the first victory check only happens after both sides' units have been
        // enabled.
        battleStarted = true;
    }

    private void Update()
    {
        if(!battleStarted)
            return;

        CheckVictoryConditions();
    }

    private void CheckVictoryConditions()
    {
        // All returns true for an empty collection, so a side with no squads counts as defeated.
        // If the player moved every squad back to the reserve, the battle is lost on the first
        // check.
        var playerDefeated = playerSquads.Values.All(squad => !squad.IsAlive);
        var enemyDefeated = enemySquads.Values.All(squad => !squad.IsAlive);
        
        // If both sides fall in the same frame, enemyDefeated is true and the result is recorded
        // as a win.
        if (playerDefeated || enemyDefeated)
        {
            // Cleared at once so later frames do not record the result or load the scene again
            // before the scene change happens.
            battleStarted = false;
            
            Debug.LogError($"battle completed {enemyDefeated}");

            playerProfile.Player["win"] = enemyDefeated ? 1 : 0;
            
            sceneLoader.LoadScene(playerProfile.Player.Map);
        }
    }

    private void ShowEnemyTroops()
    {
        Clear(enemySquads);
        
        // When the profile holds no saved enemy layout, the default ids are used at level 1.
        var squadConfig = GetSquadConfiguration(playerProfile.Player.EnemySquad, enemyTroopsIds);
        foreach (var (place, data) in squadConfig)
        {
            var squadPrefab = squadsConfiguration.GetSquadPrefab(data.id);
            var point = enemyGrid[place];
            var squad = Instantiate(squadPrefab);
            squad.transform.SetPositionAndRotation(point, EnemyRotation);
            squad.SetFaction(enemyFactionId);
            squad.SetLevel(data.level);
            enemySquads.Add(place, squad);
        }
    }

    /// <summary>
    /// Levels applied here come from the saved layout, but Start then overrides them with the
    /// profile's per-id value.
    /// </summary>
    private void ShowPlayerTroops()
    {
        Clear(playerSquads);

        var config = GetSquadConfiguration(playerProfile.Player.PlayerSquad, playerTroopsIds);
        foreach (var (place, data) in config)
        {
            var squadPrefab = squadsConfiguration.GetSquadPrefab(data.id);
            var point = playerGrid[place];
            var squad = Instantiate(squadPrefab);
            squad.transform.SetPositionAndRotation(point, PlayerRotation);
            squad.SetFaction(playterFactionId);
            squad.SetLevel(data.level);
            playerSquads.Add(place, squad);
        }
    }

    private void ShowPlayerReserve()
    {
        Clear(reserveSquads);

        // Reserve slot idx belongs to configuration entry idx, so each squad type keeps a fixed
        // slot. With 10 configured types and 8 reserve points, only the first 8 types can appear.
        var maxSquads = Mathf.Min(reserveGrid.GridPoints.Length, squadsConfiguration.Squads.Length);
        for (var idx = 0; idx < maxSquads; idx++)
        {
            var squadConfig = squadsConfiguration.Squads[idx];
            var count = playerProfile.Player[squadConfig.Id];
            // Types the player owns none of leave their slot empty rather than shifting later
            // types forward.
            if (count <= 0)
                continue;
            
            AddSquad(reserveSquads, squadConfig.Prefab.asset, reserveGrid, idx);
        }
    }

    /// <summary>
    /// The level is read from the profile using the Id of the spawned instance, not from a
    /// parameter, so reserve squads always show the player's current level for that type.
    /// </summary>
    private void AddSquad(Dictionary<int, SquadController> squads, SquadController squadPrefab, GridView grid, int positionId)
    {
        var point = grid[positionId];
        var squad = Instantiate(squadPrefab);
        squad.transform.SetPositionAndRotation(point, PlayerRotation);
        squad.SetFaction(playterFactionId);
        squad.SetLevel(playerProfile.Player[squad.Id]);
        squads.Add(positionId, squad);
    }

    /// <summary>
    /// Destroys the squads' GameObjects before emptying the dictionary, so no references to
    /// destroyed squads are left behind.
    /// </summary>
    private void Clear(Dictionary<int, SquadController> squads)
    {
        foreach (var (_, visual) in squads)
        {
            Destroy(visual.gameObject);
        }
        squads.Clear();
    }

    /// <summary>
    /// Only the player's field and reserve squads can be dragged; enemy squads never can. Both
    /// checks are linear searches over the dictionary values.
    /// </summary>
    public bool CanDrag(SquadController squad) => 
        playerSquads.Values.Contains(squad) || reserveSquads.Values.Contains(squad);

    public void Drag(SquadController squad, Vector3 position)
    {
        // The distance returned here is squared.
        GetClosestGridPoint(position, out var distance, out var point, out var id);

        bool canPlace = false;
        if (id >= reserveIdOffset)
        {
            id -= reserveIdOffset;
            // Placement is allowed when the target slot is empty or already holds the dragged
            // squad, so dropping a squad back onto its own slot is valid.
            canPlace = !reserveSquads.TryGetValue(id, out var squadInId) || squadInId == squad;
        } else
        {
            canPlace = !playerSquads.TryGetValue(id, out var squadInId) || squadInId == squad;
        }
        
        // The threshold is compared against a squared distance, so markers appear within 2 units.
        // For example, a point 1.5 units away gives 2.25 and shows a marker, while one 2.5 units
        // away gives 6.25 and hides it.
        bool canShowMarker = distance < 4f;
        canPlaceMarker.SetActive(canPlace && canShowMarker);
        canNotPlaceMarker.SetActive(!canPlace && canShowMarker);
        canPlaceMarker.transform.position = point;
        canNotPlaceMarker.transform.position = point;

        // The squad follows the pointer freely during a drag; it only snaps to a grid point in
        // EndDrag.
        squad.transform.position = position + squadDragOffset;
    }

    public void EndDrag(SquadController squad, Vector3 position)
    {
        // EndDrag ignores the distance, so a drop anywhere resolves to the nearest grid point,
        // however far away it is.
        GetClosestGridPoint(position, out var distance, out var point, out var id);

        var isReserve = reserveSquads.Values.Contains(squad);

        if (id >= reserveIdOffset)
        {
            id -= reserveIdOffset;
            if (isReserve) // from reserve to reserve
            {
                // First throws if the squad is missing from the dictionary, so every branch relies
                // on CanDrag having admitted only squads held in reserveSquads or playerSquads.
                var oldId = reserveSquads.Keys.Where(key => reserveSquads[key] == squad).First();
                squad.transform.position = reserveGrid[oldId];
                Debug.Log("Can't move squad in reserve - return on place " + squad.Id);
            } else // from field to reserve
            {
                var oldId = playerSquads.Keys.Where(key => playerSquads[key] == squad).First();
                playerSquads.Remove(oldId);
                UpdatePlayerSquad();
                // The squad shrinks and is then destroyed after its animation time; it is not
                // returned to the reserve, because the reserve already has an instance of that
                // type in its slot.
                DestroyAnimated(squad);
                Debug.Log($"Remove squad from field {oldId} {squad.Id}");
            }
        } else
        {
            var canPlace = !playerSquads.TryGetValue(id, out var squadInId) || squadInId == squad;
            if (isReserve)
            {
                if (canPlace)
                {
                    // from reserve to the field
                    var removeId = reserveSquads.Keys.Where(key => reserveSquads[key] == squad).First();
                    // The dragged instance leaves the reserve and a fresh one is spawned in the
                    // same slot, so the reserve never runs out and the same type can be placed
                    // again. No owned count is checked here.
                    reserveSquads.Remove(removeId);
                    var prefab = squadsConfiguration.GetSquadPrefab(squad.Id);
                    AddSquad(reserveSquads, prefab, reserveGrid, removeId);
                    // The new reserve squad's units are not generated until its Start runs.
                    // ShowAnimated sets the flag that makes Start play the grow-in animation once
                    // the units exist.
                    reserveSquads[removeId].ShowAnimated();
                    Debug.Log("Add squad to reserve " + squad.Id);

                    playerSquads.Add(id, squad);
                    squad.transform.position = playerGrid[id];
                    
                    UpdatePlayerSquad();
                    Debug.Log("Place squad from reserve to field " + squad.Id);
                }
                else
                {
                    // return on first place 
                    var assignedId = reserveSquads.Keys.Where(key => reserveSquads[key] == squad).First();
                    squad.transform.position = reserveGrid[assignedId];
                    Debug.Log("Can't place squad from reserve - return on place " + squad.Id);
                }
            } else
            {
                if (canPlace)
                {
                    var oldId = playerSquads.Keys.Where(key => playerSquads[key] == squad).First();
                    // When the squad is dropped on its own slot, removing it and adding it back
                    // under the same key leaves the layout unchanged.
                    playerSquads.Remove(oldId);

                    playerSquads.Add(id, squad);
                    squad.transform.position = playerGrid[id];
                    
                    UpdatePlayerSquad();
                    Debug.Log("Place squad on a new place " + squad.Id);
                }
                else
                {
                    // return on first place 
                    var oldId = playerSquads.Keys.Where(key => playerSquads[key] == squad).First();
                    squad.transform.position = playerGrid[oldId];
                    Debug.Log("Can't place squad on this grid point - return on place " + squad.Id);
                }
            }

            
        }
        
        canPlaceMarker.SetActive(false);
        canNotPlaceMarker.SetActive(false);
    }

    /// <summary>
    /// Called after every change to the field, so the saved layout always matches playerSquads.
    /// </summary>
    private void UpdatePlayerSquad()
    {
        playerProfile.Player.SetPlayerSquad(GetSquadConfig());
        playerProfile.Save();
    }

    /// <summary>
    /// Takes a snapshot of each field squad's id and current level, keyed by playerGrid index, in
    /// the form the profile stores.
    /// </summary>
    private Dictionary<int, SquadData> GetSquadConfig()
    {
        var config = new Dictionary<int, SquadData>();

        foreach (var (place, squad) in playerSquads)
        {
            config.Add(place, new SquadData(squad.Id, squad.Level));
        }

        return config;
    }

    private void DestroyAnimated(SquadController squad)
    {
        squad.DestroyAnimated();
    }

    /// <summary>
    /// Searches both grids and returns the nearest point, its squared distance and an id that is
    /// offset by reserveIdOffset for reserve points. If both grids are empty, the results are id 0,
    /// Vector3.zero and infinity.
    /// </summary>
    private void GetClosestGridPoint(Vector3 position, out float closestSqrDistance, out Vector3 closestPoint, out int id)
    {
        closestSqrDistance = float.PositiveInfinity;
        closestPoint = Vector3.zero;
        id = 0;

        for (var idx = 0; idx < playerGrid.GridPoints.Length; idx++)
        {
            var point = playerGrid[idx];
            var sqrDistance = Vector3.SqrMagnitude(position - point);

            // The comparison is strict, so on a tie the earlier point is kept. Because playerGrid
            // is scanned first, it wins ties against reserveGrid.
            if (sqrDistance >= closestSqrDistance)
                continue;

            id = idx;
            closestSqrDistance = sqrDistance;
            closestPoint = point;
        }
        for (var idx = 0; idx < reserveGrid.GridPoints.Length; idx++)
        {
            var point = reserveGrid[idx];
            var sqrDistance = Vector3.SqrMagnitude(position - point);

            if (sqrDistance >= closestSqrDistance)
                continue;

            id = idx + reserveIdOffset;
            closestSqrDistance = sqrDistance;
            closestPoint = point;
        }
    }

    private IReadOnlyDictionary<int, SquadData> GetSquadConfiguration(IReadOnlyDictionary<int, SquadData> squadConfig, string[] defaultIds)
    {
        // A saved layout is returned unchanged; the defaults are only built when nothing was
        // saved.
        if (squadConfig != null)
            return squadConfig;

        var config = new Dictionary<int, SquadData>();

        var squadCount = Mathf.Min(enemyGrid.GridPoints.Length, defaultIds.Length);
        
        for (var idx = 0; idx < squadCount; idx++)
        {
            var id = defaultIds[idx];
            // A null or empty entry leaves its slot empty. For example, the default ids {
            // "med_archers", null, "med_horsemen", "small_warriors" } fill slots 0, 2 and 3, each
            // at level 1.
            if (string.IsNullOrEmpty(id))
                continue;
            
            config.Add(idx, new SquadData(id, 1));
        }

        return config;
    }
}
