/*
 * A lack-of-jewels dialog. No sends a cancel action, hides the dialog and runs onClose. Yes sends
 * an OK action, queues hide for the main fade-out, opens the jewel shop and runs onShowed. onClose
 * is not called on the Yes path.
 */
using System;
using UnityEngine;

public class GUI_TownB_AlertLackJewel : GUI_TownB_AlertContentBase
{
	public const int lblMaxW = 720;

	public const int lblMaxH = 450;

	[SerializeField]
	private UIButton btnNo;

	[SerializeField]
	private UIButton btnYes;

	private Action onClose;

	private Action onShowed;

	public GUI_TownB_AlertLackJewel()
	{
	}

	public void show(Action _onShowed = null, Action _onClose = null)
	{
		this.titleText = "聖霊石が足りません";
		this.onClose = _onClose;
		this.onShowed = _onShowed;
		this.show(lblMaxW, lblMaxH);
	}

	private void Start()
	{
		GUI_TownB_AlertLackJewel self = this;
		ShareAction instance = ShareAction.Instance;
		UIEventListener.Get(this.btnNo.gameObject).onClick += (GameObject go) =>
		{
			instance.GameAction(Share.ACTION.CANCEL, null);
			self.hide();
			if (self.onClose != null)
			{
				self.onClose();
			}
		};
		UIEventListener.Get(this.btnYes.gameObject).onClick += (GameObject go) =>
		{
			instance.GameAction(Share.ACTION.OK, null);
			GUI_TownB_MainContentController mainContent = GUI_TownB_MainContentController.instance;
			// hide is queued for the fade-out, so the dialog stays up until the jewel shop
			// transition fades.
			mainContent.fade.fadeoutEvtAtOnce += delegate
			{
				self.hide();
			};
			mainContent.OpenShop(Share.SHOP_TYPE.JEWEL);
			if (self.onShowed != null)
			{
				self.onShowed();
			}
		};
	}
}
