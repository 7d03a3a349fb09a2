/*
 * Asset that owns the factions for a session and pays them gold on a timer. Create resets them to
 * two factions with 100 gold each and waits startDelay before the first payment. A
 * ScriptableObject gets no engine Update calls, so its owner must call Update every frame.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "factions_provider", menuName = "Configuration/Factions Provider")]
public sealed class FactionConfiguration : ScriptableObject
{
    [SerializeField]
    private float goldAddDelay = 1;
    [SerializeField]
    private float startDelay = 3;

    [System.NonSerialized]
    private Faction[] factions = new Faction[2]{ new Faction(0, 100), new Faction(1, 100) };

    private float timer;

    public static readonly Faction DefaultFaction = new Faction(-1, 100);

    public Faction[] Factions => factions;
    public Faction this[int factionId] => GetFaction(factionId);

    public Faction GetFaction(int id)
    {
        // Out-of-range ids get the shared DefaultFaction with id -1 instead of an exception.
        if (id < 0 || id >= factions.Length) {
            return DefaultFaction;
        }

        return factions[id];
    }

    public void Create()
    {
        factions = new Faction[2] { new Faction(0, 100), new Faction(1, 100) };
        timer = startDelay;
    }

    public void Update()
    {
        timer -= Time.deltaTime;

        if (timer > 0)
            return;

        // Adding keeps a steady cadence; e.g. goldAddDelay 1 and timer -0.2 give 0.8. Only one
        // payment happens per call, even after a long frame.
        timer += goldAddDelay;

        foreach(var faction in factions)
        {
            faction.ApplyGold();
        }
    }
}
