/*
 * Fills and opens a jewel-spending confirmation dialog. Each public show variant writes the title,
 * the cost line, the held-jewel line and the required-jewel count into the shared labels, stores
 * the OK and cancel callbacks, and then calls the parameterless show, which sizes the window from
 * heightWhenHasJewel. showLackJewelMsg chooses between the OK button and the lack-jewel button and
 * sets that height, so it has to run before show. The handlers attached in Awake hide the window
 * and run reset, which restores the default text, sprite index, height and callbacks. Only then do
 * they invoke the callback they copied beforehand, so a callback can set the dialog up again
 * without that setup being wiped.
 */
using UnityEngine;
using System;
using System.Text;

public partial class GUI_TownB_AlertConfirmBuy : GUI_TownB_AlertContentBase {
#region overriede methods

	/// <summary>
	/// Opens at the standard width with the height showLackJewelMsg last stored, which is 450, or
	/// 480 when jewels are short.
	/// </summary>
	protected override void show() {
		show (STANDARD_WIDTH, heightWhenHasJewel);
	}
	#endregion

#region defines
	/// <summary>
	/// Default OK button text, restored by reset. It is two characters long, so the highlightText
	/// setter gives it a spacing of 15.
	/// </summary>
	public const string HIGHLIGGHT_TEXT_KEY = "購入";
	#endregion

#region consts
	/// <summary>
	/// Sprite index that reset puts back on the OK and cancel buttons after a variant has switched
	/// them to 220.
	/// </summary>
	public const int DEFAULT_SPRITE_INDEX = 200;
	public const int STANDARD_WIDTH = 720;
	public const int STANDARD_HEIGHT = 450;
	#endregion
#region variables
	/// <summary>
	/// Colour markup prefixes. Every message built below opens a span with one of these and closes
	/// it with [-].
	/// </summary>
	private string charaWValue = evrovel.unity.Utils.UILabelColorText(new Color32 (80, 64, 31, 255));
	private string charaBlue = evrovel.unity.Utils.UILabelColorText(new Color32 (0, 102, 255, 255));
	[SerializeField] private UIButtonScale okButton;
	[SerializeField] private UIButtonScale cancelButton;
	[SerializeField] private UIButtonScale lackJewelButton;
	[SerializeField] private GameObject lackJewelMsg;
	[SerializeField] private UILabel okButtonLabel;
	[SerializeField] private UILabel requireJewelMsg;
	[SerializeField] private UILabel lackJewelMsgLabel;
	/// <summary>
	/// Callbacks for the current showing, cleared by reset after each OK or cancel click.
	/// </summary>
	private Action onClickOkAct;
	private Action onClickCancelAct;

	/// <summary>
	/// Remembers which building and progress kind the construction variant was opened for, so
	/// hide(factory, type) closes the dialog only while it shows that same request.
	/// </summary>
	private Share.FACTORY_TYPE constructingFactoryType;
	private GUI_TownB_ProgressButton.ProgressType constructingType;
	/// <summary>
	/// Height handed to the window by show(). It starts at 450 and becomes 480 while the lack-jewel
	/// message is visible.
	/// </summary>
	private int heightWhenHasJewel = 450;
	#endregion

#region public methods
	/// <summary>
	/// Sets the OK button text. A two-character text gets a letter spacing of 15 and any other
	/// length gets 0.
	/// </summary>
	public string highlightText {
		set {
			okButtonLabel.text = value;
			okButtonLabel.spacingX = (value.Length == 2) ? 15 : 0;
		}
	}

	/// <summary>
	/// Applies one sprite index to both the OK and cancel button sprites.
	/// </summary>
	public int titleSpriteIndex {
		set {
			okButton.GetComponent<UISprite> ().spriteIndex = value;
			cancelButton.GetComponent<UISprite> ().spriteIndex = value;
		}
	}

