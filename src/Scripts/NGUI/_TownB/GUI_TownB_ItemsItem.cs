/*
 * When it wakes, adds a clone of itemIcon as a child of itemInfoView.
 */
using UnityEngine;

public partial class GUI_TownB_ItemsItem : MonoBehaviour
{
	[SerializeField] GameObject itemInfoView;
	[SerializeField] GameObject itemIcon;

	// ------------------------------------------------------------------------

	void Awake()
	{
		NGUITools.AddChild(itemInfoView.gameObject, itemIcon.gameObject);
	}
}
