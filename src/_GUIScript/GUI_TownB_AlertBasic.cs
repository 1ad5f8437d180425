/*
 * Single-button town alert for general, network, shop and party-cost messages. The show methods
 * store a title, message and optional _onOk, then open the alert at 720×450. Tapping the
 * full-window background either hides the alert, leaving _onOk for closing() to run once, or, with
 * closeOnly set, runs _onOk and leaves the alert open. OnDisable restores closeOnly and playSE
 * after every showing. The shop overloads share the _alertTitle field for their titles.
 */
using UnityEngine;
using System.Text;
using Share;

public partial class GUI_TownB_AlertBasic : GUI_TownB_AlertContentBase {

	// Use this for initialization
	void Awake () {

		// The background's four anchors are tied to the window, so the tap area stretches over the
		// whole window.
		Transform maskTrans = thisWindow.transform;

		UIWidget bgWidget = _btBG.GetComponent<UIWidget> ();
		bgWidget.leftAnchor.target = maskTrans;
		bgWidget.rightAnchor.target = maskTrans;
		bgWidget.bottomAnchor.target = maskTrans;
		bgWidget.topAnchor.target = maskTrans;



		//画面リサイズ時に反映されないので更新
		observeEvt ();

	}

	private void observeEvt(){

		UISprite bgSprite = _btBG.GetComponent<UISprite>();
		// Every time the window shows, the height is nudged and then restored to force a layout
		// refresh. For a height of 450, (int)(449.99) gives 449, and the second assignment
		// restores 450.
		thisWindow.onShow += () => {
			
			float height = bgSprite.height;
			bgSprite.height = (int)(height - 0.01f);
			bgSprite.height = (int)height;
		};
	}









	public const int WIDTH = 720;
	public const int HEIGHT = 450;

	[SerializeField] UIButton _btBG;
	[SerializeField] UILabel _titleLabel;
	string _alertTitle;

	// タイトル
	public string title{
		get{ return _titleLabel.text; }
		set{ _titleLabel.text = value; }
	}
	
	protected override void show ()
	{
		show (WIDTH, HEIGHT);
	}
	

	System.Action _onOk;
	event System.Action onOk{
		add{ _onOk += value; }
		remove{ _onOk -= value; }
	}
	bool _closeOnly;
	public bool closeOnly{
		get{ return _closeOnly; }
		set{ _closeOnly = value; }
	}
	bool _playSE = true;
	// 閉じるタップで効果音を鳴らすか
	public bool playSE{
		get{ return _playSE; }
		set{ _playSE = value; }
	}

	public void show(string title, string msg, System.Action onOk = null)
	{
		this.titleText = title;
		this.infoMsg.text = msg;
		// Replaces any earlier callback without running it.
		this._onOk = onOk;

		
		show ();
	}
	
	public void showServerCommonError(int code, SERVER_CODE insertCode, System.Action onOk = null)
	{

		// A code of 0 is replaced by insertCode's numeric value, so the message shows a nonzero
		// code when the caller supplies one.
		if (code == 0) {
			code = (int)insertCode;
		}
		
		StringBuilder msg = new StringBuilder ();
		msg.AppendLine("通信エラーが発生したため");
		msg.AppendLine("実行できませんでした。");
		msg.AppendLine("通信環境の良いところで再度お試し下さい。");
		msg.AppendFormat( "エラーコード：{0}", code );
		
		show ("通信エラーが発生しました", msg.ToString(), onOk );

	}

	public void showShopError(SERVER_CHARGE_CODE shopCharge)//サーバ側エラー
	{
		
		// A successful charge code shows nothing.
		if( shopCharge == SERVER_CHARGE_CODE.OK ){
			return;
		}




		string alertTitle = string.Empty;
		StringBuilder alertMsg = new StringBuilder();
		switch (shopCharge) {
		case SERVER_CHARGE_CODE.CHARGE_START_PUARCHASED_AMOUNT_OVER:
			alertTitle = "購入金額が限界です";
			alertMsg.Append( "購入限度額が超こえてしまいます。" );
			break;

		case SERVER_CHARGE_CODE.CHARGE_START_JEWEL_OVER:
			alertTitle = "所持数が限界です";
			alertMsg.AppendLine( "聖霊石の最大所持数を超えてしまうため" );
			alertMsg.Append( "これ以上購入することはできません。" );
			break;
			
		default:
			// Unlisted charge codes fall back to the generic network error, showing the charge
			// code's own number; SERVER_CODE.OK is used only if that number is 0.
			showServerCommonError((int)shopCharge, SERVER_CODE.OK);
			return;
		}

		show (alertTitle, alertMsg.ToString());
		
	}
	