	/// <summary>
	/// Confirms a shop purchase. wordValue names what is bought and wordValue2 its unit; both stay
	/// empty for shop types that getWords does not list. This variant hides the lack-jewel message
	/// whatever the player holds.
	/// </summary>
	public void show(Share.ShopItemData shopItemData , Share.SHOP_TYPE shopType , Action onClickOkAct , Action onClickCancelAct = null){
		string tytleMsg = "購入の確認" ;
		this.titleText = tytleMsg;
		cancelButtonLabel.text = "やめる";

		StringBuilder sb = new StringBuilder ();
		string wordValue,wordValue2;
		this.getWords (shopType,out wordValue , out  wordValue2);
		int neededJewel = shopItemData.price ;
		sb.Append (charaWValue);
		sb.AppendLine (this.getRequireJwewlMsg( neededJewel));
		sb.AppendFormat ("{0}を{1}{2}[-]{3}回復しますか？", wordValue,charaBlue , shopItemData.addAmount , wordValue2);
		sb.Append ("[-]");

		int hasJewel = SharePlayerDB.instance.GetPlayerData ().jewel;
		this.charaWValue_hasCoin.text = this.getHasJewelMsg (hasJewel);
		this.infoMsg.text = sb.ToString ();
		// The #,###0 format groups thousands, so 1200 shows as ×1,200 and 0 as ×0.
		this.requireJewelMsg.text = string.Concat("×",neededJewel.ToString( "#,###0"));
		this.showLackJewelMsg (false);

		this.onClickOkAct = onClickOkAct;
		this.onClickCancelAct = onClickCancelAct;
		this.show ();
	}

	/// <summary>
	/// Same layout as the shop variant, but the message names the storage frame kind through
	/// getWord and gives its expansion amount. The lack-jewel message is likewise kept off.
	/// </summary>
	public void show(Share.ShopStoreFrameData shopStoreFrame , Action onClickOkAct , Action onClickCancelAct = null){

		string tytleMsg = "購入の確認" ;
		this.titleText = tytleMsg;
		cancelButtonLabel.text = "やめる";

		StringBuilder sb = new StringBuilder ();
		int neededJewel = shopStoreFrame.price ;
		sb.Append (charaWValue);
		sb.AppendLine (this.getRequireJwewlMsg( neededJewel));
		sb.AppendFormat ("{0}の所持枠を{1}{2}[-]個拡張しますか？", this.getWord(shopStoreFrame) , charaBlue , shopStoreFrame.addAmount );
		sb.Append ("[-]");

		int hasJewel = SharePlayerDB.instance.GetPlayerData ().jewel;
		this.charaWValue_hasCoin.text = this.getHasJewelMsg (hasJewel);
		this.infoMsg.text = sb.ToString ();
		this.requireJewelMsg.text = string.Concat( "×",neededJewel.ToString( "#,###0"));
		this.showLackJewelMsg (false);

		this.onClickOkAct = onClickOkAct;
		this.onClickCancelAct = onClickCancelAct;
		this.show ();
	}

	/// <summary>
	/// Material purchase. Unlike the two variants above, it compares held jewels with price. With
	/// 80 held against a price of 100, for example, the lack-jewel button replaces the OK button.
	/// </summary>
	public void show(Share.ItemMaterialParameterInformation info, int value, int price , Action onClickOkAct , Action onClickCancelAct = null){
		
		string tytleMsg = "購入の確認";
		this.titleText = tytleMsg;
		cancelButtonLabel.text = "やめる";
		
		StringBuilder sb = new StringBuilder ();
		sb.Append (charaWValue);
		sb.AppendLine (this.getRequireJwewlMsg ( price));
		sb.AppendFormat ("{0} {1}{2}[-]個を購入しますか？", info.name , charaBlue , value);
		sb.Append ("[-]");

		this.infoMsg.text = sb.ToString ();


		Share.SharePlayerData playerData = SharePlayerDB.instance.GetPlayerData ();
		this.charaWValue_hasCoin.text = this.getHasJewelMsg (playerData.jewel);
		this.requireJewelMsg.text = string.Concat("×", price.ToString( "#,###0"));

		if(playerData.jewel < price){
			this.showLackJewelMsg(true);
		}else{
			this.showLackJewelMsg(false);
		}

		this.onClickOkAct = onClickOkAct;
		this.onClickCancelAct = onClickCancelAct;
		this.show ();
	}

