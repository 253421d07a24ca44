/*
 * Each frame casts a ray from the player toward the camera on the Default layer. It first restores
 * the items hit on the previous frame with SetSpecialMaterial(false), then calls
 * SetSpecialMaterial(true) on the items hit now and remembers them. Each SetMaterial is looked up
 * on the parent of the hit collider.
 */
using UnityEngine;
using System.Collections.Generic;

public class ItemTransparent : MonoBehaviour
{
    public Transform playerTransform;
    public Camera myCamera;
    /// <summary>
    /// A shared buffer of 10, so each frame counts at most ten hits.
    /// </summary>
    public static RaycastHit[] hits = new RaycastHit[10];

    List<Collider> previousItemColliderList;

    // Start is called before the first frame update
    void Start()
    {
        previousItemColliderList = new List<Collider>();
    }

    // Update is called once per frame
    void Update()
    {
        MakeItemTransparent();
    }

    private void MakeItemTransparent()
    {
        Vector3 rayDir = Vector3.Normalize(myCamera.transform.position - playerTransform.position);
        // The ray length equals the distance to the camera, so items behind the camera are
        // ignored.
        int count = Physics.RaycastNonAlloc(playerTransform.position, rayDir,
            hits, Vector3.Distance(myCamera.transform.position, playerTransform.position), LayerMask.GetMask("Default"));

        for (int i = previousItemColliderList.Count, j = 0; j < i; ++j)
        {
            Collider itemCollider = previousItemColliderList[j];
            // Colliders destroyed since the last frame compare equal to null and are skipped.
            if (itemCollider == null)
            {
                continue;
            }
            SetMaterial itemMaterial = itemCollider.transform.parent.GetComponent<SetMaterial>();

            if (itemMaterial != null)
            {
                itemMaterial.SetSpecialMaterial(false);
            }
        }
        previousItemColliderList.Clear();

        // Because the restore runs first, an item still in the way ends the frame marked special.
        for (int i = 0; i < count; ++i)
        {
            RaycastHit item = hits[i];
            previousItemColliderList.Add(item.collider);
            SetMaterial itemMaterial = item.collider.transform.parent.GetComponent<SetMaterial>();
            if (itemMaterial != null)
            {
                itemMaterial.SetSpecialMaterial(true);
            }
        }
    }
}
