using UnityEngine;

/// <summary>
/// On an enemy hole's search range: hands the range's trigger messages to the EnemyController
/// above it.
/// </summary>
public class EnemySearchArea : MonoBehaviour
{
    private EnemyController enemy;

    void Awake()
    {
        enemy = GetComponentInParent<EnemyController>();
    }

    void OnTriggerEnter(Collider other)
    {
        enemy.HandleTriggerEnterSearchArea(other);
    }
}