	public void showShopError(SERVER_SHOP_CODE shopBuy)
	{

		// OK shows nothing; the two groups below set _alertTitle and the message body.
		if( shopBuy == SERVER_SHOP_CODE.OK ){
			return;
		}

		StringBuilder alertMsg = new StringBuilder();
		switch( shopBuy ){

		case SERVER_SHOP_CODE.BUY_GOLD_OVER:
		case SERVER_SHOP_CODE.BUY_POPULATION_OVER:
		case SERVER_SHOP_CODE.BUY_VS_MEDAL_OVER:

			_alertTitle = "所持数が限界です";
			// Appends the item-specific line and the shared closing sentence to alertMsg.
			genStoreOverErrorMsg(shopBuy,alertMsg);
			
			break;



		case SERVER_SHOP_CODE.BUY_GOLD_LACK_JEWEL:
		case SERVER_SHOP_CODE.BUY_POPULATION_LACK_JEWEL:
		case SERVER_SHOP_CODE.BUY_VS_MEDAL_LACK_JEWEL:
		case SERVER_SHOP_CODE.BUY_BOX_LACK_JEWEL:

			_alertTitle = "聖霊石が足りません";
			alertMsg.AppendLine("購入に必要な聖霊石が不足しています。");
			alertMsg.Append("先に聖霊石を購入してください。");
			
			break;

		}
		
		
		show (_alertTitle, alertMsg.ToString());
	

	}

	/// <summary>
	/// Only BUY_BOX_OVER builds a message here; the frame type chooses the name inserted into it.
	/// </summary>
	public void showShopError(SERVER_SHOP_CODE shopBox, ShopStoreFrameData.FRAME_TYPE frameType)//サーバ側エラー
	{
		
		StringBuilder alertMsg = new StringBuilder();
		switch( shopBox ){
			
		case SERVER_SHOP_CODE.BUY_BOX_OVER:
			
			_alertTitle = "所持枠は最大です";
			alertMsg.AppendFormat("{0}の所持枠は最大です。\n", getStoreFrameName(frameType));
			alertMsg.Append("これ以上拡張することはできません。");
			
			break;



		}

		
		show (_alertTitle, alertMsg.ToString());
		
		
	}



	public void genStoreOverErrorMsg(SERVER_SHOP_CODE errorShop, StringBuilder alertMsg)//所持数上限オーバーの時
	{
		// Each known code adds its own first line; every code, including unknown ones, ends with
		// the shared "cannot buy more" sentence.
		string iconText = string.Empty;
		switch (errorShop) {
			
		case SERVER_SHOP_CODE.BUY_GOLD_OVER:
			iconText = "ゴールド";
			alertMsg.AppendFormat ("{0}の最大所持数を超えてしまうため\n", iconText);
			break;
			
		case SERVER_SHOP_CODE.BUY_POPULATION_OVER:
			iconText = "人口";
			alertMsg.AppendFormat ("{0}の最大数を超えてしまうため\n", iconText);
			break;
			
		case SERVER_SHOP_CODE.BUY_VS_MEDAL_OVER:
			iconText = "VSメダル";
			alertMsg.AppendFormat ("{0}の最大所持数を超えてしまうため\n", iconText);
			break;
		}
		alertMsg.Append ("これ以上購入することはできません。");
	}

	public string getStoreFrameName(ShopStoreFrameData.FRAME_TYPE frameType)
	{
		switch (frameType) {

		case ShopStoreFrameData.FRAME_TYPE.TROOPS:
			return "武将";
		case ShopStoreFrameData.FRAME_TYPE.ITEM:
			return "アイテム";
		case ShopStoreFrameData.FRAME_TYPE.GUARDIAN:
			return "ガーディアン";
			
			
		// Unknown frame types give an empty name, so the message starts with "の所持枠".
		default:
			return string.Empty;
		}
	}

	public void showLackGold(string failedActionName, string errMsg)//ゴールドが足りないとき
	{
		StringBuilder alertMsg = new StringBuilder();
		// The message is built as the failed action's name, a fixed gold-shortage line, and then
		// the caller's errMsg.
		alertMsg.AppendFormat( "{0}に必要な\n", failedActionName );
		alertMsg.AppendLine("ゴールドが不足しているため");
		alertMsg.Append (errMsg);

		show ("ゴールドが足りません", alertMsg.ToString ());
	}

	public void showPartyCostOver( System.Action onOk ){
		
		// The window cannot be closed from outside or by its close button, and closeOnly turns a
		// background tap into a call to onOk. The alert therefore stays up until the callback
		// acts; OnDisable resets only closeOnly.
		thisWindow.canCloseOut = false;
		thisWindow.showCloseButton = false;
		this.closeOnly = true;
		
		StringBuilder alertMsg = new StringBuilder();
		alertMsg.AppendLine("パーティーコストがオーバーしています。");
		alertMsg.AppendLine("上限コスト以下になるように");
		alertMsg.Append( "武将を編成し直してください。" );
		
		show ("パーティーコストオーバー", alertMsg.ToString(), onOk );
		
	}


	override public void closing(){
		
		// Clearing _onOk before invoking it means a callback that calls show again keeps its new
		// _onOk.
		System.Action cache = _onOk;
		_onOk = null;
		
		if (cache != null) {
			cache ();
		}
	}

	void Start () 
	{



		GameObject tapObj = _btBG.gameObject;
		// Registered in Start, after Awake has anchored the background.
		UIEventListener.Get(tapObj).onClick += ( GameObject cmp ) =>{

			if(playSE){
				ShareAction.Instance.GameAction(ACTION.OK);
			}
			// In closeOnly mode _onOk runs on every tap and is not cleared, so repeated taps call
			// it again.
			if(closeOnly){
				if(_onOk != null){
					_onOk();
				}
			}else{
				// The normal path hides the alert and leaves _onOk to closing().
				hide();
			}

			
		};
	
	}

	void OnDisable()
	{
		closeOnly = false;
		playSE = true;
	}
}
