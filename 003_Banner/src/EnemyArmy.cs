/*
 * A map object that starts a battle when touched and settles the outcome across scene loads.
 * Touching stores the current scene and the enemy squads in the player profile, saves it, marks
 * the army InBattle in the shared level state under its id, and loads the battle scene. When this
 * scene starts again, Start reads the state back and, if it is still InBattle, sets Finished or
 * Ready from the profile's "win" item. Visibility follows the state.
 */
using System;
using System.Collections.Generic;
using Model.Battle.Map;
using UnityEngine;
using UnityEngine.SceneManagement;

[SelectionBase]
public class EnemyArmy : MonoBehaviour, ICellObject
{
    [SerializeField] private string battleSceneId = "Battle";
    [SerializeField] private MapView map;
    [SerializeField] private MapObjectsState levelState;
    [SerializeField] private Profile.ProfileController playerProfile;
    [SerializeField] private SceneLoader sceneLoader;
    [SerializeField] private ArmyDescription enemy;
    [SerializeField] private string id;
    [SerializeField] private Vector2Int coord;
    [SerializeField] private Status status;

    [SerializeField] private int factionId;
    public int FactionId => factionId;

    public void Touch()
    {
        StartBattle();
    }

    private void StartBattle()
    {
        // The active scene's name becomes the player's map before the battle scene is loaded.
        playerProfile.Player.Map = SceneManager.GetActiveScene().name;
        playerProfile.Player.SetEnemySquad(enemy.GetDescription());
        playerProfile.Save();    
        SetState(Status.InBattle);
        sceneLoader.LoadScene(battleSceneId, null);
    }

    private void SetState(Status status)
    {
        this.status = status;
        levelState.SetVariable(id, (int)status);
        ShowArmy(status);
    }

    /// <summary>
    /// The level variable holds this enum cast to int (Ready 0, Finished 1, InBattle 2), so
    /// reordering the members changes what existing saves mean.
    /// </summary>
    enum Status
    {
        Ready, Finished, InBattle
    }

    private void Start()
    {
        FindDeps();
        UpdateCoord(coord);
        // OnEnable runs before Start, when map may still be unset until FindDeps fills it, so the
        // cell registration is repeated here.
        map?.SetObject(coord, this);
        status = (Status)levelState[id];
        CheckVictory();
        ShowArmy(status);
    }

    private void CheckVictory()
    {
        if (status == Status.InBattle)
        {
            if (playerProfile.Player.Items["win"] > 0)
            {
                ShowBattleVictory();
                // The win count is reset and saved so it cannot settle a later battle as a
                // victory.
                playerProfile.Player.Items["win"] = 0;
                playerProfile.Save();
                SetState(Status.Finished);
            }
            else
            {
                Debug.Log($"Retreat or Defeat for army {id}");
                SetState(Status.Ready);
            }
            playerProfile.Player.SetEnemySquad(null);
        }
    }

    private void ShowBattleVictory()
    {
        Debug.LogError("Victory!");
    }

    private void ShowArmy(Status status)
    {
        // Finished armies are deactivated, which runs OnDisable and clears their map cell.
        gameObject.SetActive(status == Status.Ready || status == Status.InBattle);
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
        // The id is "e." plus the first 12 characters of a new GUID string: eight hex digits, a
        // hyphen and three more.
        id = $"e.{Guid.NewGuid().ToString().Remove(12)}";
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
