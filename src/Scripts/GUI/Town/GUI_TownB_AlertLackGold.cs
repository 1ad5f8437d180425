/*
 * A dialog offering to buy a gold shortfall with jewels. show stores the shortfall and callback,
 * then setMsg converts the shortfall to a jewel cost through ShareShop, builds the messages and
 * opens the window. Yes first checks the cached jewel cost against the player's balance and opens
 * the lack-jewel alert if it is short. Otherwise it flags server communication and starts
 * BuyLackGoldAsync. goldErrCB clears the flag, shows a server error on any non-OK code, or hides
 * the dialog and runs onFinishBuy on success.
 */
using evrovel;
using System;
using System.Text;
using UnityEngine;

public partial class GUI_TownB_AlertLackGold : GUI_TownB_AlertContentBase
{
	/// <summary>
	/// The label size limits passed to the base show by the override below.
	/// </summary>
	public const int lblMaxW = 800;

	public const int lblMaxH = 450;

	[SerializeField]
	private UIButton btnNo;

	[SerializeField]
	private UIButton btnYes;

	private int lackGold;

	private int requireJewel;

	private Action onFinishBuy;

	public GUI_TownB_AlertLackGold()
	{
	}

	public void show(int _lackGold, Action _onFinishBuy = null)
	{
		this.lackGold = _lackGold;
		this.onFinishBuy = _onFinishBuy;
		this.setMsg();
	}

	private void Start()
	{
		ShareAction instance = ShareAction.Instance;
		UIEventListener.Get(this.btnNo.gameObject).onClick += (GameObject go) =>
		{
			instance.GameAction(Share.ACTION.CANCEL, null);
			this.hide();
		};
		UIEventListener.Get(this.btnYes.gameObject).onClick += (GameObject go) =>
		{
			instance.GameAction(Share.ACTION.OK, null);
			Share.SharePlayerData playerData = SharePlayerDB.instance.GetPlayerData();
			// Compares against the requireJewel computed in setMsg. If the balance is short, this
			// dialog stays open beneath the lack-jewel alert.
			if (playerData.jewel < this.requireJewel)
			{
				this.thisWindow.contents.alertLackJewel.show(null, null);
				return;
			}
			// The communicating flag is set before the request and cleared first thing in
			// goldErrCB, whatever the result.
			SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.communicating = true;
			ShareShop.Instance.BuyLackGoldAsync(this.lackGold, new ShareShop.ShopCallback(this.goldErrCB));
		};
	}

	private void goldErrCB(Share.SERVER_SHOP_CODE shopCode, Share.SERVER_CODE serverCode)
	{
		SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.communicating = false;
		// A failure in either the shop code or the server code shows the shared error; the dialog
		// stays open and onFinishBuy is not called.
		if (shopCode != Share.SERVER_SHOP_CODE.OK || serverCode != Share.SERVER_CODE.OK)
		{
			this.thisWindow.contents.alertBasic.showServerCommonError((int)shopCode, serverCode, null);
			return;
		}
		this.hide();
		if (this.onFinishBuy != null)
		{
			this.onFinishBuy();
		}
	}

	protected override void show()
	{
		this.show(lblMaxW, lblMaxH);
	}

	private void setMsg()
	{
		this.titleText = "ゴールドが足りません";
		Share.SharePlayerData playerData = SharePlayerDB.instance.GetPlayerData();
		// Cached here because the Yes handler and the jewel label both read it.
		this.requireJewel = ShareShop.Instance.GoldToJewel(this.lackGold);
		StringBuilder stringBuilder = new StringBuilder();
		// With a cost of 1500 jewels the first line reads "聖霊石 1,500個で".
		stringBuilder.AppendFormat("聖霊石 {0:#,###0}個で\n", this.requireJewel);
		stringBuilder.AppendFormat("不足分のゴールド {0:#,###0} を購入しますか？", this.lackGold);
		this.infoMsg.text = stringBuilder.ToString();
		this.capacityMsg.text = string.Format("聖霊石を {0:#,###0}個所持しています。", playerData.jewel);
		this.setRequireJewelLabel();
		this.show();
	}

	private void setRequireJewelLabel()
	{
		this.requireJewelNum.text = string.Concat("×", this.requireJewel.ToString("#,###0"));
	}
}
