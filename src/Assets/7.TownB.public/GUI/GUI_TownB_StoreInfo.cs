/*
 * Shows a side-panel line as "label： cur / max", with the current count coloured. fullColor is
 * used only when curCnt exceeds maxCnt, so 11/10 is tinted and 10/10 stays white. setupLayout
 * anchors both the left and right edges to the layout's middle transform.
 */
using UnityEngine;
using evrovel.unity;

public partial class GUI_TownB_StoreInfo : GUI_TownB_SideContents {
	[SerializeField] private Color fullColor = Color.red;
	[SerializeField] private UILabel countLabel;
	
	public void set(string label, int curCnt, int maxCnt) {
		Color col = maxCnt < curCnt ? fullColor : Color.white;
		countLabel.text = string.Format("{0}： {1}{2}[-] / {3}"
			, label
			, Utils.UILabelColorText(col)
			, curCnt
			, maxCnt);
	}
	
	public override void setupLayout(GUI_TownB_ContentsLayout l) {
		UIWidget w = GetComponent<UIWidget>();
		w.leftAnchor.target  = l.middleTransform;
		w.rightAnchor.target = l.middleTransform;
	}
}
