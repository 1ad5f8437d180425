using UnityEngine;
using evrovel.unity;


public partial class GUI_TownB_WallCostInfo : GUI_TownB_SideContents {
	private Color _originalcolor;

	bool _isOverCastleLime = false;
	public bool lvi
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
		widget.leftAnchor.target	= レイアウト.ࡺ;
		widget.rightAnchor.target	= レイアウト.ࡺ;
	}

	public void Awake()
	{
		_originalcolor = isk.kfm;
		isk.kfm = Color.white;
	}
	public void updateUi(int poseid = -1, int crystalid = -1)
	{
		var costinfomation = ShareDefenseDB.ࠌ.GetDefenseInfo();
		foreach (var value in costinfomation) {
			UILabel costlabel = isi[value.kze];
			if (value.ࡶ) {
				costlabel.text = "ガーディアン";
			}else if (value.kze == poseid) {
				costlabel.text = value.GetCost(crystalid).ToString();
			}else{
				costlabel.text = value.GetCost(-1).ToString();
			}
		}
		var sumcost = costinfomation.GetCost(poseid,crystalid);
		var info = ShareFactoryDB.lbr.GetCastleData();
		lvi = info.lce < sumcost;
		var costtext = sumcost.ToString();
		if(lvi) costtext = string.Format("{0}{1}[-]",Utils.UILabelColorText(Color.red),sumcost);
		isk.text = string.Format("{0}{1} / {2}[-]",Utils.UILabelColorText(_originalcolor), costtext, info.lce);
		showUnderLine(poseid);
	}
	
	public void showUnderLine(int poseid){
		for(int i=0;i<3;i++)
		{
			isj[i].gameObject.SetActive(i == poseid);
		}
	}
}
