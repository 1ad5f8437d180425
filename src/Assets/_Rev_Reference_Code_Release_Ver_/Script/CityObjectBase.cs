using UnityEngine;

public class CityObjectBase : MonoBehaviour
{
	public Collider mCollider;

	// Use this for initialization
	void Awake ()
	{
		// Cached once on wake; stays null if the object has no collider at that point.
		mCollider = gameObject.collider;
	}
}
