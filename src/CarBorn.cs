/*
 * Spawns a random prefab from itemPrefabs at successive road points, one every timeInterval
 * seconds, until countOfCars reaches maxCountOfCars. Each spawned item is told which road point to
 * head for next and is given this spawner and the road positions.
 */
using UnityEngine;

public class CarBorn : MonoBehaviour
{
    public float timeInterval;
    public GameObject[]  itemPrefabs;
    public Transform[] carBornPositions;
    public int maxCountOfCars;
    public int countOfCars;
    private float bornTimer;
    private int bornPosition;

    void Start()
    {
        carBornPositions = gameObject.GetComponent<CarRoadPositions>().CarRoadPointsPositions;
        // Starting the timer full makes the first car appear on the first Update.
        bornTimer = timeInterval;
        bornPosition = 0;
    }

    void Update()
    {
        if (countOfCars >= maxCountOfCars)
            return;
        bornTimer += Time.deltaTime;
        if(bornTimer >= timeInterval)
        {
            CreateItem(bornPosition);
            bornTimer = 0f;
        }
    }

    void CreateItem(int position = 0)
    {
        int itemIndex = Random.Range(0, itemPrefabs.Length);
        GameObject item = Instantiate(itemPrefabs[itemIndex], carBornPositions[position].position, Quaternion.identity);
        RevivableItemInfo itemInfo = item.GetComponentInChildren<RevivableItemInfo>();
        // Wraps at the end of the road: with 3 points, a car spawned at point 2 heads to point 0,
        // and the next car spawns at point 0.
        if (position + 1 < carBornPositions.Length)
        {
            itemInfo.theNextRoadPointIndex = position + 1;
            bornPosition ++;
        }
        else
        {
            itemInfo.theNextRoadPointIndex = 0;
            bornPosition = 0;
        }
        itemInfo.carRoadPositions = gameObject.GetComponent<CarRoadPositions>();
        itemInfo.carBorn = this;
        countOfCars ++;
    }
}
