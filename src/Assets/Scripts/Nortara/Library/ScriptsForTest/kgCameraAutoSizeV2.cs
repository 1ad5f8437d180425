/*
 * Sets the orthographic size of every camera on this object or its children once at start,
 * averaging the screen's height-to-width ratio with 0.5625.
 */
using UnityEngine;

public class kgCameraAutoSizeV2 : MonoBehaviour
{
	[SerializeField] private float size = 8;

	// Use this for initialization
	void Start ()
	{
		float baseRatio = 0.5625f;
		float currentRatio = (float)Screen.height / (float)Screen.width;
		// The average moves the result only halfway toward the screen ratio: with size 8 and a
		// 1080x1920 screen, (0.5625 + 1.778) / 2 ≈ 1.17, giving about 16.6 rather than about 25.3.
		float aspect = (size / 0.5625f) * ((baseRatio + currentRatio)/2);
		
		var cameras = this.transform.GetComponentsInChildren<Camera>();
		foreach(var c in cameras)
		{
			c.orthographicSize = aspect;
		}
	}
}
