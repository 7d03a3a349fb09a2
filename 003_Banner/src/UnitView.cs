/*
 * Drives a battle unit. It first charges forward for a short boost. After that it repeatedly picks
 * the nearest living unit of another faction, walks to it and attacks through its weapon effect
 * once in range. Every enabled unit sits in one static list used for targeting, boost interruption
 * and overlap resolution. Any movement clears a shared flag, so the first LateUpdate of that frame
 * pushes overlapping units apart. Hit lowers lives, and Death disables the component and destroys
 * the object after deathTime.
 */
using System.Collections.Generic;
using UnityEngine;

public sealed class UnitView : MonoBehaviour {
    /// <summary>
    /// Units join in OnEnable and leave in OnDisable, so dead, disabled units drop out of all
    /// shared queries.
    /// </summary>
    private static List<UnitView> allUnits = new List<UnitView>();
    
    [SerializeField]
    private int lives = 100;
    [SerializeField]
    private int factionId = 0;
    
    [Header("Visual params")]
    [SerializeField]
    private float size = .5f;
    [SerializeField]
    private float deathTime = .3f;
    [SerializeField]
    private float rotationSpeed = 180;
    [SerializeField]
    private WeaponData weapon = new WeaponData();
    [SerializeField]
    private float startBoostTime = 1;
    /// <summary>
    /// The default zone is one unit ahead with radius 0.2 and reacts to all three unit types.
    /// </summary>
    [SerializeField]
    private BoostStopZone[] boostStopZones = new BoostStopZone[]{ new BoostStopZone(Vector3.forward, InterruptionType.Warrior|InterruptionType.Shooter|InterruptionType.Horseman, 0.2f) };


    [Header("Main params (overriden by data)")]
    [SerializeField]
    private UnitData data = null;
    [SerializeField]
    private WeaponEffect weaponEffect = null;
    [SerializeField]
    private MeshRenderer[] renderers = null;

    /// <summary>
    /// Static, so one resolve pass per frame covers all units, whichever unit moved.
    /// </summary>
    private static bool resolved = false;
    /// <summary>
    /// Push accumulated for this unit during ResolvePositions.
    /// </summary>
    private Vector3 correction = Vector3.zero;
    private UnitView target = null;
    private float boostTimer = 0;
    private float reloadTimer = 0;

    private static Color[] factionColors = new Color[4]{ Color.blue, Color.red, Color.green, Color.yellow };

    public bool IsAlive => lives > 0;
    public float Speed => data.Speed;
    public float AttackRange => data.AttackRange;

    public Vector3 Position => transform.position;
    public Quaternion Rotation => transform.rotation;
    public UnitType Type => data.Type;
    public UnitSize Size => data.Size;

    public void Init(UnitData unitData, WeaponData weaponData) {
        // Null arguments keep the inspector values; lives are reset to the data's maximum.
        data = unitData ?? data;
        weapon = weaponData ?? weapon;
        lives = data.MaxLives;
    }

    private void Start() {
        SetColor(factionId);
        // Each unit charges straight ahead for startBoostTime seconds after it appears.
        boostTimer = startBoostTime;
    }

    public void SetFaction(int newFactionId) {
        factionId = newFactionId;
        // Dropping the target forces a new search that uses the new faction.
        target = null;
        SetColor(factionId);
    }

    public void Hit(int damage) {
        lives -= damage;

        if (lives <= 0) {
            Death();
        }
    }

    private void Death()
    {
        Destroy(gameObject, deathTime);
        // Disabling runs OnDisable, which removes the unit from allUnits so no one targets or
        // avoids it.
        enabled = false;
    }

    private void OnEnable() {
        allUnits.Add(this);
    }

    private void OnDisable() {
        allUnits.Remove(this);
    }

    private void Update() {
        ReloadWeapon(Time.deltaTime);

        // While boosting the unit only moves forward and reloads.
        if (BoostMove()) {
            return;
        }

        if (target == null || !target.IsAlive)
        {
            TryFindNearestTarget();
        }
        else
        {
            Vector3 direction = target.Position - Position;

            // e.g. with range 2, a target 3 away is walked toward and one 1.5 away is attacked.
            if (direction.magnitude >= data.AttackRange)
            {
                MoveToDirection(direction.normalized);
            }
            else
            {
                if (reloadTimer <= 0)
                {
                    // Adding carries any overshoot; e.g. a timer at -0.1 plus a 1 second reload
                    // gives 0.9.
                    reloadTimer += weapon.GetReloadTime();

                    // Damage is delivered by the effect, which may apply it later, as an arrow
                    // does.
                    weaponEffect?.Attack(target, weapon.GetDamage());
                }
            }
        }
    }

    public void ReloadWeapon(float deltaTime)
    {
        // Stops once below zero, so the timer never sinks more than one frame's delta past zero.
        if (reloadTimer < 0)
            return;

        reloadTimer -= deltaTime;
    }

    private bool BoostMove()
    {
        if (boostTimer <= 0)
            return false;

        if (CheckBoostInterruptZones())
        {
            // An enemy in a zone ends the boost, but the unit still moves forward once this frame.
            boostTimer = 0;
        }

        boostTimer -= Time.deltaTime;
        MoveToDirection(transform.rotation * Vector3.forward);

        return true;
    }

