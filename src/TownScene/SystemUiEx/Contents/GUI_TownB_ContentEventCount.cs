/*
 * Shows a count badge: zero hides the object, and any other value shows it and writes the number.
 */
using UnityEngine;

public partial class GUI_TownB_ContentEventCount : MonoBehaviour
{
	private int count	= 0;
	[SerializeField] UILabel	ࢪ;	// 件数

	public int eventCount
	{
		set {
			count	= value;
			if (value == 0) {
				gameObject.SetActive(false);
			} else {
				gameObject.SetActive(true);
				ࢪ.text		= value.ToString();
			}
		}
		get {
			return count;
		}
	}
}
