/*
 * Covers the hex map with cloud objects and removes them as the hero explores. At Start it builds
 * a grid of size cells, shifted by offset into map coordinates. It reads each cell's opened flag
 * from the level state key "c{x}_{y}" and spawns a randomly chosen, randomly turned cloud on each
 * playable cell that is not yet opened. It listens for level-state updates, and whenever "hero.x"
 * or "hero.y" changes it opens the cells within exporeDistance of the hero, saving their flags and
 * shrinking their clouds away.
 */
using System;
using System.Collections;
using UnityEngine;

public sealed class MapClouds : MonoBehaviour
{
    [SerializeField] private MapView map;
    [SerializeField] private Profile.ProfileController profile;
    [SerializeField] private SceneLoader sceneLoader;
    [SerializeField] private MapObjectsState levelState;
    [SerializeField] private Vector3 cloudOffset = Vector3.up;
    [SerializeField] private int exporeDistance = 2;
    [SerializeField] private Transform[] cloudPrefabs;
    [SerializeField] private Vector2Int size = new Vector2Int(20, 20);
    [SerializeField] private Vector2Int offset = new Vector2Int(0, 0);
    
    private static readonly AnimationCurve curve = AnimationCurve.EaseInOut(0, 0, 1, 1);
    
    private const string xVariable = "hero.x";
    private const string yVariable = "hero.y";

    private bool[] openedMask;
    private Transform[] clouds;
    
    [SerializeField] private int factionId;
    public int FactionId => factionId;

    private void Awake()
    {
        FindDeps();
    }

    private void Start()
    {
        GenerateClouds();
        StartCoroutine(MakeFirstStep());
    }

    private IEnumerator MakeFirstStep()
    {
        // Waiting one frame lets the first reveal read hero.x/hero.y after other Start methods,
        // such as the hero restoring its saved cell, have run.
        yield return null;
        Explore(new Vector2Int(levelState[xVariable], levelState[yVariable]), exporeDistance);
    }
    
    public void Explore(Vector2Int playerCoord, int distance)
    {
        for (int i = -distance; i <= distance; i++)
        {
            for (int j = -distance; j <= distance; j++)
            {
                // With i and j each within ±distance, also bounding i + j keeps exactly the cells
                // within hex distance in MapView's layout: distance 1 gives 7 cells and leaves out
                // (1,1) and (-1,-1).
                if (i + j <= distance && i + j >= -distance)
                {
                    OpenCell(playerCoord + new Vector2Int(i, j));
                }
            }
        }
    }

    private void GenerateClouds()
    {
        openedMask = new bool[size.x * size.y];
        clouds = new Transform[size.x * size.y];
        for (int x = 0; x < size.x; x++)
        {
            for (int y = 0; y < size.y; y++)
            {
                var idx = x * size.y + y;
                openedMask[idx] = levelState[GetCellIdx(new Vector2Int(x, y))] > 0;
                var offsetSum = x + y;
                // This is the same cut-off test as MapView's default layout: with size 20×20,
                // cells with x + y ≤ 9 or x + y ≥ 29 get no cloud.
                if (!(offsetSum + 1 <= size.x * 0.5f || offsetSum + 1 >= size.x + size.y - size.x * 0.5f))
                {
                    if (!openedMask[idx])
                    {
                        var cloud = Instantiate(cloudPrefabs[UnityEngine.Random.Range(0, cloudPrefabs.Length)]);
                        cloud.transform.SetPositionAndRotation(map.CellCoordToPosition(new Vector2Int(x, y) + offset, 0.0f) + cloudOffset, Quaternion.Euler(0, UnityEngine.Random.Range(0, 360), 0));
                        clouds[idx] = cloud;
                    }
                }
            }
        }
    }

    private void OnEnable()
    {
        levelState.OnUpdate += OnVariableUpdate;
    }

    private void OnDisable()
    {
        levelState.OnUpdate -= OnVariableUpdate;
    }

    private void OnVariableUpdate(string varName, int value)
    {
        // OnEnable subscribes before Start builds the grid, so updates that arrive earlier are
        // ignored.
        if (openedMask == null)
        {
            return;
        }
        if (varName == xVariable || varName == yVariable)
        {
            Explore(new Vector2Int(levelState[xVariable], levelState[yVariable]), exporeDistance);
        }
    }

    private void OpenCell(Vector2Int mapCoord)
    {
        // Map coordinates are shifted back by offset into the local grid; cells outside the grid
        // and cells already opened are skipped, so each cell is saved only once.
        var coord = mapCoord - offset;
        if (coord.x < 0 || coord.y < 0 || coord.x >= size.x || coord.y >= size.y)
        {
            return;
        }
        var prevValue = openedMask[coord.x * size.y + coord.y];
        if (prevValue)
        {
            return;
        }
        openedMask[coord.x * size.y + coord.y] = true;
        levelState[GetCellIdx(coord)] = 1;
        var cloud = clouds[coord.x * size.y + coord.y];
        // Cut-off cells and cells already opened when the scene loaded have no cloud.
        if (cloud == null)
        {
            return;
        }
        StartCoroutine(HideAnimated(cloud));
    }

    private IEnumerator HideAnimated(Transform cloud, float animationTime = 0.35f, float delay = 0.3f)
    {
        // The random extra delay keeps timer / animationTime above 1 at first, so the cloud stays
        // at full scale: with 0.2 s extra it holds for 0.2 s, then shrinks along the ease curve
        // over 0.35 s and is deactivated.
        float timer = animationTime + UnityEngine.Random.Range(0, delay);
        while (timer > 0)
        {
            timer -= Time.deltaTime;
            cloud.localScale = Vector3.one * curve.Evaluate(Mathf.Clamp01(timer / animationTime));
            yield return null;
        }
        cloud.gameObject.SetActive(false);
    }

    private string GetCellIdx(Vector2Int coord)
    {
        return $"c{coord.x}_{coord.y}";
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
