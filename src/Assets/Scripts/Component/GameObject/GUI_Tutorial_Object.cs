/*
 * Base for pooled tutorial markers; Hide deactivates the GameObject.
 */
using UnityEngine;

public class GUI_Tutorial_Object : MonoBehaviour
{
	public void Hide()
	{
		base.gameObject.SetActive(false);
	}
}
