/*
 * Hands the listed objects to the mesh baker at start, then updates and reapplies them each frame
 * in LateUpdate, after Update has moved them.
 */
using UnityEngine;

public class MB_Example : MonoBehaviour {
	public MB2_MeshBaker meshbaker;
	public GameObject[] objsToCombine;

	void Start () 
	{
		meshbaker.AddDeleteGameObjects(objsToCombine,null);
		meshbaker.Apply ();
	}
	
	void LateUpdate()
	{
		meshbaker.UpdateGameObjects(objsToCombine, true);
		meshbaker.Apply(false, true, true, true, false, false, false, false, false);
	}
}
