/*
 * Sets the orthographic size of every camera on this object or its children once at start, scaling
 * the configured size by the screen's height-to-width ratio divided by 0.5625.
 */
using UnityEngine;

public class kgCameraAutoSize : MonoBehaviour
{
	[SerializeField] private float size = 8;

	// Use this for initialization
	void Start ()
	{
		float aspect = size / 0.5625f * ((float)Screen.height / (float)Screen.width);
		
		var cameras = this.transform.GetComponentsInChildren<Camera>();
		foreach(var c in cameras)
		{
			c.orthographicSize = aspect;
		}
	}
}
