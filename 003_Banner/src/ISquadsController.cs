using UnityEngine;

/// <summary>
/// Lineup editing that the battle screen drives by dragging squads.
/// </summary>
public interface ISquadsController
{
    bool CanDrag(SquadController squad);
    void Drag(SquadController squad, Vector3 position);
    void EndDrag(SquadController squad, Vector3 position);
}
