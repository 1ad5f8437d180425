/*
 * A dialog offering to refill population to its maximum for jewels. show takes the cost from
 * ShareShop, builds colour-tagged messages with the cost and the player's jewel balance, and opens
 * the window at a fixed label size. Yes compares the balance with the cost and opens the
 * lack-jewel alert if it is short. Otherwise it flags communication and calls
 * BuyPopulationMaxAsync. The callback clears the flag, and on failure it drops the onShowAlert
 * callback and shows a server error. On success it hides the dialog and runs onShowAlert once,
 * then clears it.
 */
using System;
using System.Text;
using UnityEngine;

public partial class GUI_TownB_AlertRecoverPopulation : GUI_TownB_AlertContentBase
{
	public const int lblMaxW = 800;

	public const int lblMaxH = 450;

	[SerializeField]
	private UIButton btnNo;

	[SerializeField]
	private UIButton btnYes;

	[SerializeField]
	private UILabel capacityMsg;

	[SerializeField]
	private UILabel requireJewelNum;

	private int needMakeupCost;

	private Action onShowAlert;

	private string textColorGeneral = evrovel.unity.Utils.UILabelColorText(new Color32(80, 64, 31, 255));

	private string textColorHighlight = evrovel.unity.Utils.UILabelColorText(new Color32(0, 102, 255, 255));

	public GUI_TownB_AlertRecoverPopulation()
	{
	}

	public void show(Action _onShowAlert)
	{
		this.onShowAlert = _onShowAlert;
		this.titleText = "人口が足りません";
		long rateValue;
		ShareShop.Instance.PopulationRateToJewel(100, out this.needMakeupCost, out rateValue);
		// The final cost is GetMaxPopulationPrice's result, which replaces the value
		// PopulationRateToJewel wrote into the same field on the line above.
		this.needMakeupCost = ShareShop.Instance.GetMaxPopulationPrice();
		StringBuilder stringBuilder = new StringBuilder();
		stringBuilder.Append(this.textColorGeneral);
		// The general colour opens first, the highlight colour wraps only the cost, and its [-]
		// returns to the general colour; the closing [-] below ends the general colour.
		stringBuilder.AppendFormat("{0}聖霊石{1:#,###0}個[-]で\n", this.textColorHighlight, this.needMakeupCost);
		stringBuilder.Append("人口を全回復しますか？");
		stringBuilder.Append("[-]");
		this.infoMsg.text = stringBuilder.ToString();
		Share.SharePlayerData playerData = SharePlayerDB.instance.GetPlayerData();
		// With a balance of 2500 the highlighted number reads 2,500 inside the general-coloured
		// sentence.
		this.capacityMsg.text = string.Format("{0}聖霊石を {1}{2:#,###0}[-]個所持しています。[-]", this.textColorGeneral, this.textColorHighlight, playerData.jewel);
		this.setRequireJewelLabel();
		this.show();
	}

	private void Start()
	{
		this.observeEvt();
	}

	protected override void show()
	{
		this.show(lblMaxW, lblMaxH);
	}

	private void setRequireJewelLabel()
	{
		this.requireJewelNum.text = string.Concat("×", this.needMakeupCost.ToString("#,###0"));
	}

	private void observeEvt()
	{
		UIEventListener.Get(this.btnNo.gameObject).onClick += (GameObject go) =>
		{
			this.hide();
		};
		UIEventListener.Get(this.btnYes.gameObject).onClick += (GameObject go) =>
		{
			Share.SharePlayerData playerData = SharePlayerDB.instance.GetPlayerData();
			// If the balance is short, the lack-jewel alert opens and this dialog stays open.
			if (playerData.jewel < this.needMakeupCost)
			{
				this.thisWindow.contents.alertLackJewel.show(null, null);
				return;
			}
			// The communicating flag is set before the purchase request and cleared first in its
			// callback, whatever the result.
			SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.communicating = true;
			ShareShop.Instance.BuyPopulationMaxAsync((Share.SERVER_SHOP_CODE shopCode, Share.SERVER_CODE serverCode) => {
				SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.communicating = false;
				if (shopCode != Share.SERVER_SHOP_CODE.OK || serverCode != Share.SERVER_CODE.OK)
				{
					// Once the callback is dropped here, a later successful purchase from the same
					// show will not run it.
					this.onShowAlert = null;
					this.thisWindow.contents.alertBasic.showServerCommonError((int)shopCode, serverCode, null);
					return;
				}
				this.hide();
				if (this.onShowAlert != null)
				{
					// The callback runs at most once per show because it is cleared right after
					// the call.
					this.onShowAlert();
					this.onShowAlert = null;
				}
			});
		};
	}
}
