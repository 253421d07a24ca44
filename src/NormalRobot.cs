/*
 * Moves a robot that, each frame, wanders toward far objects while dead. While alive it chases its
 * object target and swaps to the furthest object when holes come near. With no target it picks a
 * new object and locks onto it for a time drawn from targetLockRange. This robot never hunts
 * holes.
 */
using UnityEngine;
using System;

public class NormalRobot : BaseRobot
{
    public Vector2 targetLockRange;

    [Range(0, 1)]
    public float attackWeight;

    private bool runAway;

    private bool attackOver;

    protected override void OnStart()
    {
        base.OnStart();
        // Drawn once per robot: attackOver is true with probability 1 - attackWeight, and such
        // robots always take the closest object.
        attackOver = UnityEngine.Random.Range(0.0f, 1.0f) > attackWeight;
    }

    protected override void OnUpdate()
    {
        UpdateWaitTimer();
        if (isDead == true)
        {
            GoToFurthestTarget();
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
           
            // runAway blocks a second swap until the flight's lock runs out and the target is
            // released.
            if (AreHoleAround() == true && runAway == false)
            {
                target = FindFurthestTarget();
                if (target != null)
                {
                    changeTargetTimer = Time.time + UnityEngine.Random.Range(targetLockRange.x, targetLockRange.y);
                    runAway = true;
                }
            }
        }
        else
        {
            if (attackOver == true)
            {
                target = FindClosestTarget();
            }
            else
            {
                float roll = UnityEngine.Random.Range(0.0f, 1.0f);
                // Robots without attackOver go for the closest or the furthest object with equal
                // odds.
                if (roll < 0.5f)
                {
                    target = FindClosestTarget();
                }
                else
                {
                    target = FindFurthestTarget();
                }
            }
            // The lock is set only when a target was found; otherwise the choice is made again
            // next frame.
            if (target != null)
            {
                changeTargetTimer = Time.time + UnityEngine.Random.Range(targetLockRange.x, targetLockRange.y);
            }
        }
    }
}
