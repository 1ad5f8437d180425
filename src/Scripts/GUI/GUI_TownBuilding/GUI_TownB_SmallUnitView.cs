/*
 * Shows a troop's slot image and its rarity, attack type and element icons on a small unit widget.
 * The images are loaded from Resources using names from GUI_SpriteName. Both setData overloads
 * fill the same four textures: the widget's own UITexture and those on the children "rare", "type"
 * and "element". One overload takes TroopsData and the other TroopsInformation, read through its
 * ParamInfo. A null argument loads the resource named "none" into all four. Start and Update are
 * empty.
 */
using UnityEngine;

public class GUI_TownB_SmallUnitView : MonoBehaviour
{
	public void setData(Share.TroopsData troopsData)
	{
		GUI_SpriteName gUI_SpriteName = GUI_SpriteName.instance;
		if (troopsData != null)
		{
			// This needs child objects named "rare", "type" and "element" under this transform;
			// Transform.Find returns null if any is missing.
			base.GetComponent<UITexture>().mainTexture = Resources.Load<Texture>(gUI_SpriteName.GetTroopsSlotImage(troopsData.No));
			base.transform.Find("rare").GetComponent<UITexture>().mainTexture = Resources.Load<Texture>(gUI_SpriteName.GetUnitRarityNumber(troopsData.TroopsParam.Rarity));
			base.transform.Find("type").GetComponent<UITexture>().mainTexture = Resources.Load<Texture>(gUI_SpriteName.GetAttackType(troopsData.TroopsParam.AttackIcon));
			base.transform.Find("element").GetComponent<UITexture>().mainTexture = Resources.Load<Texture>(gUI_SpriteName.GetElementType(troopsData.TroopsParam.Element));
		}
		else
		{
			base.GetComponent<UITexture>().mainTexture = Resources.Load<Texture>("none");
			base.transform.Find("rare").GetComponent<UITexture>().mainTexture = Resources.Load<Texture>("none");
			base.transform.Find("type").GetComponent<UITexture>().mainTexture = Resources.Load<Texture>("none");
			base.transform.Find("element").GetComponent<UITexture>().mainTexture = Resources.Load<Texture>("none");
		}
	}

	public void setData(Share.TroopsInformation troopsInfo)
	{
		GUI_SpriteName gUI_SpriteName = GUI_SpriteName.instance;
		if (troopsInfo != null)
		{
			// Same as the TroopsData overload, but the image number and the icon values come from
			// ParamInfo.
			base.GetComponent<UITexture>().mainTexture = Resources.Load<Texture>(gUI_SpriteName.GetTroopsSlotImage(troopsInfo.ParamInfo.No));
			base.transform.Find("rare").GetComponent<UITexture>().mainTexture = Resources.Load<Texture>(gUI_SpriteName.GetUnitRarityNumber(troopsInfo.ParamInfo.Rarity));
			base.transform.Find("type").GetComponent<UITexture>().mainTexture = Resources.Load<Texture>(gUI_SpriteName.GetAttackType(troopsInfo.ParamInfo.AttackIcon));
			base.transform.Find("element").GetComponent<UITexture>().mainTexture = Resources.Load<Texture>(gUI_SpriteName.GetElementType(troopsInfo.ParamInfo.Element)
);
		}
		else
		{
			base.GetComponent<UITexture>().mainTexture = Resources.Load<Texture>("none");
			base.transform.Find("rare").GetComponent<UITexture>().mainTexture = Resources.Load<Texture>("none");
			base.transform.Find("type").GetComponent<UITexture>().mainTexture = Resources.Load<Texture>("none");
			base.transform.Find("element").GetComponent<UITexture>().mainTexture = Resources.Load<Texture>("none");
		}
	}

	private void Start()
	{
	}

	private void Update()
	{
	}
}