    private bool CheckBoostInterruptZones()
    {
        var position = Position;
        var rotation = Rotation;

        foreach(var zone in boostStopZones)
        {
            foreach (var unit in allUnits)
            {
                // Zone centres turn with the unit; SupportType throws for a unit type it does not
                // list.
                if (unit.IsAlive && zone.SupportType(unit.data.Type) && IsEnemy(this, unit) && Vector3.Distance(unit.Position, position + rotation * zone.Offset) < zone.Size)
                {
                    return true;
                }
            }
        }

        return false;
    }

    private void MoveToDirection(Vector3 direction)
    {
        var movement = direction * (Speed * Time.deltaTime);

        transform.position += movement;
        resolved = false;

        // Flattening keeps the facing to a turn about the vertical axis, capped at rotationSpeed
        // degrees per second.
        movement.y = 0;
        transform.rotation = Quaternion.RotateTowards(Rotation, Quaternion.LookRotation(movement.normalized), rotationSpeed * Time.deltaTime);
    }

    private void LateUpdate() {
        if (!resolved) {
            ResolvePositions();
            resolved = true;
        }
    }

    /// <summary>
    /// All corrections are computed before any is applied, so list order does not matter. Each pair
    /// with overlapping radii moves each unit back by half the overlap. E.g. sizes 0.5 and 0.5 with
    /// centres 0.6 apart give -0.4, so each unit is pushed 0.2 away. Two units at exactly the same
    /// point get no push, because a zero vector normalizes to zero.
    /// </summary>
    private static void ResolvePositions() {
        foreach (var unit in allUnits) {
            unit.correction = Vector3.zero;
        }

        foreach (var unit in allUnits) {
            foreach (var other in allUnits) {
                if (unit == other) {
                    continue;
                }

                Vector3 direction = other.Position - unit.Position;
                float distance = direction.magnitude - (unit.size + other.size);

                if (distance < 0) {
                    unit.correction += direction.normalized * distance * 0.5f;
                }
            }
        }

        foreach (var unit in allUnits) {
            unit.transform.position += unit.correction;
        }
    }

    private void TryFindNearestTarget() {
        float minDistance = float.MaxValue;
        Vector3 position = Position;
        UnitView nearest = null;

        foreach(var unit in allUnits) {
            if (unit.IsAlive && IsEnemy(this, unit)) {
                // Squared distance is enough for comparison; with no living enemy the target
                // becomes null.
                var distance = Vector3.SqrMagnitude(position - unit.Position);

                if (minDistance > distance) {
                    minDistance = distance;
                    nearest = unit;
                }
            }
        }

        target = nearest;
    }

    /// <summary>
    /// Units of different factions count as enemies.
    /// </summary>
    private bool IsEnemy(UnitView a, UnitView b) => a.factionId != b.factionId;

    private void SetColor(int factionId) {
        var color = GetColor(factionId);
        
        foreach(var renderer in renderers) {
            renderer.material.color = color;
        }
    }

    /// <summary>
    /// Adding the length wraps small negative ids; e.g. -1 maps to index 3, yellow.
    /// </summary>
    private Color GetColor(int factionId) => factionColors[(factionId + factionColors.Length) % factionColors.Length];

    /// <summary>
    /// Editor callback run when the component is added or reset.
    /// </summary>
    private void Reset() {
        FindRenderers();
    }

    [ContextMenu("Find renderers")]
    private void FindRenderers() {
        renderers = GetComponentsInChildren<MeshRenderer>();
    }

    private void OnDrawGizmosSelected() {
        DrawGizmos(Position, Rotation);
    }

    /// <summary>
    /// Public so the gizmos can be drawn for any given pose, not only the current one.
    /// </summary>
    public void DrawGizmos(Vector3 position, Quaternion rotation) {
        Gizmos.color = Color.green;
        Gizmos.DrawWireSphere(position, size);

        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(position, data.AttackRange);

        Gizmos.color = Color.blue;

        if (target != null) {
            Gizmos.DrawLine(position, target.Position);
            Gizmos.DrawWireSphere(position, 0.1f);
        }

        foreach(var zone in boostStopZones)
        {
            Gizmos.DrawWireSphere(position + rotation*zone.Offset, zone.Size);
        }
    }

    [System.Serializable]
    private struct BoostStopZone
    {
        public Vector3 Offset;
        public InterruptionType Type;
        public float Size;

        public BoostStopZone(Vector3 offset, InterruptionType type, float size = 0.5f)
        {
            Offset = offset;
            Type = type;
            Size = size;
        }

        /// <summary>
        /// Checks whether the zone's flags include the unit's type.
        /// </summary>
        public bool SupportType(UnitType type)
        {
            switch(type)
            {
                case UnitType.Warrior:
                    return (Type & InterruptionType.Warrior) > 0;
                case UnitType.Shooter:
                    return (Type & InterruptionType.Shooter) > 0;
                case UnitType.Horseman:
                    return (Type & InterruptionType.Horseman) > 0;
            }

            throw new System.ArgumentOutOfRangeException(nameof(type));
        }
    }

    [System.Flags]
    public enum InterruptionType
    {
        None = 0,

        Warrior = 1,
        Shooter = 2,
        Horseman = 4,
        /// <summary>
        /// Combined masks for zones that react to several types.
        /// </summary>
        NoHorse = Warrior | Shooter,
        CloseRange = Warrior | Horseman,
    }
}
