/*
 * Drives a computer-controlled hole that chooses items from LevelItemManager and moves toward
 * them, using PlayerController's level and hole-size data. GoToFurthestTarget and SetDirection
 * move the robot. A zero-length step marks the target as reached, and UpdateWaitTimer then counts
 * how long the robot stays there. After maxWaitTime the target is put into a hate list that
 * FindClosestTarget skips, so a robot stuck at one item turns to others. OnStart must run before
 * the other methods, since it creates the lists they read.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Gravity.ColorRoad;

public class BaseRobot : PlayerController
{
    public GameObject[] iconBg;
    public GameObject[] iconStar;
    public Text enemyNameText;
    /// <summary>
    /// Used by AreHoleAround and compared against squared distances, so the default of 5 is tested
    /// as 25.
    /// </summary>
    public float holeCloseDistance = 5.0f;
    /// <summary>
    /// Holds an absolute Time.time deadline for the current far target. UpdateWaitTimer sets it to
    /// 0, which makes GoToFurthestTarget drop farTarget on its next call.
    /// </summary>
    protected float changeTargetTimer;
    public float maxWaitTime = 1.0f;
    public Canvas canvas;

    protected Transform target;
    protected Transform farTarget;
    private bool reachTarget;
    private float waitTimer;
    /// <summary>
    /// Targets the robot waited at too long; FindClosestTarget skips every entry here.
    /// </summary>
    private List<Transform> hateTargets;
    /// <summary>
    /// Scratch list, so destroyed entries can be removed after hateTargets has been enumerated.
    /// </summary>
    private List<Transform> pendingList;

    private void InitFollowItem()
    {
        enemyNameText.text = playerName;
        // Shows one randomly chosen star and one randomly chosen background icon; both arrays must
        // be non-empty.
        iconStar[Random.Range(0, iconStar.Length)].SetActive(true);
        iconBg[Random.Range(0, iconBg.Length)].SetActive(true);
        hateTargets = new List<Transform>();
        pendingList = new List<Transform>();
    }

    protected void UpdateWaitTimer()
    {
        // Counting only runs after SetDirection has seen a zero-length step.
        if (!reachTarget)
            return;
        waitTimer += Time.deltaTime;
        if (waitTimer > maxWaitTime)
        {
            if (target != null && !hateTargets.Contains(target))
                hateTargets.Add(target);
            // Entries that compare equal to null, such as destroyed transforms, are collected
            // first and removed in a second loop, because removing from the list while enumerating
            // it would throw.
            foreach (var hate in hateTargets)
            {
                if (hate == null)
                {
                    pendingList.Add(hate);
                }
            }
            foreach (var pending in pendingList)
            {
                hateTargets.Remove(pending);
            }
            pendingList.Clear();
            // Clearing both the flag and the timer lets SetDirection steer again and starts the
            // next wait from zero.
            reachTarget = false;
            waitTimer = 0f;
            changeTargetTimer = 0f;
        }
    }

    protected override void InitilizeLevelInfo()
    {
        // Restarts at level 1. The pipe is drawn at 0.67 of the hole picture's scale, and the
        // collider radius uses the same factor, so with HoleScale 2 and originalHoleSize 1 the
        // radius is 1.34.
        currentLevel = 1;
        expImage.fillAmount = 0f;
        levelUpEffect.Stop();
        holeItemData = GameDataSet.Instance.GetHoleData(currentLevel);
        blackHolePic.transform.localScale = holeItemData.HoleScale * Vector3.one;
        pipe.transform.localScale = blackHolePic.transform.localScale * 0.67f;
        holeSize = originalHoleSize * holeItemData.HoleScale * 0.67f;
        holeCollider.radius = holeSize;
    }

    protected void SetDirection(Vector3 dir)
    {
        // While the robot waits at a reached target, heading changes are ignored until
        // UpdateWaitTimer clears the flag.
        if (reachTarget)
            return;
        // A step of near-zero length means MoveTowards has arrived, so this is where arrival is
        // detected.
        if (dir.sqrMagnitude < float.Epsilon)
        {
            reachTarget = true;
            return;
        }
        // The direction flag points opposite to the direction of travel.
        directionFlag.transform.forward = -dir;
        transform.forward = dir;
    }

    protected override void OnStart()
    {
        // Marks the hole as not player-controlled and creates the hate and pending lists.
        isPlayer = false;
        InitFollowItem();
    }

    protected void GoToFurthestTarget()
    {
        if (farTarget == null)
        {
            // The target is only chosen on this call, and movement starts on the next one. A found
            // target gets five seconds before it is dropped.
            farTarget = FindFurthestTarget();
            if (farTarget)
                changeTargetTimer = Time.time + 5.0f;
        }
        else
        {
            var nextPos = Vector3.MoveTowards(transform.position, farTarget.position, Time.deltaTime * moveSpeed);
            // Keeps the robot at its own height, so it slides across the plane instead of rising
            // toward the target.
            nextPos.y = transform.position.y;
            SetDirection(nextPos - transform.position);
            transform.position = nextPos;
            // Once the deadline has passed, the next call picks a new far target.
            if (changeTargetTimer - Time.time < 0f)
            {
                farTarget = null;
            }
        } 
    }

    /// <summary>
    /// Returns the reachable item that is farthest away. Because maxDis starts at float.MinValue,
    /// the first item that qualifies is always taken. Returns null when nothing qualifies.
    /// </summary>
    protected Transform FindFurthestTarget()
    {
        // The removedIndex list is shared with LevelItemManager; it is cleared here and refilled
        // with the indices of dead entries.
        var list = LevelItemManager.Instance.elementContainer;
        var pendingStorage = LevelItemManager.Instance.removedIndex;
        pendingStorage.Clear();
        var item = default(ItemInfo);
        var maxDis = float.MinValue;
        var count = list.Count;
        var currentPos = transform.position;
        for (int i = 0; i < count; i++)
        {
            var dataInfo = list[i];
            if (dataInfo.isDead)
            {
                pendingStorage.Add(i);
                continue;
            }
            if (!dataInfo.unlocked)
                continue;
            if (dataInfo.robotRequireSize > currentLevel)
                continue;
            var itemTransform = dataInfo.transform;
            var targetPos = itemTransform.position;
            // Skips items more than 2 units above the robot; lower items stay eligible.
            if (targetPos.y - transform.position.y > 2f)
                continue;
            // Squared distances avoid a square root. Ties keep the earlier item, because equal
            // values are skipped.
            var dis = (targetPos - currentPos).sqrMagnitude;
            if (dis <= maxDis)
                continue;
            item = dataInfo;
            maxDis = dis;
        }
        return item != null ? item.transform : null;
    }

    protected Transform FindClosestTarget()
    {
        var list = LevelItemManager.Instance.elementContainer;
        var pendingStorage = LevelItemManager.Instance.removedIndex;
        pendingStorage.Clear();
        var item = default(ItemInfo);
        var minDis = float.MaxValue;
        var count = list.Count;
        var currentPos = transform.position;
        for (int i = 0; i < count; i++)
        {
            var dataInfo = list[i];
            if (dataInfo.isDead)
            {
                pendingStorage.Add(i);
                continue;
            }
            if (!dataInfo.unlocked)
                continue;
            // Only items whose required size lies within two levels at or below the current level
            // qualify; at level 5, sizes 3 to 5 are accepted.
            if (dataInfo.robotRequireSize > currentLevel || dataInfo.robotRequireSize < currentLevel - 2)
                continue;
            var itemTransform = dataInfo.transform;
            var dis = (itemTransform.position - currentPos).sqrMagnitude;
            // Equal distances are not skipped, so among ties the later item wins.
            if (dis > minDis)
                continue;
            if (hateTargets.Contains(itemTransform))
                continue;
            item = dataInfo;
            minDis = dis;
        }
        return item != null ? item.transform : null;
    }

    /// <summary>
    /// Reports whether another hole of higher level lies within holeCloseDistance, skipping null
    /// entries and this robot itself. Only whether such a hole exists is returned.
    /// </summary>
    protected bool AreHoleAround()
    {
        var holeList = LevelItemManager.Instance.holesContainer;
        PlayerController holeTarget = null;
        var closestSqrDistance = float.MaxValue;
        foreach (var hole in holeList)
        {
            if (hole == null)
                continue;
            if (hole == this)
                continue;
            if (hole.GetItemLevel() <= currentLevel)
                continue;
            var distance = (hole.transform.position - transform.position).sqrMagnitude;
            if (distance > holeCloseDistance * holeCloseDistance)
                continue;
            if (distance > closestSqrDistance)
                continue;
            holeTarget = hole;
            closestSqrDistance = distance;
        }
        return holeTarget != null;
    }

    public void InstantiateBlackHoleAvatar(int id)
    {
        // Loads the prefab by name from a Resources folder, so id 3 gives
        // BlackHoles/BlackHole/Avatar3. It is placed at the origin of the avatarObj field's
        // transform with unit scale; the local variable shadows that field, hence this.avatarObj.
        var avatar = Resources.Load<GameObject>("BlackHoles/BlackHole/Avatar" + id);
        var avatarObj = GameObject.Instantiate<GameObject>(avatar);
        avatarObj.transform.SetParent(this.avatarObj.transform);
        avatarObj.transform.localPosition = Vector3.zero;
        avatarObj.transform.localScale = Vector3.one;
    }
}
