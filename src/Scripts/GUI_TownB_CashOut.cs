/*
 * Menu with three buttons, one each for troops, items and guardians, that move contents to
 * storage. Each button fetches its list from the controller and opens it in cash-out selection
 * mode. setupLayout anchors a child widget to the clip panel on all four sides so it follows the
 * panel's bounds.
 */
using UnityEngine;
using evrovel.unity;

public class GUI_TownB_CashOut : GUI_TownB_Contents 
{
	/// <summary>モンスター移動ボタン</summary>
	[SerializeField]
	private UIButton	troopsButton	= null;

	/// <summary>アイテム移動ボタン</summary>
	[SerializeField]
	private UIButton	itemButton		= null;

	/// <summary>ガーディアン移動ボタン</summary>
	[SerializeField]
	private UIButton	guardianButton	= null;

	/// <summary>初期化前処理</summary>
	void Awake()
	{
		// モンスター移動
		UIEventListener.Get( troopsButton.gameObject ).onClick	+= (go)=>{

			// The list is looked up on each click, not cached in Awake.
			var troopsList	= this.controller.getContents<GUI_TownB_TroopsList>();

			troopsList.showSelectCashOut();
		};

		// アイテム移動
		UIEventListener.Get( itemButton.gameObject ).onClick	+= (go)=>{

			var itemList	= this.controller.getContents<GUI_TownB_ItemList>();

			itemList.showSelectCashOut();
		};

		// ガーディアン移動
		UIEventListener.Get( guardianButton.gameObject ).onClick	+= (go)=>{

			var guardianList	= this.controller.getContents<GUI_TownB_GuardianList>();
			
			guardianList.showSelectCashOut();
		};
	}

	/// <summary>倉庫移動機能のレイアウト設定</summary>
	public override void setupLayout(GUI_TownB_ContentsLayout info ,UIPanel clipPanel)
	{
		var mi = this.transform.findComponentInChildren<UIWidget>(false);

		// All four edges anchor to the clip panel, so the widget resizes with it.
		mi.topAnchor.target		= clipPanel.transform;
		mi.leftAnchor.target	= clipPanel.transform;
		mi.rightAnchor.target	= clipPanel.transform;
		mi.bottomAnchor.target	= clipPanel.transform;
	}
}