	/// <summary>
	/// Offers to finish a level-up or a research at once. The factory and progress kind are stored
	/// first so that a later hide(factory, type) can match them. A factory type outside the three
	/// cases leaves the building name empty. Any other progress kind leaves the title, the OK text
	/// and the message as they were.
	/// </summary>
	public void show( Share.FACTORY_TYPE constructingFactoryType , GUI_TownB_ProgressButton.ProgressType constructingType ,int price, Action onClickOkAct , Action onClickCancelAct = null){
		this.constructingFactoryType = constructingFactoryType;
		this.constructingType = constructingType;
		this.cancelButtonLabel.text = "やめる";

		string buildingName = string.Empty;
		switch(constructingFactoryType){
			case Share.FACTORY_TYPE.BARRACKS:	buildingName = "兵舎";	break;
			case Share.FACTORY_TYPE.PLANT:		buildingName = "研究所";	break;
			case Share.FACTORY_TYPE.DEFENSE:	buildingName = "防衛施設";	break;
		}

		string msg = string.Empty;
		switch(constructingType){
			case  GUI_TownB_ProgressButton.ProgressType.levelUp:
			this.titleText = "完成させる";
			okButtonLabel.text = "完成";
			msg = string.Concat(buildingName , "のレベルアップを\n今すぐ終わらせますか？");
			break;
			case  GUI_TownB_ProgressButton.ProgressType.research:
			this.titleText = "完了させる";
			okButtonLabel.text = "完了";
			msg = "結晶の錬成を\n今すぐ終わらせますか？";
			break;
		}

		Share.SharePlayerData  playerData = SharePlayerDB.instance.GetPlayerData ();

		StringBuilder sb = new StringBuilder ();
		sb.Append (charaWValue);
		sb.AppendLine (this.getRequireJwewlMsg (price));
		sb.Append (msg);
		sb.Append("[-]");
		this.infoMsg.text = sb.ToString ();
		this.charaWValue_hasCoin.text = this.getHasJewelMsg (playerData.jewel);
		this.requireJewelMsg.text = string.Concat("×", price.ToString( "#,###0"));
		if(playerData.jewel < price){
			this.showLackJewelMsg(true);
		}else{
			this.showLackJewelMsg(false);
		}

		this.onClickOkAct = onClickOkAct;
		this.onClickCancelAct = onClickCancelAct;
		this.show ();

	}

		
	/// <summary>
	/// Besides closing the window, this re-enables the info message and hides the lack-jewel
	/// object, so the next showing starts from that state.
	/// </summary>
	override public void hide(){
		base.hide ();
		this.infoMsg.gameObject.SetActive (true);
		this.lackJewelMsg.SetActive (false);
	}

	/// <summary>
	/// Closes only when both arguments equal the values stored by the construction variant;
	/// otherwise the dialog stays open.
	/// </summary>
	public void hide(Share.FACTORY_TYPE constructingFactoryType , GUI_TownB_ProgressButton.ProgressType constructingType ){
		if (
			constructingFactoryType == this.constructingFactoryType &&
			constructingType == this.constructingType	) 
		{
			this.hide ();
		}
	}

	/// <summary>
	/// Both outputs start empty, so GOLD gets no unit and unlisted shop types yield two empty
	/// strings.
	/// </summary>
	public void getWords (Share.SHOP_TYPE shopType , out string word , out string word2){
		word = string.Empty;
		word2 = string.Empty;
		switch (shopType) {
		case Share.SHOP_TYPE.GOLD:			word = "ゴールド";								break;
		case Share.SHOP_TYPE.POPULATION:	word = "人口";word2 = "%";						break;
		case Share.SHOP_TYPE.VS_MEDAL:		word = "VSメダル";	word2 = "枚";				break;

		}
	}

