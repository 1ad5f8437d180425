/*
 * Alert content shown when the troop holding slots are full. Its three buttons open the
 * slot-expansion shop, the troop list in a selection mode, or the cash-out selection. Each button
 * then hides this alert when the main controller's fade-out event fires, and closing runs the
 * callback passed to showAlert.
 */
using System;
using UnityEngine;

//
// 武将所持数オーバーのお知らせ
//
public class GUI_TownB_AlertTroopsDataOver : GUI_TownB_AlertContentBase {

	//
	// inspecter公開項目
	//
	[SerializeField]
	private GUI_BasicButtonAnimation btnExpansionFrame;	// 枠を増やす
	[SerializeField]
	private GUI_BasicButtonAnimation btnFolderOrg;			// 整理する
	[SerializeField]
	private GUI_BasicButtonAnimation btnExclusion;			// 除名	

	/// <summary>
	/// Set by showAlert and invoked from closing when the alert is hidden.
	/// </summary>
	private Action	m_onCompleteEvt;
	
	
	//
	// 表示する
	//
	public void	showAlert(bool a_lockAlert = false, Action a_evt = null )
	{
		m_onCompleteEvt = a_evt;

		titleText = "武将の所持枠がいっぱいです";

		// With the default false, tapping outside does nothing and no close button shows, so one
		// of the three buttons must be chosen.
		thisWindow.canCloseOut = a_lockAlert;
		thisWindow.showCloseButton = a_lockAlert;

		show();
	}
	
	
	/// <summary>
	/// Handlers are attached once in Awake, so showing the alert again does not add duplicates.
	/// </summary>
	void Awake()
	{
		observeEvt();
	}
	
	
	/// <summary>
	/// Checked on every enable, so the button follows the current slot count each time the alert
	/// opens.
	/// </summary>
	void OnEnable()
	{
		// 枠が上限に達している時はボタンを無効にする
		btnExpansionFrame.enable = !isLimitTroopsFrame();
	}
	
	
	public override void closing()
	{
		base.closing();
		
		if( m_onCompleteEvt != null ) {
			m_onCompleteEvt();
		}
	}
	

	//
	// 各ボタン操作
	//
	private void	observeEvt()
	{
		//　ショップ（あふれる：Frame)画面を開く
		UIEventListener.Get(btnExpansionFrame.gameObject).onClick += delegate (GameObject go) {
			ShareAction.Instance.GameAction(Share.ACTION.TAP);
			
			// ショップ（あふれる:Frame)画面を開く
			GUI_TownB_MainContentController.instance.OpenShop( Share.SHOP_TYPE.EXPANSION_STORE_FRAME );
			
			willHide();
		};
		
		// 武将一覧　整理モードで開く
		UIEventListener.Get(btnFolderOrg.gameObject).onClick += delegate (GameObject go) {
			ShareAction.Instance.GameAction(Share.ACTION.TAP);

			// 整理モードを設定する
			var lds_troopsList = GUI_TownB_MainContentController.instance.getContents<GUI_TownB_TroopsList>();
			lds_troopsList.listType_ = GUI_TownB_TroopsList.ListType.powerUpSrcSelect;

			// 武将一覧を開く
			var tgtCt = GUIEnum.MainContents.TroopsList;
			GUI_TownB_MainContentController.instance.Open( tgtCt );

			willHide();
		};
		
		// 除名ボタン
		UIEventListener.Get(btnExclusion.gameObject).onClick += delegate (GameObject go) {
			ShareAction.Instance.GameAction(Share.ACTION.TAP);
			GUI_TownB_MainContentController.instance.getContents<GUI_TownB_TroopsList>().showSelectCashOut();

			willHide();
		};
	}
	
	
	// 現在の所持数が最大かどうか
	private bool	isLimitTroopsFrame()
	{
		Share.SharePlayerData lo_playerData = SharePlayerDB.instance.GetPlayerData();
		// True when the store limit is less than or equal to max_troops; for example, a limit of
		// 300 with 300 max troops gives true and disables the expand button.
		return ( ShareTroopsDB.inst.troopStoreLimitNum <= lo_playerData.max_troops) ? true : false;
	}
	
	
	private void	willHide()
	{
		var lds_contents = GUI_TownB_MainContentController.instance;
		// Hiding is deferred to the controller's fade-out event instead of happening at the moment
		// of the click.
		lds_contents.fade.fadeoutEvtAtOnce += delegate {
			hide();
		};
	}
	
	
	private void willShowContentsProc()
	{
		if( m_onCompleteEvt != null ) {
			m_onCompleteEvt();
		}
	}
}
