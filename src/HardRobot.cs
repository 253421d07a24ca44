/*
 * Moves a robot that, each frame, runs the first mode that applies: while dead it drifts toward a
 * far object, while hunting it chases a smaller hole, while it holds an object it walks there and
 * may flee, and otherwise it picks a new hole or object. Each move is a flat step of moveSpeed per
 * second. changeTargetTimer ends the current lock, and attackTimer is the cooldown before another
 * hole may be sought. Every branch returns early, so only one mode runs per frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class HardRobot : BaseRobot
{
    /// <summary>
    /// Min (x) and max (y) seconds, drawn with Random.Range, for locking an object or hunt and for
    /// some hunt cooldowns.
    /// </summary>
    public Vector2 targetLockRange;

    /// <summary>
    /// Min and max seconds of the cooldown after a hunted hole dies.
    /// </summary>
    public Vector2 attackLockRange;

    /// <summary>
    /// Min and max seconds of the cooldown after a hunt on a player hole ends, and after each new
    /// hunt begins.
    /// </summary>
    public Vector2 lockPlayerRange;

    [Range(0, 1)]
    public float closeTargetWeight;

    [Range(0, 1)]
    public float attackWeight;

    private float attackTimer;

    private bool runAway;

    private bool attackOver;

    private PlayerController targetHole;

    protected override void OnStart()
    {
        base.OnStart();
        // Drawn once per robot: attackOver is true with probability 1 - attackWeight, e.g. 0.25
        // gives 75%.
        attackOver = Random.Range(0.0f, 1.0f) > attackWeight;
    }

    protected override void OnUpdate()
    {
        UpdateWaitTimer();
        // Dropping the object target on each dead frame means the alive branches start with a
        // fresh choice once isDead turns false.
        if (isDead == true)
        {
            target = null;
        }
        if (isDead == true)
        {
            if (farTarget == null)
            {
                // A far target is sought only when none is held, and its lock is set only if one
                // was found, so an empty level retries every frame.
                farTarget = FindFurthestTarget();

                if (farTarget != null)
                {
                    changeTargetTimer = Time.time + Random.Range(targetLockRange.x, targetLockRange.y);
                }
            }

            if (farTarget)
            {
                // Move our position a step closer to the target.
                var step = Time.deltaTime * moveSpeed; // calculate distance to move
                var pos = Vector3.MoveTowards(transform.position, farTarget.position, step);
                // Keeping y holds the robot at its own height while it slides toward the goal.
                pos.y = transform.position.y;
                SetDirection(pos - transform.position);
                transform.position = pos;

                if (changeTargetTimer - Time.time<0 )
                {
                    farTarget = null;
                }
            }

            return;
        }

        if (targetHole != null)
        {
            // A dead hunt target is dropped, and the cooldown before the next hunt is drawn from
            // attackLockRange.
            if (targetHole.IsDead)
            {
                targetHole = null;
                attackTimer = Time.time + Random.Range(attackLockRange.x, attackLockRange.y);
            }
            else
            {
                // The chase goes on only while the hole is below currentLevel; once it reaches or
                // passes that level, the else branch gives up.
                if (targetHole.GetItemLevel() < currentLevel)
                {
                    // Move our position a step closer to the target.
                    var step = Time.deltaTime * moveSpeed; // calculate distance to move
                    var pos = Vector3.MoveTowards(transform.position, targetHole.transform.position, step);
                    pos.y = transform.position.y;
                    SetDirection(pos - transform.position);
                    transform.position = pos;
                    // The hunt lock set when the hunt began has run out; player holes get their
                    // cooldown from lockPlayerRange, other holes from targetLockRange.
                    if (changeTargetTimer - Time.time<0 )
                    {
                        if (targetHole.isPlayer)
                        {
                            attackTimer = Time.time + Random.Range(lockPlayerRange.x, lockPlayerRange.y);
                        }
                        else
                        {
                            attackTimer = Time.time + Random.Range(targetLockRange.x, targetLockRange.y);
                        }
                        targetHole = null;
                    }
                }
                else
                {
                    targetHole = null;
                    attackTimer = Time.time + Random.Range(targetLockRange.x, targetLockRange.y);
                }
            }
            // Returning here keeps object targeting off for as long as a hunt lasts.
            return;
        }

        if (target!=null)
        {
            // Move our position a step closer to the target.
            var step =  Time.deltaTime * moveSpeed; // calculate distance to move
            var pos=Vector3.MoveTowards(transform.position, target.position , step);
            pos.y = transform.position.y;
            SetDirection(pos - transform.position);
            transform.position = pos;

            if (changeTargetTimer - Time.time<0 )
            {
                target = null;
                if (runAway == true)
                {
                    runAway = false;
                }
            }

            // With a hole nearby and no flight under way, the robot swaps to the furthest object
            // and sets runAway, which blocks another swap until that lock runs out.
            if (AreHoleAround() == true && runAway == false)
            {
                target = FindFurthestTarget();
                if (target != null)
                {
                    changeTargetTimer = Time.time + Random.Range(targetLockRange.x, targetLockRange.y);
                    runAway = true;
                }
            }
            return;
        }

        // try to find new hole to attack
        if (attackTimer - Time.time < 0)
        {
            // A hunt is tried only once the cooldown has passed; when this returns null, object
            // picking below takes over.
            targetHole = FindClosestHole();
        }

        if (targetHole != null)
        {
            // For a hole that is not a robot, a closer object wins: with the object at distance 3
            // (squared 9) and the hole at 10 (squared 100), the hunt is dropped for the object.
            if (!(targetHole is BaseRobot))
            {
                Transform checkTarget = FindClosestTarget();
                if (checkTarget)
                {
                    if ((checkTarget.position - transform.position).sqrMagnitude < (targetHole.transform.position - transform.position).sqrMagnitude)
                    {
                        targetHole = null;
                        target = checkTarget;
                    }
                }
            }
            // Cooldown restarts whether the hunt continues or was swapped for an object, and the
            // hunt or the object is locked for targetLockRange.
            attackTimer = Time.time + Random.Range(lockPlayerRange.x, lockPlayerRange.y);
            changeTargetTimer = Time.time + Random.Range(targetLockRange.x, targetLockRange.y);
            return;
        }
        else
        {
            if (attackOver == true)
            {
                target = FindClosestTarget();
                if (target != null)
                {
                    // The object is locked for targetLockRange; the attack cooldown is left as it is.
                    changeTargetTimer = Time.time + Random.Range(targetLockRange.x, targetLockRange.y);
                }
                return;
            }

            // With closeTargetWeight 0.7, a roll of 0.4 picks the closest object and 0.8 the
            // furthest.
            float roll = Random.Range(0.0f, 1.0f);
            if (roll < closeTargetWeight)
            {
                target = FindClosestTarget();
                if (target != null)
                {
                    changeTargetTimer = Time.time + Random.Range(targetLockRange.x, targetLockRange.y);
                }
            }
            else
            {
                target = FindFurthestTarget();
                if (target != null)
                {
                    changeTargetTimer = Time.time + Random.Range(targetLockRange.x, targetLockRange.y);
                }
            }
        }
    }

    /// <summary>
    /// Returns the nearest registered hole that is not this robot, is alive, sits below
    /// currentLevel and lies within 20 units, or null if none qualifies.
    /// </summary>
    private PlayerController FindClosestHole()
    {
        List<PlayerController> holesContainer = LevelItemManager.Instance.holesContainer;
        PlayerController ret = null;
        float minDistSqr = System.Single.MaxValue;

        foreach(var item in holesContainer)
        {
            if (item == null)
            {
                continue;
            }

            if (item == this)
            {
                continue;
            }

            if (item.GetItemLevel() >= currentLevel)
            {
                continue;
            }

            if (item.IsDead == true)
            {
                continue;
            }

            float sqrDistance = (item.transform.position - transform.position).sqrMagnitude;
            // 400 is 20 squared; the strict < keeps the first of two equally near holes.
            if (sqrDistance < minDistSqr && sqrDistance <= 400)
            {
                minDistSqr = sqrDistance;
                ret = item;
            }
        }
        return ret;
    }

}
