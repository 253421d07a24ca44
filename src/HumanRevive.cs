/*
 * Fills the road with maxCountOfHuman humans at Start, each placed at a random road point.
 * StartTiming records a time, and once reviveTime has passed since it, Update spawns a
 * replacement. Each spawned human is told its next road point and given a reference back to this
 * spawner.
 */
using UnityEngine;
using System.Collections.Generic;

public class HumanRevive : MonoBehaviour
{
    public GameObject[] itemPrefabs;
    public float reviveTime;
    public int maxCountOfHuman;
    protected int countOfHuman;
    /// <summary>
    /// Holds the times passed to StartTiming, oldest first; since times only grow, the front entry
    /// is always the earliest due.
    /// </summary>
    protected Queue<float> timerQueue;
    private Transform[] humanBornPositions;
    // Use this for initialization
    void Start()
    {
        timerQueue = new Queue<float>();
        humanBornPositions = gameObject.GetComponent<HumanRoadPositions>().HumanRoadPointsPositions;
        countOfHuman = 0;

        while (countOfHuman < maxCountOfHuman)
        {
            CreateHuman();
            countOfHuman++;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // At most one human revives per frame: with reviveTime 5 and StartTiming at 10, the spawn
        // comes on the first frame with Time.time at 15 or later.
        if (timerQueue.Count > 0 && Time.time - timerQueue.Peek() >= reviveTime)
        {
            CreateHuman();
            timerQueue.Dequeue();
        }
    }

    public void StartTiming()
    {
        timerQueue.Enqueue(Time.time);
    }

    private void CreateHuman()
    {
        // create human in random item
        int itemIndex = Random.Range(0, itemPrefabs.Length);
        int randomRoadStartPointIndex = Random.Range(0, humanBornPositions.Length);
        GameObject humanObj = Instantiate(itemPrefabs[itemIndex], humanBornPositions[randomRoadStartPointIndex].position, Quaternion.identity);

        // the randomRoadStartPointIndex road point is begin point , so the next is randomRoadStartPointIndex+1 road point
        RevivableItemInfo info = humanObj.GetComponentInChildren<RevivableItemInfo>();
        // The route wraps: with 4 points, a human that starts at index 3 heads next for index 0.
        if (randomRoadStartPointIndex + 1 < humanBornPositions.Length)
        {
            info.theNextRoadPointIndex = randomRoadStartPointIndex + 1;
        }
        else
        {
            info.theNextRoadPointIndex = 0;
        }
        info.humanRoadPositions = gameObject.GetComponent<HumanRoadPositions>();
        info.humanRevive = this;
    }
}
