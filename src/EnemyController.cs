/*
 * Runs an enemy hole that wanders in random directions, records colliders that enter its search
 * trigger and chases things it can eat. GetNewTarget prunes its lists, gathers items and holes
 * whose level is below its own, and picks the nearest one, preferring holes. OnUpdate then moves
 * the enemy by mode: with isNoTarget it wanders, with isFollow it chases a moving item or a hole
 * for up to three seconds, and otherwise it walks straight at a fixed item until initTime runs
 * out. While dead it drifts randomly with its camera off until deadTime has passed, then revives.
 */
using Gravity.ColorRoad;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EnemyController : PlayerController, IPositionMonitorTarget
{
    public bool isNoTarget;
    public int levelUpScore = 0;
    public float leftEdge = 0f;
    public float rightEdge = 0f;
    public float topEdge = 0f;
    public float bottomEdge = 0f;
    public float initTime;//When enemy is out of searchRange, start a timer,when timer to inittime, restart find target.
    /// <summary>
    /// Length of one random wander leg in seconds; OnStart sets it to 3.
    /// </summary>
    public float noTargetTime;
    public SphereCollider searchRange;
    public float searchRangeRadius;
    public float searchTime;
    public GameObject[] iconBg;
    public GameObject[] iconStar;
    public Text enemyNameText;
    public Collider selfCollider;
    public Canvas canvas;
    private float searchTimer;

    /// <summary>
    /// True while chasing a revivable item or a hole. False with a target set means straight travel
    /// to a fixed item.
    /// </summary>
    private bool isFollow;
    /// <summary>
    /// Zero acts as a sentinel: the first follow frame only starts the timer, and each follow lasts
    /// three seconds.
    /// </summary>
    private float followTimer = 0f;
    /// <summary>
    /// Time spent heading for a fixed item; only InitFlags resets it.
    /// </summary>
    private float initTimer;
    private float previousSearchRangeRadius;
    private Vector3 enemyRandomDirection;
    private Vector3 enemyFollowDirection;
    private Vector3 enemyDirection;
    private Vector3 targetPosition;
    /// <summary>
    /// Colliders seen by the search trigger; entries are removed only once destroyed.
    /// </summary>
    private List<Collider> itemsCollider;
    private List<IItemsDataInfo> eatableTargets;//eatable targets in searchRange
    private List<IHole> holeTargets;//enemy's target
    private Vector3 previousPosition;
    /// <summary>
    /// Current movement speed. Move multiplies by it, so 0 holds the enemy still.
    /// </summary>
    private float speedNow;
    private IItemsDataInfo targetItem;//move to target
    /// <summary>
    /// Zero means a new random direction is due.
    /// </summary>
    private float randomDirectionTimer = 0;

    protected override void OnStart()
    {
        itemsCollider = new List<Collider>();
        eatableTargets = new List<IItemsDataInfo>();
        holeTargets = new List<IHole>();
        // The inspector values for searchTime and noTargetTime are replaced here.
        searchTime = 5f;
        searchTimer = 0f;
        isNoTarget = true;
        randomDirectionTimer = 0;
        noTargetTime = 3;
        deadTimer = 0f;
        speedNow = moveSpeed;
        // Remembered so that UpdateSearchRange can restore the radius.
        previousSearchRangeRadius = searchRange.radius;
        InitFollowItem();
        // Registers with the enemy position monitor, which reads MonitorType.
        EnemyPositionMonitor.Instance.AddTarget(this);
        canvas.worldCamera = Camera.main;
    }

    protected override void OnUpdate()
    {
        // Before the round starts, a target is chosen, so the enemy can move as soon as the round
        // begins.
        if (!roundTimer.isStart && targetItem == null)
        {
            GetNewTarget();
            return;
        }

        if (!roundTimer.isStart || roundTimer.isGameOver)
            return;

        if (isDead)
        {
            MoveToRandomPosition(deadTime);
            deadTimer += Time.deltaTime;
            currentCamera.SetActive(false);
            if (deadTimer >= deadTime)
            {
                ItemRevive();
                currentCamera.SetActive(true);
            }
            // If the hole picture has drifted more than 20 units away, it is snapped back to just
            // above the enemy.
            if (Vector3.Distance(transform.position, blackHolePic.transform.position) > 20f)
            {
                blackHolePic.transform.localPosition = new Vector3(0f, 0.2f, 0f);
            }
            return;
        }

        if (isNoTarget)
        {
            // Wandering restores full speed after an item contact has set it to 0.
            speedNow = moveSpeed;
            MoveToRandomPosition(noTargetTime);
        }
        else
        {
            if (!isFollow)
            {
                MoveToUnrevivableItem();
                initTimer += Time.deltaTime;
                // Gives up on a fixed item after initTime seconds and goes back to wandering.
                if (initTimer > initTime)
                {
                    InitFlags();
                }
            }
            else
            {
                if (!(targetItem is IHole))
                {
                    MoveToRevivableItem();
                }
                else
                {
                    // A hole is chased only while GetItemState reports false; otherwise a new
                    // target is chosen.
                    if (targetItem != null && !targetItem.GetItemState())
                    {
                        MoveToBlackHole();
                    }
                    else
                    {
                        GetNewTarget();
                    }
                }
            }
        }
    }

    public void HandleTriggerEnterSearchArea(Collider other)
    {
        // Keeps only colliders that carry one of targetTags, and each one only once.
        if (!Tag.CheckTag(other, targetTags))
            return;

        if (!itemsCollider.Contains(other))
        {
            itemsCollider.Add(other);
        }
    }
    public void HanleTriggerEnterItemArea(Collider other)
    {
        if (!other.CompareTag("Item"))
            return;
        var item = other.GetComponentInParent<IItemsDataInfo>();
        // Contact with an item at or below the enemy's level halts the enemy when it has a target,
        // and restores full speed when it is wandering.
        if (item == null || item.GetItemLevel() > currentLevel)
            return;
        if (isNoTarget == false)
        {
            speedNow = 0;
        }
        else
        {
            speedNow = moveSpeed;
        }
    }

    public void HanleTriggerExitItemArea(Collider other)
    {
    }

    public override void ItemDie()
    {
        base.ItemDie();
        // Zero makes the next wander leg pick a fresh direction.
        randomDirectionTimer = 0;
    }

    private void Move(Vector3 direction)
    {
        // Within 0.3 of targetPosition the flag keeps its last heading, while movement continues.
        if (Vector3.Distance(targetPosition, transform.position) >= 0.3f)
        {
            directionFlag.transform.forward = -direction;
        }
        transform.position += direction * speedNow * Time.deltaTime;
    }

    /// <summary>
    /// Move to random position
    /// </summary>
    private void MoveToRandomPosition(float duration)
    {
        // Works in three phases: at exactly 0 it picks a direction, before duration it moves along
        // it, then it resets and searches. With noTargetTime 3, the enemy walks for about three
        // seconds before GetNewTarget runs.
        if (randomDirectionTimer == 0)
        {
            GetRandomDirection();
            randomDirectionTimer += Time.deltaTime;
        }
        else if (randomDirectionTimer < duration)
        {
            Move(enemyRandomDirection);
            randomDirectionTimer += Time.deltaTime;
        }
        else if (randomDirectionTimer >= duration)
        {
            randomDirectionTimer = 0;
            UpdateSearchRange();
            GetNewTarget();
        }
    }

    /// <summary>
    /// Move To Revivable Item
    /// </summary>
    private void MoveToRevivableItem()
    {
        if (targetItem == null)
        {
            // A lost target drops the enemy back to wandering and ends the follow.
            isNoTarget = true;
            MoveToRandomPosition(noTargetTime);
            isFollow = false;
            followTimer = 0f;
            return;
        }
        // The first frame only starts the clock. From then on, the target's current position is
        // chased, flattened to the enemy's height.
        if (0 == followTimer)
        {
            followTimer += Time.deltaTime;
        }
        else if (followTimer < 3f)
        {
            targetPosition = targetItem.TargetPosition;
            targetPosition.y = transform.position.y;
            enemyFollowDirection = (targetPosition - transform.position).normalized;
            Move(enemyFollowDirection);
            followTimer += Time.deltaTime;
        }
        else
        {
            // After three seconds the follow ends. Because targetItem is kept, OnUpdate's
            // non-follow branch then walks straight at it under initTimer.
            followTimer = 0f;
            isFollow = false;
        }
    }

    /// <summary>
    /// Move To Unrevivable Item
    /// </summary>
    private void MoveToUnrevivableItem()
    {
        if (targetItem == null)
        {
            isNoTarget = true;
            MoveToRandomPosition(noTargetTime);
            return;
        }
        targetPosition = targetItem.TargetPosition;
        targetPosition.y = transform.position.y;
        enemyDirection = (targetPosition - transform.position).normalized;
        Move(enemyDirection);
    }

    /// <summary>
    /// Move To black hole
    /// </summary>
    private void MoveToBlackHole()
    {
        if (0 == followTimer)
        {
            followTimer += Time.deltaTime;
        }
        else if (followTimer < 3f)
        {
            // A hole that has reached the enemy's level or higher is no longer chased.
            if (targetItem.GetItemLevel() >= currentLevel)
            {
                isNoTarget = true;
                followTimer = 0f;
                isFollow = false;
                return;
            }
            targetPosition = targetItem.TargetPosition;
            targetPosition.y = transform.position.y;
            enemyFollowDirection = (targetPosition - transform.position).normalized;
            Move(enemyFollowDirection);
            followTimer += Time.deltaTime;
        }
        else if (followTimer >= 3f)
        {
            // After three seconds of chasing, another target is chosen.
            followTimer = 0f;
            isFollow = false;
            GetNewTarget();
        }
    }


    private void GetRandomDirection()
    {
        // X and Z each come from the range -1 to 1 before normalizing, so the leg stays on the
        // ground plane.
        Vector3 randomDirectionRight = Random.Range(-1f, 1f) * Vector3.right;
        Vector3 randomDirectionForward = Random.Range(-1f, 1f) * Vector3.forward;
        enemyRandomDirection = (randomDirectionRight + randomDirectionForward).normalized;
    }

    private void UpdateLists()
    {
        UpdatePositionsList();
        UpdateEatableList();
    }
    private void UpdatePositionsList()
    {
        // Loops backward so that RemoveAt does not skip the entry that slides into the freed slot.
        for (var i = itemsCollider.Count - 1; i >= 0; i--)
        {
            if (itemsCollider[i] == null)
            {
                itemsCollider.RemoveAt(i);
            }
        }
    }
    private void UpdateEatableList()
    {
        // Drops destroyed entries and any whose level is no longer below the enemy's current
        // level.
        for (var i = eatableTargets.Count - 1; i >= 0; i--)
        {
            if (eatableTargets[i] == null)
            {
                eatableTargets.RemoveAt(i);
            }
            else if (eatableTargets[i].GetItemLevel() >= currentLevel)
            {
                eatableTargets.RemoveAt(i);
            }
        }
    }
    /// <summary>
    /// Get new target from list and update list
    /// </summary>
    private void GetNewTarget()
    {
        // The order matters: stale entries go first, then new colliders are turned into
        // candidates, then the nearest one is chosen.
        UpdateLists();
        GetEatableItem();
        GetNearestItem();
    }
    /// <summary>
    /// Get eatable item from available list
    /// </summary>
    private void GetEatableItem()
    {
        for (var i = 0; i < itemsCollider.Count; i++)
        {
            var itemCollider = itemsCollider[i];
            if (itemCollider == null)
                continue;
            var targetInfo = itemCollider.GetComponentInParent<IItemsDataInfo>();
            // The current target is not added again, which lets GetNearestItem switch to a
            // different one.
            if (targetInfo == targetItem) continue;
            // Only strictly lower levels are eatable: a level-3 enemy takes levels up to 2.
            if (targetInfo.GetItemLevel() >= currentLevel)
            {
                continue;
            }
            if (eatableTargets.Contains(targetInfo))
            {
                continue;
            }
            eatableTargets.Add(targetInfo);
        }
        // With nothing eatable, the enemy wanders and starts a fresh random leg.
        if (eatableTargets.Count == 0)
        {
            isNoTarget = true;
            randomDirectionTimer = 0;
            return;
        }
    }

    /// <summary>
    /// Get nearest item from eatableTargets
    /// </summary>
    private void GetNearestItem()
    {
        if (eatableTargets.Count == 0)
        {
            return;
        }
        float minDistance = float.MaxValue;
        IItemsDataInfo tempTarget = null;
        Vector3 tempTargetPosition = Vector3.zero;
        //Get holes
        holeTargets.Clear();
        // Holes among the candidates are gathered separately.
        for (int i = 0; i < eatableTargets.Count; i++)
        {
            var hole = eatableTargets[i] as IHole;
            if (hole == null)
                continue;
            holeTargets.Add(hole);
        }
        // Holes that can be eaten always take priority over ordinary items, whatever the distance;
        // the items are taken when no hole can be chosen.
        if (holeTargets.Count != 0)
        {
            foreach (var hole in holeTargets)
            {
                Vector3 tempTargetPos = hole.TargetPosition;
                tempTargetPos.y = transform.position.y;
                var sqrMagnitude = Vector3.SqrMagnitude(tempTargetPos - transform.position);
                // Skips the current target and dead holes. Because of <=, a later hole at equal
                // distance wins.
                if (sqrMagnitude <= minDistance && targetItem != hole && hole.IsDead == false)
                {
                    minDistance = sqrMagnitude;
                    tempTarget = hole;
                    tempTargetPosition = tempTargetPos;
                }
            }
        } 
        if (tempTarget == null)
        {
            foreach (var item in eatableTargets)
            {
                Vector3 tempTargetPos = item.TargetPosition;
                tempTargetPos.y = transform.position.y;
                var sqrMagnitude = Vector3.SqrMagnitude(tempTargetPos - transform.position);
                // Holes are left out here because they were already considered.
                if (sqrMagnitude <= minDistance && item != targetItem && !(item is IHole))
                {
                    minDistance = sqrMagnitude;
                    tempTarget = item;
                    tempTargetPosition = tempTargetPos;
                }
            }
        }

        if (tempTarget == null)
        {
            isNoTarget = true;
            randomDirectionTimer = 0;
            return;
        }
        isNoTarget = false;
        targetItem = tempTarget;
        // A non-hole whose GetItemState is true is followed for three seconds, one with false is
        // walked to in a straight line, and a hole is always followed.
        if (!(targetItem is IHole) && targetItem.GetItemState() == true)
        {
            isFollow = true;
            followTimer = 0f;
        }
        else if (!(targetItem is IHole) && targetItem.GetItemState() == false)
        {
            isFollow = false;
            enemyDirection = (tempTargetPosition - transform.position).normalized;
        }
        else
        {
            isFollow = true;
            followTimer = 0f;
        }
    }
    /// <summary>
    /// Returns to wandering on a fresh leg and clears both the follow timer and the give-up timer.
    /// </summary>
    private void InitFlags()
    {
        isNoTarget = true;
        randomDirectionTimer = 0;
        isFollow = false;
        followTimer = 0f;
        initTimer = 0;
    }
    /// <summary>
    /// Ends with the radius captured in OnStart, so the trigger is back at its starting size after
    /// each wander leg.
    /// </summary>
    private void UpdateSearchRange()
    {
        searchRange.radius = searchRangeRadius;
        searchRange.radius = previousSearchRangeRadius;

    }
    /// <summary>
    /// Shows one random star and one random background icon; both arrays must be non-empty.
    /// </summary>
    private void InitFollowItem()
    {
        enemyNameText.text = playerName;
        iconStar[Random.Range(0, iconStar.Length)].SetActive(true);
        iconBg[Random.Range(0, iconBg.Length)].SetActive(true);
    }

    /// <summary>
    /// Identifies this target to the position monitor as an enemy.
    /// </summary>
    public PositionMonitorTargetType MonitorType
    {
        get
        {
            return PositionMonitorTargetType.Enemy;
        }
    }
}
