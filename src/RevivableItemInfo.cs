/*
 * An item such as a car or a person that follows a looped list of road points at fixed speed and
 * height. While moving it is a kinematic, gravity-free trigger. StartFallDown turns on physics so
 * it can drop, and StopFallDown turns it back into a trigger. Its spawner fields are assigned from
 * outside before OnStart runs. When the item is destroyed it either starts a respawn timer or
 * lowers the matching spawner's count.
 */
using System.Collections.Generic;
using UnityEngine;

public class RevivableItemInfo : ItemInfo
{
    public float moveSpeed;
    public bool isFaster; //是否加速
    public bool isCar;
    public Animator humanAnimator;
    private List<Collider> colliders;

    /// <summary>
    /// OnStart places the item on the point before this index and faces it toward this point, so
    /// the spawner sets the index before OnStart runs.
    /// </summary>
    internal int theNextRoadPointIndex = 0;
    internal CarRoadPositions carRoadPositions;
    internal HumanRoadPositions humanRoadPositions;
    internal HumanBorn humanBorn;
    internal HumanRevive humanRevive;
    internal CarBorn carBorn;

    Transform[] roadPositions;

    private float startHeight;
    private bool initAnimator;

    protected override void OnStart()
    {
        isRevivable = true;

        if (isCar)
        {
            roadPositions = carRoadPositions.CarRoadPointsPositions;
        }
        else
        {
            roadPositions = humanRoadPositions.HumanRoadPointsPositions;
        }
        transform.LookAt(roadPositions[theNextRoadPointIndex]);

        // Index 0 wraps to the last point, so the item starts on the segment that closes the loop.
        if (theNextRoadPointIndex - 1 < 0)
        {
            transform.position = roadPositions[roadPositions.Length - 1].position;
        }
        else
        {
            transform.position = roadPositions[theNextRoadPointIndex - 1].position;
        }


        if (!unlocked)
        {
            var _lockedMaterial = gameObject.GetComponent<SetLockedItemMaterial>();
            if (_lockedMaterial != null)
            {
                _lockedMaterial.SetLockedMaterial(true);
            }
        }

        // Colliders are cached once and made triggers, so a moving item passes through things
        // until StartFallDown makes them solid.
        colliders = new List<Collider>();
        gameObject.GetComponentsInChildren<Collider>(colliders);
        foreach (var itemCollider in colliders)
        {
            itemCollider.isTrigger = true;
        }
        selfRig.isKinematic=true;
        selfRig.useGravity = false;
        startHeight = transform.position.y;
    }

    public override bool StartFallDown(int layer)
    {
        var result = base.StartFallDown(layer);
        if (!result) { return false; }

        foreach (var itemCollider in colliders)
        {
            itemCollider.isTrigger = false;
        }
        selfRig.isKinematic = false;
        selfRig.useGravity = true;
        return result;
    }

    public override void StopFallDown(int layer)
    {
        base.StopFallDown(layer);

        foreach (var itemCollider in colliders)
        {
            // Each collider's own attached Rigidbody is reset here, not only selfRig.
            itemCollider.attachedRigidbody.isKinematic = true;
            itemCollider.attachedRigidbody.useGravity = false;
            itemCollider.isTrigger = true;
        }
    }

    void Update()
    {
        Move();
        if(!initAnimator && humanAnimator!=null && humanAnimator.isInitialized)
        {
            
            // Speed is set to 2 for fast items and to 1 otherwise, once, after the Animator
            // finishes initialising.
            humanAnimator.SetInteger("Speed", isFaster ? 2 : 1);
            initAnimator = true;
        }
    }

    /// <summary>
    /// A revive spawner takes priority. Without one, the human or car spawner count drops by one,
    /// depending on isCar.
    /// </summary>
    private void OnDestroy()
    {
        if (humanRevive != null)
        {
            humanRevive.StartTiming();
        }
        else if (!isCar)
        {
            humanBorn.countOfHuman--;
        }
        else
        {
            carBorn.countOfCars--;
        }
    }

    public void Move()
    {
        if(isFalling)
        {
            return;
        }
        Vector3 moveVec = roadPositions[theNextRoadPointIndex].position;
        moveVec.y = transform.position.y;
        Vector3 dir = moveVec - transform.position;
        Vector3 nextPos = transform.position + Vector3.Normalize(dir) * moveSpeed * Time.deltaTime;
        transform.LookAt(moveVec);

        // Within about 0.39 units (squared distance 0.15) the item snaps onto the point and
        // targets the next one, wrapping to 0 after the last.
        if (dir.sqrMagnitude < 0.15f)
        {
            nextPos = moveVec;
            theNextRoadPointIndex++;
            if (theNextRoadPointIndex >= roadPositions.Length)
            {
                theNextRoadPointIndex = 0;
            }
        }
        // Height eases back toward the starting height at rate 10 per second, which evens out
        // drops left by falling.
        nextPos.y = Mathf.Lerp(nextPos.y, startHeight, Time.deltaTime*10);
        transform.position = nextPos;
    }
}
