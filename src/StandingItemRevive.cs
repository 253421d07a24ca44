/*
 * Spawns standing items from random prefabs at fixed revive positions, keeping one item per slot.
 * Start fills up to maxCountOfHuman slots at once. Update then respawns one item whenever the
 * oldest entry in timerQueue is at least reviveTime seconds old. isTakenOver marks the occupied
 * slots. StandingReviveItemInfo clears its slot and calls StartTiming when it is destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

public class StandingItemRevive : HumanRevive
{
    public Transform[] revivePositions; //刷新位置
    public float rotationY; //固定朝向
    public bool isRandomDirection;
    internal bool[] isTakenOver;    //创建物体 检测是否已被占用

    void Start()
    {
        timerQueue = new Queue<float>();
        isTakenOver = new bool[revivePositions.Length];
        countOfHuman = 0; //初始化场景中的物体数量为0
        // The starting count is reset and filled one item at a time. Each CreateItem call takes
        // the first free slot.
        while (countOfHuman < maxCountOfHuman) //当数量小于最大数量时
        {
            CreateItem();
            countOfHuman++;
        }
    }

    void Update()
    {
        // At most one item is respawned per frame, and the timestamp is dequeued only after the
        // item is created.
        if (timerQueue.Count > 0 && Time.time - timerQueue.Peek() >= reviveTime)
        {
            CreateItem();
            timerQueue.Dequeue();
        }
    }

    private void CreateItem()
    {
        int randomIndex = Random.Range(0, itemPrefabs.Length);
        // freeIndex counts the occupied slots before the first free one, which is the index of
        // that free slot.
        int freeIndex = 0;
        foreach (var isTaken in isTakenOver)
        {
            if (isTaken)
            {
                freeIndex++;
                continue;
            }

            break;
        }

        GameObject item;
        if (!isRandomDirection)
        {
            // The item faces a fixed yaw of rotationY, or a random yaw from 0 to 360 when
            // isRandomDirection is set.
            item = Instantiate(itemPrefabs[randomIndex], revivePositions[freeIndex].position, Quaternion.Euler(new Vector3(0, rotationY, 0)));
        }
        else
        {
            item = Instantiate(itemPrefabs[randomIndex], revivePositions[freeIndex].position, Quaternion.Euler(new Vector3(0, Random.Range(0f, 360f), 0)));
        }

        isTakenOver[freeIndex] = true;

        // The prefab must have a StandingReviveItemInfo in its children. It is handed this spawner
        // and its slot so it can release them later.
        var standingRevive = item.GetComponentInChildren<StandingReviveItemInfo>();
        standingRevive.standingItemRevive = this;
        standingRevive.takenIndex = freeIndex;
    }
}
