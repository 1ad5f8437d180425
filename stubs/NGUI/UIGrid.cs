// Stand-in for the NGUI plug-in's UIGrid: lays its active children out in cells, in their order under it.
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical }
	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine;
	public float cellWidth = 200f, cellHeight = 200f;
	public bool hideInactive = true;

	public void Reposition()
	{
		int i = 0;
		foreach (Transform t in transform)
		{
			if (hideInactive && !t.gameObject.activeSelf) continue;
			int line = maxPerLine > 0 ? i / maxPerLine : 0, cell = maxPerLine > 0 ? i % maxPerLine : i;
			float x = arrangement == Arrangement.Horizontal ? cell * cellWidth : line * cellWidth;
			float y = arrangement == Arrangement.Horizontal ? -line * cellHeight : -cell * cellHeight;
			t.localPosition = new Vector3(x, y, t.localPosition.z);
			i++;
		}
	}
}
