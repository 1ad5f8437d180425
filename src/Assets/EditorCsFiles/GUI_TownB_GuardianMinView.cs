/*
 * Shows a small guardian slot image and element icon from either guardian data type, and lets the
 * sprite depths be moved as one group.
 */
using UnityEngine;


public partial class GUI_TownB_GuardianMinView : MonoBehaviour
{
	[SerializeField] UISprite _mask;
	[SerializeField] UISprite _elemIcon;
	public enum type { normal, sell }
	public type viewType { get; set; }
	/// <summary>
	/// The setter shifts all three sprites by the same difference. For example, depths 10, 11, 12
	/// set to 20 become 20, 21, 22.
	/// </summary>
	public int depth{get{return GetComponent<UISprite>().depth;}set{var main = GetComponent<UISprite>();var diff = value - main.depth;main.depth+= diff; _mask.depth += diff ; _elemIcon.depth += diff;}
}

	public void setGuardian(Share.GuardianData data)
	{
		var names = GUI_SpriteName.instance;
		_mask.spriteName = names.GetGuardianSlotImage(data.GuardianNo);
		_elemIcon.spriteName = names.GetElementType(data.ParamInfo.Element);
	}

	public void setGuardian(Share.GuardianInformation data)
	{
		// A null argument leaves the current sprites as they were.
		if(data==null)return;
		var names = GUI_SpriteName.instance;
		_mask.spriteName = names.GetGuardianSlotImage(data.guardianNo);
		_elemIcon.spriteName = names.GetElementType(data.element);
	}
}