	/// <summary>
	/// Unlisted frame types give an empty name.
	/// </summary>
	public string getWord(Share.ShopStoreFrameData data){
		switch (data.m_frameType) {
		case Share.ShopStoreFrameData.FRAME_TYPE.TROOPS:				return "武将";
		case Share.ShopStoreFrameData.FRAME_TYPE.ITEM:			return "アイテム";
		case Share.ShopStoreFrameData.FRAME_TYPE.GUARDIAN:			return "ガーディアン";
		default: 							return string.Empty;
		}

	}
	/// <summary>
	/// Asks whether to unequip a weapon for jewels. It sets its own OK text and sprite index 220,
	/// which reset restores after a click, and it keeps no cancel callback.
	/// </summary>
	public void showConofirmUnEquipWeapon(int neededJewel , Action onClickOkAct  ){

		this.cancelButtonLabel.text = "やめる";
		this.highlightText = "はずす";
		this.titleSpriteIndex = 220;
		Share.SharePlayerData  playerData = SharePlayerDB.instance.GetPlayerData ();
		string tytleMsg = "装備解除の確認" ;
		this.titleText = tytleMsg;

		StringBuilder sb = new StringBuilder ();
		sb.Append (charaWValue);
		sb.AppendLine (this.getRequireJwewlMsg( neededJewel));
		sb.AppendLine ("装備している武具をはずしますか？");
		sb.Append ("はずした武具は再び装備することができます。[-]");


		this.charaWValue_hasCoin.text = this.getHasJewelMsg (playerData.jewel);
		if (playerData.jewel < neededJewel) {
			this.showLackJewelMsg (true);
		}else {
			this.showLackJewelMsg (false);
		}

		this.infoMsg.text = sb.ToString ();
		this.requireJewelMsg.text = string.Concat("×", neededJewel.ToString( "#,###0"));

		this.onClickOkAct = onClickOkAct;
		this.onClickCancelAct = null;
		this.show ();
	}


	/// <summary>
	/// Offers a full population refill priced from the shop's current max-population price. The OK
	/// callback stored here wraps the caller's: the click handler clears the field and then invokes
	/// the wrapper, which marks server communication as busy and starts the asynchronous purchase.
	/// </summary>
	public void showRecoverPopulation(Action onClickOkAct  ){

		this.cancelButtonLabel.text = "やめる";
		this.highlightText = "回復";
		this.titleSpriteIndex = 220;
		Share.SharePlayerData  playerData = SharePlayerDB.instance.GetPlayerData ();
		string tytleMsg = "人口が足りません" ;
		this.titleText = tytleMsg;
		int nextCost = ShareShop.Instance.GetMaxPopulationPrice();

		StringBuilder sb = new StringBuilder ();
		sb.Append (charaWValue);
		sb.AppendFormat ("{0}聖霊石{1:#,###0}個[-]で\n", charaBlue , nextCost);
		sb.Append ("人口を全回復しますか？");
		sb.Append ("[-]");


		this.infoMsg.text = sb.ToString ();

		this.charaWValue_hasCoin.text = this.getHasJewelMsg (playerData.jewel);
		if (playerData.jewel < nextCost) {
			this.showLackJewelMsg (true);
		}else {
			this.showLackJewelMsg (false);
		}
		this.requireJewelMsg.text = string.Concat("×", nextCost.ToString( "#,###0"));

		this.onClickOkAct = () => {
			SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.communicating = true;

			// On reply the busy flag is cleared and reset runs again. A non-OK shop code or server
			// code shows the common error dialog and skips the caller's callback. Otherwise the
			// window is hidden and the caller's callback runs.
			ShareShop.Instance.BuyPopulationMaxAsync((re_shopCode , re_errorCode )=>{
				SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.communicating = false;
				this.reset();
				if (re_shopCode != Share.SERVER_SHOP_CODE.OK || re_errorCode != Share.SERVER_CODE.OK){
					this.onClickOkAct = null;

					GUI_TownB_AlertWindowEx.Instance.contents.alertBasic.showServerCommonError((int)re_shopCode , re_errorCode);
					return;
				}

				this.hide ();
				if (onClickOkAct != null) {
					onClickOkAct.Invoke ();
				}
			});
		};
		this.onClickCancelAct = null;
		this.show ();
	}
	#endregion

