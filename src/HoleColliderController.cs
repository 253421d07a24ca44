/*
 * Gives the assigned MeshCollider a new, empty shared Mesh when the object starts.
 */
using UnityEngine;

public class HoleColliderController : MonoBehaviour 
{
	public Transform[] pipes;
	public float radiusOfPipe;
	public MeshCollider meshCollider;
	float centerRadius;
	// Use this for initialization
	void Start () 
	{
		meshCollider.sharedMesh = new Mesh();
	}
}
