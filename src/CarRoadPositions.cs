/*
 * Collects road points from this object's descendants in Awake, before any Start reads them.
 */
using UnityEngine;

/// <summary>
/// provide road positions for cars
/// </summary>
public class CarRoadPositions : MonoBehaviour
{
    public Transform[] CarRoadPointsPositions;
    private Transform[] positions;

    private void Awake()
    {
        positions = transform.GetComponentsInChildren<Transform>();
        CarRoadPointsPositions = new Transform[positions.Length - 1];
        // Index 0 of GetComponentsInChildren is this object's own transform, so it is left out.
        for (int i = 1; i < positions.Length; i++)
        {
            CarRoadPointsPositions[i - 1] = positions[i];
        }
    }
}