	#region private methods
	/// <summary>
	/// Button handlers are attached once per instance here; the show variants only change the
	/// callbacks these handlers read.
	/// </summary>
	private void Awake(){
		this.observeEvt ();
	}
	/// <summary>
	/// Returns the dialog to its defaults: no callbacks, default sprite index and OK text, standard
	/// height, and the lack-jewel message hidden, which also re-enables the OK button.
	/// </summary>
	private void reset(){
		this.onClickCancelAct = null;
		this.onClickOkAct = null;
		this.titleSpriteIndex = DEFAULT_SPRITE_INDEX;
		this.highlightText = HIGHLIGGHT_TEXT_KEY;
		this.heightWhenHasJewel = STANDARD_HEIGHT;
		this.showLackJewelMsg (false);
	}
	private void observeEvt(){

		// Hides first, then copies the callback before reset clears the field, so the captured
		// cancel callback still runs.
		UIEventListener.Get (this.cancelButton.gameObject).onClick += (obj) => 
		{
			this.hide();
			ShareAction.Instance.GameAction(Share.ACTION.CANCEL);

			Action cancel = this.onClickCancelAct;
			this.reset ();
			if (cancel != null) {
				cancel.Invoke ();
			}
			return;
		};

		// Same order as cancel: hide, capture the callback, reset, then invoke.
		UIEventListener.Get (this.okButton.gameObject).onClick += (obj) => 
		{

			this.hide();
			
			Action ok = this.onClickOkAct;
			this.reset ();
			if (ok != null) {
				ok.Invoke ();
			}
			return;
		};

		// Opens the jewel shop and defers hiding and resetting until the controller's fade-out
		// event fires.
		UIEventListener.Get (this.lackJewelButton.gameObject).onClick += (obj) => 
		{
			
			ShareAction.Instance.GameAction(Share.ACTION.OK);

			GUI_TownB_MainContentController ctrl = GUI_TownB_MainContentController.instance;
			ctrl.OpenShop(Share.SHOP_TYPE.JEWEL);
			ctrl.fade.fadeoutEvtAtOnce += ()=>{
				this.hide();
				this.reset();
			};
			return;
		};

	}

	private string getRequireJwewlMsg(int neededJewel){
		return  string.Format("{0}聖霊石{1:#,###0}個[-]で" , charaBlue , neededJewel);
	}

	private string getHasJewelMsg(int hasJewel){
		return string.Format("{0}聖霊石を{1}{2:#,###0}[-]個所持しています。[-]" ,  charaWValue , charaBlue , hasJewel);
	}

	/// <summary>
	/// Switches between the OK button and the lack-jewel button with its label. When jewels are
	/// short, the height grows by 30 (450 to 480) and the info text moves from y 70 to y 100.
	/// </summary>
	private void showLackJewelMsg(bool isLack){
		this.heightWhenHasJewel = STANDARD_HEIGHT;
		if (isLack) {
			this.heightWhenHasJewel += 30;
		}
		this.lackJewelMsgLabel.gameObject.SetActive (isLack);
		this.lackJewelButton.gameObject.SetActive (isLack);
		this.okButton.gameObject.SetActive (!isLack);

		Vector3 pos = this.infoMsg.transform.localPosition;
		pos.y = isLack ? 100 : 70;
		this.infoMsg.transform.localPosition = pos;
	}
	#endregion
}
