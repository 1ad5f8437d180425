/*
 * Builds a gacha confirmation dialog. showConfirmGacha first hides all four buttons, then writes
 * the title and cost line and compares the chosen draw's cost with the player's jewels or friend
 * points. It enables only the buttons that fit the result and then opens the window. The OK
 * callback is stored only when the draw is affordable. The handlers attached in Awake invoke the
 * callback once and clear it, or simply hide the window when none is stored. Width and height are
 * copied into the BK fields, which the parameterless show passes on.
 */
using UnityEngine;
using System;
using System.Text;

public partial class GUI_TownB_AlertConfirmGacha : GUI_TownB_AlertContentBase {
#region overriede methods

	/// <summary>
	/// Reads the size that showConfirmGacha copied into the BK fields.
	/// </summary>
	protected override void show() {
		show (standardWidthBK, heightWhenHasJewelBK);
	}
	#endregion

#region defines

	#endregion

#region consts
	public const int standardWidth = 720;
	public const int heightWhenHasJewel = 450;
	#endregion
#region variables
	private string charaWValue = evrovel.unity.Utils.UILabelColorText(new Color32 (80, 64, 31, 255));
	private string charaBlue = evrovel.unity.Utils.UILabelColorText(new Color32 (0, 102, 255, 255));
	[SerializeField] private UIButtonScale cancelButton;
	[SerializeField] private UIButtonScale okButton;
	[SerializeField] private UIButtonScale closeButton;
	[SerializeField] private UIButtonScale lackJewelButton;
	/// <summary>
	/// Receives the caller's callback only in an affordable showing; the OK handler clears it after
	/// one invocation.
	/// </summary>
	private Action onClickOkAct;

	private int standardWidthBK;
	private int heightWhenHasJewelBK;
	#endregion

#region public methods
	/// <summary>
	/// num 1 selects the single-draw price and wording. Any other num uses the Pt10Draw price,
	/// while the text shows num itself.
	/// </summary>
	public void showConfirmGacha(Share.GachaData gachaData ,int num  , Action onClickOkAct ){

		this.hideButton ();

		StringBuilder sbTitle = new StringBuilder ();
		StringBuilder sbNeededText = new StringBuilder ();

		string yellowTag = evrovel.unity.Utils.UILabelColorText(Color.red);

		string gachaWord =  getWord(gachaData.GachaType);
		if (num == 1) {
			titleText = string.Format("{0}の確認", gachaWord);
			sbTitle.AppendFormat ("{0}シングルガチャをまわしますか？\n", charaWValue);
		} else {
			titleText = string.Format("{0}連{1}の確認", num , gachaWord);
			sbTitle.AppendFormat ("{0}{1}連ガチャをまわしますか？\n", charaWValue, num);
		}

		Share.SharePlayerData  playerData = SharePlayerDB.instance.GetPlayerData ();

		int neededNum = (num == 1) ? gachaData.Pt1Draw : gachaData.Pt10Draw;

		this.standardWidthBK = standardWidth;
		this.heightWhenHasJewelBK = heightWhenHasJewel;

		closeButton.gameObject.SetActive (false);

		if (gachaData.ConsumePtType == Share.GACHA_CONSUME_PT_TYPE.JEWEL) {
			sbTitle.AppendFormat ("１回：{0}聖霊石 {1:#,###0}個[-]", charaBlue , neededNum);

			sbNeededText.AppendFormat ("{0}所持聖霊石 {1}{2:#,###0}[-]個\n", charaWValue, charaBlue , playerData.jewel);

			// Affordable case: with 1000 jewels at 300 per draw, integer division shows 3 more
			// draws. Cancel and OK are enabled and the callback is stored.
			if (neededNum <= playerData.jewel) {
				sbNeededText.AppendFormat ("あと{0}{1:#,###0}[-]回まわせます。", charaBlue , playerData.jewel / neededNum);
				cancelButton.gameObject.SetActive(true);
				cancelButtonLabel.text = "いいえ";

				okButton.gameObject.SetActive(true);
				this.onClickOkAct = onClickOkAct;
			}else{
				// Short on jewels: cancel stays available and the lack-jewel button leads to the
				// shop. No OK callback is stored.
				sbNeededText.AppendFormat ("{0}聖霊石が足りません。[-]" , yellowTag);
				cancelButton.gameObject.SetActive(true);
				cancelButtonLabel.text = "やめる";

				lackJewelButton.gameObject.SetActive(true);
			}
		}else{
			// Friend-point branch, taken for any consume type other than JEWEL.
			sbTitle.AppendFormat ("１回：{0}フレンドポイント {1:#,###0}[-]", charaBlue , neededNum);

			sbNeededText.AppendFormat ("{0}所持フレンドポイント {1}{2:#,###0}[-]\n", charaWValue, charaBlue , playerData.friend_value);

			if (neededNum <= playerData.friend_value) {
				sbNeededText.AppendFormat ("あと{0}{1:#,###0}[-]回まわせます。", charaBlue , playerData.friend_value / neededNum);


				cancelButton.gameObject.SetActive(true);
				cancelButtonLabel.text = "いいえ";
				okButton.gameObject.SetActive(true);
				this.onClickOkAct = onClickOkAct;
			}else{
				// Short on friend points there is no shop route, so only the close button is
				// shown.
				sbNeededText.AppendFormat ("{0}フレンドポイントが足りません。[-]" , yellowTag);
				cancelButton.gameObject.SetActive(false);
				okButton.gameObject.SetActive(false);

				closeButton.gameObject.SetActive(true);
			}
		}

		// The cost text goes to the info label; the holdings and remaining-draws text go to the
		// held-coin label.
		this.infoMsg.text = sbTitle.ToString();
		this.charaWValue_hasCoin.text = sbNeededText.ToString ();
		this.show ();
	}



