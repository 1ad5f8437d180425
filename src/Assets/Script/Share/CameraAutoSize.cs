/*
 * Awake sets each Camera on this object and its children to orthographic size 23.11111 ×
 * height/width, about 41.1 on a 1080×1920 screen.
 */
using UnityEngine;

public class CameraAutoSize : MonoBehaviour 
{
    public CameraAutoSize()
    {
    }

	#region Monobehaviourメソッド
    private void Awake()
    {
        const float _base = 23.11111f;
        float size = _base * ((float)Screen.height / (float)Screen.width);

        Camera[] child = this.transform.GetComponentsInChildren<Camera>();

        foreach (Camera cam in child) 
		{
            cam.orthographicSize = size;
        }
    }
	#endregion
}
