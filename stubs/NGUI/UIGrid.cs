// Stand-in for the NGUI plug-in's UIGrid: lays its active children out in a row of cells, in their order under it.
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public float cellWidth = 200f, cellHeight = 200f;

	public void Reposition()
	{
		int i = 0;
		foreach (Transform t in transform)
		{
			if (!t.gameObject.activeSelf) continue;
			t.localPosition = new Vector3(i++ * cellWidth, 0f, t.localPosition.z);
		}
	}
}
