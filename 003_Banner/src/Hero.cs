/*
 * Moves the hero across the hex map one cell at a time. The map's Map turns a target cell into a
 * path, then each frame Update either advances the current segment by interpolation or starts the
 * next one. The hero's cell goes into the level state as "hero.x"/"hero.y" when each segment
 * begins, and MapClouds reads those keys. When the path ends, an object on or beside the target
 * cell is touched.
 */
using System;
using System.Linq;
using Model.Battle;
using Model.Battle.Map;
using UnityEngine;

public sealed class Hero : MonoBehaviour
{
    [SerializeField] private MapView map;
    [SerializeField] private MapObjectsState levelState;
    [SerializeField] private Vector2Int coord;
    [SerializeField] private Transform moveTargetMarker;
    [SerializeField] private float cellMoveTime = 1.0f;
    [SerializeField] private float rotationSpeed = 180.0f;

    private const string xVariable = "hero.x";
    private const string yVariable = "hero.y";
    private Vector2Int[] invertedPath;
    private int pathId;
    private float timer;
    private Vector3 prevPosition;
    private Vector3 nextPosition;
    private Vector3 direction;
    private Vector2Int targetCoord;
    
    public Vector3 Position => transform.position;

    public void SendToPoint(Vector3 position)
    {
        SendToPoint(map.PositionToCellCoord(position));
    }
    
    public void SendToPoint(Vector2Int target)
    {
        targetCoord = target;
        invertedPath = map.Map.FindInvertedPath(coord, targetCoord, TerrainType.Land)
            .ToArray();
        // The code treats the last path index as the current cell and walks down to index 0 at the
        // target; each segment steps to pathId - 1.
        pathId = invertedPath?.Length - 1 ?? 0;
        // If a segment is still running, TryMove picks up the new path only when it ends, so the
        // hero finishes its current step; coord already holds that step's end cell, which is where
        // the new path starts.
        if (timer <= 0)
        {
            StartNextPathSegment();
        }

        if (moveTargetMarker != null)
        {
            moveTargetMarker.gameObject.SetActive(true);        
            moveTargetMarker.position = map.CellCoordToPosition(targetCoord, map.GetHeight(targetCoord));
        }
    }
    private void Start()
    {
        FindDeps();
        // (0, 0) is no saved position, as that cell is always cut off; the scene's coord is used then.
        if (levelState[xVariable] != 0 || levelState[yVariable] != 0)
        {
            coord = new Vector2Int(levelState[xVariable], levelState[yVariable]);
        }
        UpdateCoord(coord);
        SaveCoord();
        FinishMovement();
    }

    private void UpdateCoord(Vector2Int coord)
    {
        if (map == null)
        {
            return;
        }

        transform.position = map.CellCoordToPosition(coord, map.GetHeight(coord));
    }

    private void Update()
    {
        TryMove();
    }

    private void TryMove()
    {
        if (timer > 0)
        {
            timer -= Time.deltaTime;
            // t falls from 1 to 0 over a segment, so 1 - t is the progress: with cellMoveTime 1
            // and 0.25 s gone, timer 0.75 puts the hero 25% of the way. Rotation turns toward the
            // flat direction at rotationSpeed degrees per second.
            var t = Mathf.Clamp01(timer / cellMoveTime);
            transform.SetPositionAndRotation(
                Vector3.LerpUnclamped(prevPosition, nextPosition, 1.0f - t),
                Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(direction, Vector3.up), rotationSpeed * Time.deltaTime));
            return;
        }
        if (invertedPath == null)
        {
            return;
        }
        StartNextPathSegment();
    }

    private void StartNextPathSegment()
    {
        // Running out of path snaps the hero exactly onto coord's position and clears the move
        // state before finishing.
        if (invertedPath == null || pathId <= 0 || pathId >= invertedPath.Length)
        {
            transform.position = map.CellCoordToPosition(coord, map.GetHeight(coord));
            invertedPath = null;
            pathId = 0;
            timer = 0;
            FinishMovement();
            return;
        }
        var nextCoord = invertedPath[pathId - 1];
        prevPosition = map.CellCoordToPosition(coord, map.GetHeight(coord));
        nextPosition = map.CellCoordToPosition(nextCoord, map.GetHeight(nextCoord));
        direction = nextPosition - prevPosition;
        direction.y = 0;
        direction.Normalize();
        timer = cellMoveTime;
        // coord and the saved variables jump to the next cell when a segment starts, not when it
        // ends, so a save taken mid-step already holds the destination.
        coord = nextCoord;
        pathId--;
        SaveCoord();
    }

    private void SaveCoord()
    {
        levelState[xVariable] = coord.x;
        levelState[yVariable] = coord.y;
    }

    private void FinishMovement()
    {
        // The target is touched when the hero stops on it or in a cell next to it.
        if (Map.CubeDistance(targetCoord, coord) <= 1)
        {
            map.TouchObject(targetCoord);
        }
        if (moveTargetMarker != null)
        {
            moveTargetMarker.gameObject.SetActive(false);
        }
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
