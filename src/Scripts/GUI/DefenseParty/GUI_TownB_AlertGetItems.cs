/*
 * Shows a results dialog that lists material items with their counts in a ring scroll view, sorted
 * by rarity with the highest first. show fills the widgets that are visible at that moment. After
 * that, the scroll view's updateWidgetsEvt refills recycled widgets as the list scrolls, using the
 * same itemList and numFormat. The handlers are attached in Start, and the OK button sends a close
 * action, runs the stored callback once, hides the dialog and clears the callback.
 */
using evrovel;
using evrovel.unity;
using Share;
using System;
using System.Linq;
using UnityEngine;

public partial class GUI_TownB_AlertGetItems : GUI_TownB_AlertContentBase
{
	[SerializeField]
	private UIButtonScale okBtnS;

	[SerializeField]
	private kgRingScrollView itemScrView;

	private evrovel.Pair<Share.ItemMaterialParameterInformation, int>[] itemList;

	private string numFormat;

	// ウィンドウを内容に合わせて伸縮するか (一覧は固定の大きさで出す)
	private bool isAutoResize;

	/// <summary>
	/// Starts as a no-op but is replaced by show's argument, which may be null, so the call sites
	/// still check for null.
	/// </summary>
	private Action onClose = delegate
	{
	};

	public GUI_TownB_AlertGetItems()
	{
	}

	private void Awake()
	{
		this.numFormat = "×{0}個";
	}

	private void Start()
	{
		this.observeEvt();
	}

	public void show(evrovel.Pair<Share.ItemMaterialParameterInformation, int>[] itemList, Action onFinishEvt)
	{
		// Sorts a copy by rarity with the highest first; LINQ's orderby is stable, so items of
		// equal rarity keep the order they were passed in.
		this.itemList = (
			from tmpP in itemList
			orderby (int)tmpP.first.rarity descending
			select tmpP).ToArray<evrovel.Pair<Share.ItemMaterialParameterInformation, int>>();
		this.isAutoResize = false;
		this.titleText = "研究結果";
		this.infoMsg.text = "を獲得しました。";
		this.onClose = onFinishEvt;
		this.show();
		this.itemScrView.count = this.itemList.Length;
		int headIndex = 0;
		UIWidget[] widgets = null;
		// headIndex is the list index of the first available widget, so widget i shows
		// itemList[headIndex + i]; for example, headIndex 3 and i 2 give item 5.
		this.itemScrView.getAvailableWidget(out headIndex, out widgets);
		for (int i = 0; i < widgets.Length; i++)
		{
			UIWidget widget = widgets[i];
			int index = i + headIndex;
			widget.findComponentInChildren<GUI_TownB_ItemInfoViewS>(true).setItemMaterial(this.itemList[index].first);
			// numFormat is set in Awake, so a count of 5 shows as "×5個".
			widget.findComponentInChildren<UILabel>(false).text = string.Format(this.numFormat, this.itemList[index].second);
		}
		this.itemScrView.updatePosition(0);
	}

	private void observeEvt()
	{
		// Does the same fill as show for the widgets the scroll view hands back after it scrolls.
		this.itemScrView.updateWidgetsEvt += (int headIndex, UIWidget[] widgets) =>
		{
			for (int i = 0; i < widgets.Length; i++)
			{
				UIWidget widget = widgets[i];
				int index = i + headIndex;
				widget.findComponentInChildren<GUI_TownB_ItemInfoViewS>(true).setItemMaterial(this.itemList[index].first);
				widget.findComponentInChildren<UILabel>(false).text = string.Format(this.numFormat, this.itemList[index].second);
			}
		};
		UIEventListener.Get(this.okBtnS.gameObject).onClick += (GameObject go) =>
		{
			ShareAction.Instance.GameAction(Share.ACTION.CLOSE, null);
			if (this.onClose != null)
			{
				this.onClose();
			}
			this.hide();
			// The callback is cleared after hiding so that a repeated click cannot run it again.
			this.onClose = null;
		};
	}
}
