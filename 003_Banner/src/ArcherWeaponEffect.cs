/*
 * Shoots an arrow at a unit after a random delay, flies it along an arc and deals the damage when
 * it lands. Attack picks the start and end points and may shift the end point by a random sideways
 * miss offset. It then starts ArrowFly, which takes an idle arrow from the pool or creates one,
 * moves it over flyTime and pushes it slightly forward for deathDelay. Finally it hides the arrow
 * and hits the unit if the unit still exists and is alive.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ArcherWeaponEffect : WeaponEffect
{
    [SerializeField]
    private Transform arrowPrefab = null;
    [SerializeField]
    private float flyTime = 0.3f;
    [SerializeField]
    private Vector3 offset = Vector3.zero;
    [SerializeField]
    private float minDelay;
    [SerializeField]
    private float maxDelay;
    [SerializeField]
    private AnimationCurve flyCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0));
    [SerializeField]
    private float flyFactor = 1f;
    [SerializeField]
    private float deathDelay = 0.0f;
    [SerializeField]
    private float missChance = 0.5f;
    [SerializeField]
    private float missRadius = 0.5f;

    /// <summary>
    /// Pool of every arrow created so far; inactive ones are free for reuse and the list only
    /// grows.
    /// </summary>
    private readonly List<Transform> arrows = new List<Transform>();

    public override void Attack(UnitView unit, int damage)
    {
        var fromPoint = transform.position;
        var toPoint = unit.Position;
        Vector3 missDirection = Vector3.zero;

        if (UnityEngine.Random.Range(0f, 1f) < missChance)
        {
            // The offset lies only on x and z within ±missRadius, so the arrow lands beside the
            // target at the same height.
            missDirection = new Vector3(UnityEngine.Random.Range(-missRadius, missRadius), 0, UnityEngine.Random.Range(-missRadius, missRadius));
        }

        // The target point is captured now, so the arrow lands where the unit stood when it fired,
        // not where it moves to during the delay.
        StartCoroutine(ArrowFly(fromPoint + offset, toPoint + offset + missDirection, UnityEngine.Random.Range(minDelay, maxDelay), unit, damage));
    }

    private Transform GetFreeArrow()
    {
        // Any deactivated arrow has finished its flight and can be reused.
        var arrow = arrows.FirstOrDefault(arrow => !arrow.gameObject.activeSelf);

        if (arrow == null)
        {
            arrow = Instantiate(arrowPrefab, transform);
            arrows.Add(arrow);
        }

        return arrow;
    }

    private IEnumerator ArrowFly(Vector3 from, Vector3 to, float delay, UnitView enemy, int damage) {
        yield return new WaitForSeconds(delay);

        var arrow = GetFreeArrow();

        arrow.gameObject.SetActive(true);
        arrow.position = from;
        arrow.rotation = Quaternion.LookRotation((to - from).normalized, Vector3.up);

        // Without this the trail would streak from where the arrow last landed to the new start
        // point.
        ClearTail(arrow);

        var prevPosition = from;
        var timer = flyTime;

        while (timer > 0)
        {
            yield return null;

            timer -= Time.deltaTime;

            // factor runs from 1 down to 0, so 1 - factor is flight progress; e.g. flyTime 0.3 and
            // timer 0.15 give factor 0.5, the midpoint, raised by flyCurve(0.5) * flyFactor = 1
            // with defaults.
            float factor = timer / flyTime;
            var position = Vector3.Lerp(to, from, factor) + new Vector3(0, flyCurve.Evaluate(1 - factor) * flyFactor);

            arrow.position = position;
            // Facing the step just taken tilts the arrow along the arc.
            arrow.rotation = Quaternion.LookRotation(position - prevPosition, Vector3.up);

            prevPosition = position;
        }
        
        // The last frame can push timer below zero, so the arrow is snapped exactly onto the
        // target.
        arrow.position = to;

        // The arrow sinks 0.1 units further along its facing while it waits to disappear.
        var hidePosition = to + arrow.forward * .1f;

        timer = deathDelay;

        while (timer > 0)
        {
            yield return null;

            timer -= Time.deltaTime;

            // timer / deathDelay goes from 1 to 0, moving the arrow from the landing point to
            // hidePosition; a deathDelay of 0 skips the loop, so there is no division by zero.
            arrow.position = Vector3.Lerp(hidePosition, to, timer / deathDelay);
        }

        arrow.gameObject.SetActive(false);

        // The unit may have been destroyed during the flight; Unity's null check is true for
        // destroyed objects.
        if (enemy != null && enemy.IsAlive) {
            enemy.Hit(damage);
        }
    }

    private void ClearTail(Transform arrow)
    {
        // A trail is optional on the arrow prefab.
        var tail = arrow.GetComponent<TrailRenderer>();

        if (tail == null) return;

        tail.Clear();
    }
}