	public string getWord(Share.GACHA_TYPE gachaType){
		switch (gachaType) {
		case Share.GACHA_TYPE.FRIEND:		return "フレンドガチャ";
		case Share.GACHA_TYPE.RARE:			return "レアガチャ";
		case Share.GACHA_TYPE.EVENT:		return "イベントガチャ";

		default: 							return string.Empty;
		}
	}
	#endregion

	#region private methods
	private void Awake(){
		this.observeEvt ();
	}
	private void observeEvt(){

		ShareAction sActionInstance = ShareAction.Instance;

		UIEventListener.Get (this.okButton.gameObject).onClick += (obj) => 
		{
			
			// Invokes and then clears the callback without hiding the window, so closing is left
			// to the callback. Without a callback the click only hides.
			if (this.onClickOkAct != null){
				this.onClickOkAct.Invoke();
				this.onClickOkAct = null;
			}else{
				hide();
			}
			return;
		};

		// Hides only when the fade-out event fires after the jewel shop opens.
		UIEventListener.Get (this.lackJewelButton.gameObject).onClick += (obj) => 
		{
			
			sActionInstance.GameAction(Share.ACTION.OK);
			
			GUI_TownB_MainContentController ctrl = GUI_TownB_MainContentController.instance;
			ctrl.OpenShop(Share.SHOP_TYPE.JEWEL);
			ctrl.fade.fadeoutEvtAtOnce += ()=>{
				this.hide();
			};
			return;
		};

		UIEventListener.Get (this.cancelButton.gameObject).onClick += (obj) => 
		{
			
			sActionInstance.GameAction(Share.ACTION.CANCEL);
			
			hide();
			return;
		};

		UIEventListener.Get (this.closeButton.gameObject).onClick += (obj) => 
		{
			
			sActionInstance.GameAction(Share.ACTION.CLOSE);
			
			hide();
			return;
		};
	}
	/// <summary>
	/// Resets visibility so that each showing enables only the buttons its branch chooses.
	/// </summary>
	private void hideButton(){
		cancelButton.gameObject.SetActive(false);
		okButton.gameObject.SetActive(false);
		closeButton.gameObject.SetActive(false);
		lackJewelButton.gameObject.SetActive(false);
	}
	#endregion
}
