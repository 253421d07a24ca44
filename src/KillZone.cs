/*
 * A trigger that sends "Kill" to the parent of any entering collider tagged "Item"; parents
 * without a Kill method are ignored.
 */
using UnityEngine;

public class KillZone : MonoBehaviour
{

	void OnTriggerEnter(Collider other)
	{
		if (other.CompareTag("Item") == false)
		{
			return;
		}

		if (other.transform.parent == null)
		{
			return;
		}

		other.transform.parent.SendMessage("Kill", null ,SendMessageOptions.DontRequireReceiver);
	}
}
