/*
 * A contract for sending a hero toward a world position.
 */
using UnityEngine;

public interface IHeroController
{
    void SendHero(Vector3 position);
}
