/*
 * Controls one squad made of several unit views. On Start it creates one unit per offset, rotated
 * by the squad's transform, then applies its faction and its level stats taken from UpgradesData.
 * Optionally it plays a scale-in animation, and it updates the label. Units start disabled unless
 * activateOnStart is set, and ActivateUnits enables them when the battle begins. The squad counts
 * as alive while any of its units is alive.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using Random = UnityEngine.Random;

public sealed class SquadController : MonoBehaviour
{
    [SerializeField] private string id;
    [SerializeField] private string viewName;
    [SerializeField] private int level;
    [SerializeField] private UpgradesData upgrade;
    [SerializeField] private int factionId;
    [SerializeField] private UnitView unitPrefab;
    [SerializeField] private bool activateOnStart;
    /// <summary>
    /// When this is false, no units are created, controlUnits stays empty and IsAlive is always
    /// false.
    /// </summary>
    [SerializeField] private bool generateOnStart = true;
    [SerializeField] private bool showAnimated;
    [SerializeField] private TMP_Text textLabel;
    [SerializeField] private Vector3[] offsets = new Vector3[0];
    [SerializeField] private Vector2Int gridSize = new Vector2Int(3,3); 
    [SerializeField] private Vector2 cellSize = Vector2.one;
    [SerializeField] private float showAnimationTime = .3f;

    /// <summary>
    /// This list fills only during GenerateArmy, which runs from Start.
    /// </summary>
    private readonly List<UnitView> controlUnits = new List<UnitView>();
    private static readonly AnimationCurve showCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);

    public Vector3 Position => transform.position;
    public float Speed => unitPrefab?.Speed ?? 1f;
    public UnitType Type => unitPrefab?.Type ?? UnitType.Warrior;
    public string Id => id;
    public int Level => level;

    /// <summary>
    /// Any returns false on an empty list, so a squad with no units is treated as dead.
    /// </summary>
    public bool IsAlive => controlUnits.Any(unit => unit.IsAlive);

    private void Start()
    {
        if (generateOnStart)
        {
            GenerateArmy();
        }

        if (showAnimated)
        {
            ShowAnimated();
        }

        UpdateLabel();
    }

    public void ActivateUnits()
    {
        foreach (var unit in controlUnits)
        {
            if (unit == null)
                continue;

            unit.enabled = true;
        }

        if (textLabel != null)
        {
            textLabel.enabled = false;
        }
    }

    public void ShowAnimated()
    {
        // Setting the flag matters when this is called before Start: the units do not exist yet,
        // so Start runs the animation again once they have been generated.
        showAnimated = true;
        
        foreach (var unit in controlUnits)
        {
            unit.transform.localScale = Vector3.zero;
        }

        StartCoroutine(ShowAnimation(showAnimationTime));
    }
    public void DestroyAnimated()
    {
        // The object is destroyed after the same delay the hide coroutine runs for, so the shrink
        // can play before removal.
        Destroy(gameObject, showAnimationTime);
        StartCoroutine(HideAnimation(showAnimationTime));
    }
    
    private void GenerateArmy()
    {
        var position = transform.position;
        var rotation = transform.rotation;
        foreach (var offset in offsets)
        {
            controlUnits.Add(CreateUnit(unitPrefab, position + rotation * offset));
        }
        // Re-applies the faction and level that were stored earlier. SetFaction and SetLevel can
        // be called right after Instantiate, before Start has created any units, and the stored
        // values then reach the new units here.
        SetFaction(factionId);
        SetLevel(level);
    }

    private UnitView CreateUnit(UnitView prefab, Vector3 position)
    {
        var unit = Instantiate(prefab, transform);
        unit.transform.position = position;
        unit.enabled = activateOnStart;
        return unit;
    }

    public void SetFaction(int newFactionId)
    {
        factionId = newFactionId;
        foreach (var unit in controlUnits)
        {
            unit?.SetFaction(factionId);
        }
    }
    
    public void SetLevel(int newLevel)
    {
        level = newLevel;
        foreach (var unit in controlUnits)
        {
            // The stat data is built from the same level for each unit, so all units in a squad
            // share one level.
            unit?.Init(upgrade.GetUnitData(level), upgrade.GetWeaponData(level));
        }

        UpdateLabel();
    }

    [ContextMenu("Generate grid")]
    private void GenerateGrid()
    {
        // The offset for cell (x, y) is stored at x + y * gridSize.x. With a 3×3 grid and cellSize
        // 1, the offsets span -1, 0 and 1 on both X and Z.
        offsets = new Vector3[gridSize.x * gridSize.y];
        
        for (var x = 0; x < gridSize.x; x++)
        {
            for (var y = 0; y < gridSize.y; y++)
            {
                var idx = x + y * gridSize.x;
                offsets[idx] = new Vector3((x - ((gridSize.x - 1f) * .5f)) * cellSize.x, 0f, (y - ((gridSize.y - 1f) * .5f)) * cellSize.y);
            }
        }
    }

    IEnumerator HideAnimation(float time)
    {
        // The timer counts down from time to 0, so the scale follows the curve from 1 down to 0.
        for (var timer = time; timer >= 0; timer -= Time.deltaTime)
        {
            foreach (var unit in controlUnits)
            {
                unit.transform.localScale = Vector3.one * showCurve.Evaluate(timer / time);
            }
            yield return null;
        }

        // Forces a scale of exactly zero, because the loop can end on a timer slightly above 0.
        foreach (var unit in controlUnits)
        {
            unit.transform.localScale = Vector3.zero;
        }
    }
    IEnumerator ShowAnimation(float time)
    {
        for (var timer = time; timer >= 0; timer -= Time.deltaTime)
        {
            foreach (var unit in controlUnits)
            {
                // Evaluating 1 - timer / time reverses the hide curve, growing the scale from 0 to
                // 1.
                unit.transform.localScale = Vector3.one * showCurve.Evaluate(1f - timer / time);
            }
            yield return null;
        }
        
        foreach (var unit in controlUnits)
        {
            unit.transform.localScale = Vector3.one;
        }
    }

    private void OnDrawGizmosSelected()
    {
        var groupPosition = transform.position;
        var rotation = transform.rotation;
        unitPrefab?.DrawGizmos(groupPosition, rotation);
    }

    private void Reset()
    {
        // Gives a new component an id equal to its object name in lower case, which is the same
        // form SquadsConfiguration uses when it imports prefabs.
        id = name.ToLower();
    }

    [ContextMenu("Set id")]
    private void SetId()
    {
        id = name.ToLower();
    }

    private void OnDrawGizmos()
    {
        var groupPosition = transform.position;
        var rotation = transform.rotation;

        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(groupPosition, .5f);
        Gizmos.DrawWireSphere(groupPosition + rotation * Vector3.forward, 0.1f);

        Gizmos.DrawLine(groupPosition, groupPosition + rotation * Vector3.forward);

        Gizmos.color = Color.yellow;
        // If there is no unit prefab, the gizmo cubes use the small size.
        var size = GetSize(unitPrefab?.Size ?? UnitSize.Small);
        foreach (var offset in offsets)
        {
            Gizmos.DrawCube(groupPosition + rotation * offset, size);
        }
    }

    private Vector3 GetSize(UnitSize size)
    {
        switch (size)
        {
            case UnitSize.Small: return Vector3.one * .06f;
            case UnitSize.Medium: return Vector3.one * .18f;
            case UnitSize.Big: return Vector3.one * .3f;
        }

        // A size not listed in the switch is drawn as a unit cube.
        return Vector3.one;
    }

    private void UpdateLabel()
    {
        if (textLabel == null)
            return;
        // The label shows the view name and the level, for example "Archers #3".
        textLabel.text = $"{viewName} #{level}";
        textLabel.enabled = true;
    }
}
