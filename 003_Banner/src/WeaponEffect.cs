/*
 * Base weapon effect that damages a living target at once; ArcherWeaponEffect overrides Attack to
 * deliver damage later.
 */
using UnityEngine;

public class WeaponEffect : MonoBehaviour {
    public virtual void Attack(UnitView enemy, int damage) {
        if (enemy != null && enemy.IsAlive) {
            enemy.Hit(damage);
        }
    }
}
