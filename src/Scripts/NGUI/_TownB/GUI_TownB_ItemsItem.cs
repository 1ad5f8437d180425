using UnityEngine;

public partial class GUI_TownB_ItemsItem : MonoBehaviour
{
	// ------------------------------------------------------------------------

	void Awake()
	{
		NGUITools.AddChild(itemInfoView.gameObject, itemIcon.gameObject);
	}
}
