/*
 * Spawns a random human prefab at the first road point every timeInterval seconds, until
 * countOfHuman reaches maxCountOfHuman. Road points come from the HumanRoadPositions on the same
 * object.
 */
using UnityEngine;

public class HumanBorn : MonoBehaviour
{
    public float timeInterval;
    public GameObject[] itemPrefabs;
    public Transform[] humanBornPositions;
    public int maxCountOfHuman;
    public int countOfHuman;
    private float bornTimer;
    // Use this for initialization
    void Start()
    {
        humanBornPositions = gameObject.GetComponent<HumanRoadPositions>().HumanRoadPointsPositions;

        bornTimer = 0;
    }

    // Update is called once per frame
    void Update()
    {
        // At the cap the timer stops, so it resumes from its held value if the count drops.
        if (countOfHuman >= maxCountOfHuman)
        {
            return;
        }
        bornTimer += Time.deltaTime;
        if (bornTimer >= timeInterval)
        {
            CreateItem();
            // Resetting to zero drops any overshoot: with an interval of 2 and a timer of 2.1, the
            // spare 0.1 is lost.
            bornTimer = 0;
        }
    }

    private void CreateItem()
    {
        int itemIndex = Random.Range(0, itemPrefabs.Length);
        GameObject humanObj = Instantiate(itemPrefabs[itemIndex], humanBornPositions[0].position, Quaternion.identity);

        RevivableItemInfo info = humanObj.GetComponentInChildren<RevivableItemInfo>();
        // The human starts at point 0, so it heads next for point 1.
        info.theNextRoadPointIndex = 1;
        info.humanRoadPositions = gameObject.GetComponent<HumanRoadPositions>();
        info.humanBorn = this;
        countOfHuman++;
    }
}
