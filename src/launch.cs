using UnityEngine;

public class launch : MonoBehaviour {

	/// <summary>
	/// Runs once when this object starts, passing a fixed numeric id and key to the tracker.
	/// </summary>
	void Start () {	
		Partytrack.start(1, "sample");
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
