/*
 * Builds HumanRoadPointsPositions in Awake from every Transform under this object, in hierarchy
 * order, skipping index 0, which GetComponentsInChildren fills with this object's own Transform.
 */
using UnityEngine;

public class HumanRoadPositions : MonoBehaviour 
{
	public Transform[] HumanRoadPointsPositions;
	Transform[] positions;
	// Use this for initialization
	void Awake () 
	{
		positions = gameObject.GetComponentsInChildren<Transform>();
		// With N child transforms the array has N entries; grandchildren count as well.
		HumanRoadPointsPositions = new Transform[positions.Length - 1]; 
		for(int i = 1; i < positions.Length; ++i)
		{
			HumanRoadPointsPositions[i - 1] = positions[i];
		}
	}
}
