/*
 * Shows the cost of each defense line and the total against the castle limit, turning the total
 * red when the limit is exceeded and underlining the selected line.
 */
using UnityEngine;
using evrovel.unity;


public partial class GUI_TownB_WallCostInfo : GUI_TownB_SideContents {
	private Color _originalcolor;

	// 防衛ライン別のコスト表示
	[SerializeField]
	UILabel[] isi;
	// 選択中の防衛ラインの下線
	[SerializeField]
	UIWidget[] isj;
	// 合計コスト / 上限コスト
	[SerializeField]
	UILabel isk;

	bool _isOverCastleLime = false;
	public bool isOverCastleLimit
	{
		get { return _isOverCastleLime; }
		private set { _isOverCastleLime = value; }
	}
	
	/// <summary>
	/// レイアウトを行う
	/// </summary>
	/// <param name="レイアウト">Layout.</param>
	public override void setupLayout(GUI_TownB_ContentsLayout レイアウト) {
		var widget = GetComponent<UIWidget>();
		widget.leftAnchor.target	= レイアウト.headerTransform;
		widget.rightAnchor.target	= レイアウト.headerTransform;
	}

	public void Awake()
	{
		// Keeps the label's original colour for use in a colour tag, and makes the label white so
		// the tag colour comes through unchanged.
		_originalcolor = isk.color;
		isk.color = Color.white;
	}
	public void updateUi(int poseid = -1, int crystalid = -1)
	{
		// Only the selected line's cost uses crystalid; the others are priced with -1. Guardian
		// lines show text instead of a number.
		var costinfomation = ShareDefenseDB.ins.GetDefenseInfo();
		foreach (var value in costinfomation) {
			UILabel costlabel = isi[value.index];
			if (value.isGuardian) {
				costlabel.text = "ガーディアン";
			}else if (value.index == poseid) {
				costlabel.text = value.GetCost(crystalid).ToString();
			}else{
				costlabel.text = value.GetCost(-1).ToString();
			}
		}
		var sumcost = costinfomation.GetCost(poseid,crystalid);
		var info = ShareFactoryDB.Instance.GetCastleData();
		// Strictly greater: a total equal to the castle cost is not over the limit.
		isOverCastleLimit = costinfomation.castleCost < sumcost;
		var costtext = sumcost.ToString();
		if(isOverCastleLimit) costtext = string.Format("{0}{1}[-]",Utils.UILabelColorText(Color.red),sumcost);
		isk.text = string.Format("{0}{1} / {2}[-]",Utils.UILabelColorText(_originalcolor), costtext, costinfomation.castleCost);
		showUnderLine(poseid);
	}
	
	public void showUnderLine(int poseid){
		// Three underlines are assumed; poseid -1, the default, hides all of them.
		for(int i=0;i<3;i++)
		{
			isj[i].gameObject.SetActive(i == poseid);
		}
	}
}
