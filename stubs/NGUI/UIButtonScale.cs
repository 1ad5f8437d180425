// Stand-in for the NGUI plug-in's UIButtonScale: the scales a button takes when hovered and pressed (nothing is drawn).
using UnityEngine;

public class UIButtonScale : MonoBehaviour
{
	public Vector3 hover = new Vector3(1.1f, 1.1f, 1.1f);
	public Vector3 pressed = new Vector3(1.05f, 1.05f, 1.05f);
	public float duration = 0.2f;
}
