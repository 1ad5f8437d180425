/*
 * A full-storage alert for guardians. It offers an expand button that opens the frame-expansion
 * shop and a sell button that opens the guardian list's cash-out selection. Both buttons send a
 * tap action and then hide the alert only when the main controller's fade-out fires. The expand
 * button is disabled each time the alert is enabled if the player's guardian capacity already
 * reaches the store's frame count. closing runs the optional onClose callback after the base
 * closing.
 */
using System;
using UnityEngine;

public class GUI_TownB_AlertGuardianDataOver : GUI_TownB_AlertContentBase
{
	[SerializeField]
	private GUI_BasicButtonAnimation btnExpansion;

	[SerializeField]
	private GUI_BasicButtonAnimation btnSell;

	private Action onClose;

	public GUI_TownB_AlertGuardianDataOver()
	{
	}

	public void showAlert(bool isLimitTroops = false, Action onClose = null)
	{
		this.onClose = onClose;
		this.titleText = "ガーディアンの所持枠がいっぱいです";
		// isLimitTroops switches both the extend bar and the OK-button sizing in the base class.
		this.useExtendBar = isLimitTroops;
		this.useOkBtnSize = isLimitTroops;
		this.show();
	}

	private void Awake()
	{
		this.observeEvt();
	}

	private void OnEnable()
	{
		// This runs on every enable, so the button reflects the player data at the moment the
		// alert appears.
		this.btnExpansion.enable = !this.isLimitTroopsFrame();
	}

	public override void closing()
	{
		base.closing();
		if (this.onClose != null)
		{
			this.onClose();
		}
	}

	private void observeEvt()
	{
		ShareAction instance = ShareAction.Instance;
		// Both singletons are captured once, when Awake wires the handlers, and the click lambdas
		// reuse them.
		GUI_TownB_MainContentController mainContent = GUI_TownB_MainContentController.instance;
		UIEventListener.Get(this.btnExpansion.gameObject).onClick += (GameObject go) =>
		{
			instance.GameAction(Share.ACTION.TAP, null);
			mainContent.OpenShop(Share.SHOP_TYPE.EXPANSION_STORE_FRAME);
			this.willHide();
		};
		UIEventListener.Get(this.btnSell.gameObject).onClick += (GameObject go) =>
		{
			instance.GameAction(Share.ACTION.TAP, null);
			mainContent.getContents<GUI_TownB_GuardianList>().showSelectCashOut();
			this.willHide();
		};
	}

	private bool isLimitTroopsFrame()
	{
		Share.SharePlayerData playerData = SharePlayerDB.instance.GetPlayerData();
		ShareDefenseDB instance = ShareDefenseDB.ins;
		// Returns true when the capacity has reached the frame count; for example, 100 and 100
		// give true, so the expand button is disabled.
		return playerData.max_guardian >= instance.storeFrameNum;
	}

	private void willHide()
	{
		GUI_TownB_MainContentController instance = GUI_TownB_MainContentController.instance;
		// hide is deferred until the main controller's fade raises fadeoutEvtAtOnce, so the alert
		// stays visible during the transition into the shop or list.
		instance.fade.fadeoutEvtAtOnce += delegate
		{
			this.hide();
		};
	}
}
