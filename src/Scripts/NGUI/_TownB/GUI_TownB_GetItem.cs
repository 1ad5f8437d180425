/*
 * Fills and sizes a get-item alert window for one of several content kinds: a guardian, a unit, a
 * weapon, a crystal, a single material, a currency-like resource, a scrollable grid of materials,
 * or a list of received items. Each show overload activates one child view and records it in
 * _currentView. It then computes a window height, and for some kinds a width, before calling the
 * base show(width, height). updateView builds the message text and adds one font height per
 * newline to the window height. closing runs the stored callback and then reset, which hides
 * _currentView and clears the view type, icon type and callback so the next show starts from the
 * none state.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Text;
using evrovel.unity;

public partial class GUI_TownB_GetItem : GUI_TownB_AlertContentBase
{
	/// <summary>
	/// Selects the resource branch in updateView. none means the non-resource text and count-label
	/// rules apply, and reset returns the field to it.
	/// </summary>
	public enum ItemIconType
	{
		none,

		jewel,		// 聖霊石
		gold,		// ゴールド
		friendPoint,// フレンドポイント
	}

	/// <summary>
	/// Per-content-kind layout values set in the inspector. windowH is the starting height before
	/// text lines are added, and the two x values are used only when a count above one is shown.
	/// </summary>
	[System.Serializable]
	class LayoutInfo
	{
		[SerializeField] public int windowH;			// ウィンドウ高さ
		[SerializeField] public int viewXOfMultiple;	// 単数の位置xを複数の位置xと揃えた際に、表示するべきx
		[SerializeField] public int numLabelX;			// 数量ラベルのx
	}

	/// <summary>
	/// ユニット表示オブジェクト
	/// </summary>
	[SerializeField] GUI_TownB_SmallUnitView _smallUnitView;

	/// <summary>
	/// 守護者表示オブジェクト
	/// </summary>
	[SerializeField] GUI_TownB_GuardianMinView _guardianMinView;
	
	[SerializeField] UnityEngine.GameObject _itemIconView;	// アイコン表示オブジェクト

	[SerializeField] UIDragScrollView _itemScrollView;	// アイテム用スクロールビュー
	/// <summary>
	/// Number of rows the material scroll view shows without scrolling. Fewer items shrink the
	/// window, and more items make the scroll bar visible.
	/// </summary>
	[SerializeField] int _itemScrollViewItemNum;		// アイテム用スクロールビューの表示数

	[SerializeField] kgRingScrollView _itemScrollViewMain;	// アイテム用スクロールビュー：スクロールビュー
	[SerializeField] UIScrollBar _itemScrollBar;			// アイテム用スクロールビュー：スクロールバー

	/// <summary>
	/// Visible row count for the received-item list, used the same way as _itemScrollViewItemNum.
	/// </summary>
	[SerializeField] int _itemListScrollViewItemNum;		// 送信アイテムリスト用のスクロールビューも
	[SerializeField] UIScrollView _itemListScrollView;	// アイテムリスト用スクロールビュー：スクロールビュー
	[SerializeField] UIGrid _itemListScrollViewGrid;
	[SerializeField] GUI_TownB_AlertGetItemListItem _itemListScrollViewItemResource;
	[SerializeField] UIScrollBar _itemListScrollViewScrollBar;
	[SerializeField] UnityEngine.GameObject _resourceView;	// 資源表示オブジェクト

	[SerializeField] float _itemIconScale;	// アイテムスプレッドシート上での値とアイテムスクロールビューに只置型の基本的なサイズが異なるため、その調整値

	[SerializeField] UIButton _toInboxButton;	// 受信ボックスへボタン

	[SerializeField] LayoutInfo _unitLayout;
	[SerializeField] LayoutInfo _guardianLayout;
	[SerializeField] LayoutInfo _itemLayout;
	[SerializeField] LayoutInfo _materialLayout;
	/// <summary>
	/// Window width used for friendPoint resources in place of the usual 720.
	/// </summary>
	[SerializeField] int _friendPointWindowW;
	[SerializeField] LayoutInfo _jewelGoldFpLayout;
	[SerializeField] LayoutInfo _itemListLayout;

	[SerializeField] UILabel _itemInfo;					// 獲得メッセージ
	[SerializeField] UILabel _itemNumLabel;				// 数量ラベル
	[SerializeField] UILabel _itemIconCount;				// 資源の数量
	[SerializeField] UISprite _itemIconSprite;			// 資源アイコン
	[SerializeField] UIWidget _itemListViewRevice;		// アイテムリスト表示オブジェクト
	[SerializeField] GUI_TownB_ItemInfoViewS _itemInfoView;	// アイテム表示プレハブ
	/// <summary>
	/// Both scroll panels are given a starting render queue one above this value.
	/// </summary>
	[SerializeField] int m_nFrontRenderQueue;				// 手前に描くレンダーキュー

	/// <summary>
	/// The child view activated by the most recent show call; reset deactivates it.
	/// </summary>
	UnityEngine.GameObject _currentView;
	System.Action _closeCallback;
	/// <summary>
	/// Backing data for the ring scroll view. updateItem indexes into it by absolute item index.
	/// </summary>
	evrovel.Pair<Share.ItemMaterialParameterInformation, int>[] _itemView_materialInfos;
	/// <summary>
	/// Set only by the received-item show. It chooses the message format in updateView and decides
	/// whether the onShow handler resizes the list.
	/// </summary>
	Share.RECEIVED_ITEM_VIEW_TYPE _itemView_viewType;
	ItemIconType _itemIconType;
	Vector3 _itemView_originPos;
	/// <summary>
	/// Cached on first use in showGetItemList and read by deleteAnchorCoroutine, so that coroutine
	/// needs showGetItemList to have run first.
	/// </summary>
	Transform _trans_mySelf_anchor;
	UIPanel _panel_itemListViewResource;

	// ------------------------------------------------------------------------

	void Awake()
	{
		// Anchor targets are pointed at the window's own transform at runtime, so these widgets
		// are laid out against the window sized later by show(width, height).
		Transform parent = thisWindow.transform;

		UIWidget widget = _itemScrollView.GetComponent<UIWidget>();
		widget.topAnchor.target = parent;

		widget = _itemListViewRevice.GetComponent<UIWidget>();
		widget.topAnchor.target = parent;
		widget.leftAnchor.target = parent;
		widget.rightAnchor.target = parent;

		widget = _toInboxButton.GetComponent<UIWidget>();
		widget.leftAnchor.target = parent;
		widget.rightAnchor.target = parent;
		widget.bottomAnchor.target = parent;
		widget.topAnchor.target = parent;

		// Handlers are registered once here. Registering them again would run each handler twice
		// per event.
		observeEvt();
	}

	// ------------------------------------------------------------------------
	// ガーディアン表示
	// ------------------------------------------------------------------------

	public void show(string _info, Share.GuardianInformation _guardianInfo, int _getCount, System.Action _closeCallback = null)
	{
		// Public entry for a guardian. The message uses the unit word 体, and the width is fixed at
		// 720.
		this._closeCallback = _closeCallback;

		GameObject view = _guardianMinView.gameObject;
		_currentView = view;
		view.SetActive(true);

		_guardianMinView.setGuardian(_guardianInfo);

		UIWidget widget		= _guardianMinView.GetComponent<UIWidget>();
		int windowHeight	= _guardianLayout.windowH;

		string guardianName;
		// A null guardian gives an empty name in the message.
		if(_guardianInfo == null)	guardianName	= string.Empty;
		else						guardianName	= _guardianInfo.Name;

		// windowHeight starts at the guardian layout height and grows by one font size for each
		// newline in the message.
		updateView(_info, guardianName, _getCount, "体", _guardianLayout, view, widget.width, ref windowHeight);

		show(720, windowHeight);
	}

	// ------------------------------------------------------------------------
	// 複数アイテム表示
	// ------------------------------------------------------------------------

	public void show(string _info, evrovel.Pair<Share.ItemMaterialParameterInformation, int>[] _materialInfos, System.Action _callbakc = null)
	{
		this._closeCallback			= _callbakc;

		titleText				= _info;

		GameObject view				= _itemScrollView.gameObject;
		_currentView				= view;
		view.SetActive(true);

		int itemNum					= _materialInfos.Length;

		// The scroll bar appears only when there are more items than visible rows.
		_itemScrollBar.gameObject.SetActive(itemNum > _itemScrollViewItemNum);

		this._itemView_materialInfos	= _materialInfos;

		int windowHeight	= _materialLayout.windowH;
		// Fewer items than visible rows shrink the window by the unused rows. For example, with 5
		// visible rows, 3 items and a tile height of 100, windowHeight drops by 200. A single item
		// uses a fixed 450 instead, and no lower bound is applied here.
		if(itemNum < _itemScrollViewItemNum)
		{
			if(itemNum == 1)	windowHeight = 450;
			else
			{
				int h = (int)((_itemScrollViewItemNum - itemNum) * _itemScrollViewMain.tileSize.y);
				windowHeight -= h;
			}
		}

		UIWidget widget		= _itemScrollView.GetComponent<UIWidget>();
		// Fixed anchor offsets for the grid layout; the list layout uses -80 and 160.
		widget.topAnchor.absolute = -110;
		widget.bottomAnchor.absolute = 150;

		_itemScrollViewMain.GetComponent<UIPanel>().startingRenderQueue = m_nFrontRenderQueue + 1;

		show(720, windowHeight);

		// The coroutine is stored before it starts so the completion callback can stop this same
		// instance through the captured variable.
		IEnumerator coroutine = null;
		coroutine = showResearchResultCoroutine(() => StopCoroutine(coroutine));
		StartCoroutine(coroutine);
	}

	// ------------------------------------------------------------------------
	// 受信アイテム表示
	// ------------------------------------------------------------------------

	public void show(Share.RECEIVED_ITEM_VIEW_TYPE _viewType, string _info, Share.ReceivedItemInformation[] _infos, System.Action _closeCallback)
	{
		// The view type is recorded first because updateView reads it to pick the INBOX text, and
		// the onShow handler reads it to decide on resizing the list.
		_itemView_viewType = _viewType;

		switch(_viewType)
		{
		case Share.RECEIVED_ITEM_VIEW_TYPE.GACHA:
		case Share.RECEIVED_ITEM_VIEW_TYPE.CAMPAIGN:
			showGetItemList(_info, _infos, _closeCallback);
			break;

		case Share.RECEIVED_ITEM_VIEW_TYPE.INBOX:
			// For INBOX only the first entry is shown, so _infos must hold at least one entry.
			// Item types not listed below show nothing.
			Share.ReceivedItemInformation itemInfo = _infos[0];
			switch(itemInfo.itemType)
			{
			case Share.RECEIVED_ITEM_TYPE.TROOPS:
				Share.TroopsInformation troopsInfo = ShareTroopsDB.inst.GetTroopsInfoByNo(itemInfo.no);
				// exceedLimitLevel is passed as the get count for every inbox item kind.
				show(_info, troopsInfo, itemInfo.exceedLimitLevel, _closeCallback);
				break;

			case Share.RECEIVED_ITEM_TYPE.WEAPON:
				Share.WeaponParameterInformation weaponInfo = ShareItemDB.Instance.GetWeaponParamInfoByNo(itemInfo.no);
				show(_info, weaponInfo, itemInfo.exceedLimitLevel, _closeCallback);
				break;

			case Share.RECEIVED_ITEM_TYPE.CRYSTAL:
				// For crystals, no is passed as the guardian id and level as the crystal amount.
				show(_info, itemInfo.no, itemInfo.level, itemInfo.exceedLimitLevel, _closeCallback);
				break;

			case Share.RECEIVED_ITEM_TYPE.WEAPON_MATERIAL:
				Share.ItemMaterialParameterInformation weaponMaterialInfo = ShareItemDB.Instance.GetWeaponMaterialInfoByNo(itemInfo.no);
				show(_info, weaponMaterialInfo, itemInfo.exceedLimitLevel, _closeCallback);
				break;

			case Share.RECEIVED_ITEM_TYPE.EVOLUTION_MATERIAL:
				Share.ItemMaterialParameterInformation evolutionMaterialInfo = ShareItemDB.Instance.GetEvolutionMaterialInfoByNo(itemInfo.no);
				show(_info, evolutionMaterialInfo, itemInfo.exceedLimitLevel, _closeCallback);
				break;

			case Share.RECEIVED_ITEM_TYPE.JEWEL:
				show(_info, itemInfo.exceedLimitLevel, ItemIconType.jewel, _closeCallback);
				break;

			case Share.RECEIVED_ITEM_TYPE.GOLD:
				show(_info, itemInfo.exceedLimitLevel, ItemIconType.gold, _closeCallback);
				break;

			case Share.RECEIVED_ITEM_TYPE.FRIEND_POINT:
				show(_info, itemInfo.exceedLimitLevel, ItemIconType.friendPoint, _closeCallback);
				break;
			}
			break;
		}
	}

	/// <summary>
	/// Fills the visible ring-scroll widgets one frame after the scroll view is activated. It then
	/// sets the obtained message and calls _callback.
	/// </summary>
	IEnumerator showResearchResultCoroutine(System.Action _callback)
	{
		int availableIdx,	// 利用可能なインデックス
		fixedIdx;			// 補正後のインデックス
		UIWidget[] availableWidget;

		_currentView = _itemScrollView.gameObject;
		_itemScrollView.gameObject.SetActive(true);
		yield return null;

		// The item count comes from the array stored by the material show, so that show must run
		// before this coroutine.
		_itemScrollViewMain.count = _itemView_materialInfos.Length;
		_itemScrollViewMain.updatePosition(0);	// ポジションを調整
		availableIdx = 0;
		availableWidget = null;
		_itemScrollViewMain.getAvailableWidget(out availableIdx, out availableWidget);

		for(int i=0; i<availableWidget.Length; ++i)
		{
			UIWidget widget = availableWidget[i];
			
			// For example, if availableIdx is 2, the first widget shows item 2 and the second
			// shows item 3.
			fixedIdx = i + availableIdx;		// 補正したインデックスを求める
			
			updateItem(widget, fixedIdx);
		}

		// This message is set directly rather than through updateView, so it adds nothing to the
		// window height.
		_itemInfo.text	= "を獲得しました。";
		
		if(_callback != null)	_callback();
	}

	// ------------------------------------------------------------------------
	// ユニット表示
	// ------------------------------------------------------------------------

	void show(string _info, Share.TroopsInformation _data, int _getCount, System.Action _closeCallback = null)
	{
		this._closeCallback = _closeCallback;

		GameObject view = _smallUnitView.gameObject;
		_currentView = view;
		view.SetActive(true);

		_smallUnitView.setData(_data);

		UIWidget widget		= _smallUnitView.GetComponent<UIWidget>();
		int windowHeight	= _unitLayout.windowH;

		// The unit's name is taken from its level-1 data, and the unit word is 体.
		updateView(_info, _data.ParamInfo.GetTroopsLevel1Data().Name, _getCount, "体", _unitLayout, view, widget.width, ref windowHeight);

		show(720, windowHeight);
	}

	// ------------------------------------------------------------------------
	// 装備品表示
	void show(string _info, Share.WeaponParameterInformation _data, int _getCount, System.Action _closeCallback = null)
	{
		this._closeCallback = _closeCallback;

		GameObject view = _itemIconView.gameObject;
		_currentView = view;
		view.SetActive(true);

		// addItemInfoView clears _itemIconView's children first, so a previous weapon, crystal or
		// material icon is replaced rather than stacked.
		GUI_TownB_ItemInfoViewS itemInfoView = addItemInfoView(_itemIconView);
		itemInfoView.setWeapon(_data, _data.successGrade, -1, false);

		UIWidget widget		= itemInfoView.GetComponent<UIWidget>();
		int windowHeight	= _itemLayout.windowH;

		updateView(_info, _data.name, _getCount, "個", _itemLayout, _itemIconView, widget.width, ref windowHeight);

		show(720, windowHeight);
	}
	
	// ------------------------------------------------------------------------
	// 守護:結晶表示
	// ------------------------------------------------------------------------

	void show(string _info, int _guardianId, int _crystallAmount, int _getCount, System.Action _closeCallback = null)
	{
		this._closeCallback = _closeCallback;

		GameObject view = _itemIconView.gameObject;
		_currentView = view;
		view.SetActive(true);

		GUI_TownB_ItemInfoViewS itemInfoView = addItemInfoView(_itemIconView);
		itemInfoView.setCrystal(_guardianId, _crystallAmount, -1);

		Share.GuardianInformation guardianInfo	= ShareDefenseDB.ins.GetGuardianInfoByNo(_guardianId);
		// The item name is built from the guardian's name, so the guardian lookup must return an
		// entry for this id.
		string itemName							= string.Format("{0}の結晶", guardianInfo.Name);

		UIWidget widget		= itemInfoView.GetComponent<UIWidget>();
		int windowHeight	= _itemLayout.windowH;

		updateView(_info, itemName, _getCount, "個", _itemLayout, _itemIconView, widget.width, ref windowHeight);

		show(720, windowHeight);
	}
	
	// ------------------------------------------------------------------------
	// 素材表示
	// ------------------------------------------------------------------------
	
	void show(string _info, Share.ItemMaterialParameterInformation _content, int _getCount, System.Action _closeCallback = null)
	{
		this._closeCallback = _closeCallback;

		GameObject view = _itemIconView.gameObject;
		_currentView = view;
		view.SetActive(true);

		GUI_TownB_ItemInfoViewS itemInfoView = addItemInfoView(_itemIconView);
		itemInfoView.setItemMaterial(_content);

		UIWidget widget		= itemInfoView.GetComponent<UIWidget>();
		int windowHeight	= _itemLayout.windowH;

		updateView(_info, _content.name, _getCount, "個", _itemLayout, view, widget.width, ref windowHeight);

		show(720, windowHeight);
	}

	// ------------------------------------------------------------------------
	// 資源表示
	// ------------------------------------------------------------------------

	void show(string _info, int _getCount, ItemIconType _itemType, System.Action _closeCallback = null)
	{
		titleText		= _info;
		this._closeCallback	= _closeCallback;
		// _itemIconType is set before updateView so the resource branch is taken. That branch
		// skips count-label placement and uses the comma-grouped formats.
		this._itemIconType	= _itemType;

		_currentView		= _resourceView.gameObject;
		_resourceView.gameObject.SetActive(true);

		// The format #,###0 groups thousands: 1234567 gives × 1,234,567, and 0 gives × 0.
		_itemIconCount.text		= "× " + _getCount.ToString("#,###0");

		int windowW		= 720;
		string itemName		= string.Empty;
		string spriteName	= string.Empty;

		GUI_SpriteName gsn	= GUI_SpriteName.instance;
		string unit			= string.Empty;
		switch(_itemType)
		{
		case ItemIconType.jewel:// 聖霊石
			itemName			= "聖霊石";
			spriteName			= gsn.GetJewelIcon();
			unit				= "個";
			break;

		case ItemIconType.gold:	// ゴールド
			itemName			= "ゴールド";
			spriteName			= gsn.GetGoldIcon();
			unit				= "";
			break;

		case ItemIconType.friendPoint:// フレンドポイント
			// Only friendPoint changes the window width.
			windowW				= _friendPointWindowW;
			itemName			= "フレンドポイント";
			spriteName			= gsn.GetFriendPoint();
			unit				= "";
			break;
		}

		UIWidget widget		= _resourceView.transform.findComponentInChildren<UIWidget>(false);
		int windowHeight	= _jewelGoldFpLayout.windowH;

		updateView(_info, itemName, _getCount, unit, _jewelGoldFpLayout, _resourceView.gameObject, widget.width, ref windowHeight);

		_itemIconSprite.spriteName	= spriteName;
		// MakePixelPerfect resets the sprite to its native size before the inspector scale is
		// applied, so _itemIconScale is relative to that native size.
		_itemIconSprite.MakePixelPerfect();
		_itemIconSprite.transform.localScale = new Vector3(_itemIconScale, _itemIconScale, _itemIconScale);

		show(windowW, windowHeight);
	}

	// ------------------------------------------------------------------------
	// アイテムリスト表示
	// ------------------------------------------------------------------------

	void showGetItemList(string _info, Share.ReceivedItemInformation[] _infos, System.Action _callback = null)
	{
		this._closeCallback = _callback;
		titleText		= _info;

		// 「を獲得しました！あなたの受信ボックスに届いています！」
		_itemInfo.text	= "を獲得しました！\nあなたの受信ボックスに届いています！";

		// The list view is the only view whose width also changes, both here and in the onShow
		// handler.
		GameObject view		= _itemListViewRevice.gameObject;
		_currentView		= view;
		view.SetActive(true);

		_itemListScrollView.GetComponent<UIPanel>().startingRenderQueue = m_nFrontRenderQueue + 1;

		int itemNum			= _infos.Length;
		int viewNum			= _itemListScrollViewItemNum;
		
		_itemListScrollViewScrollBar.gameObject.SetActive(itemNum > viewNum);

		// Rows from an earlier show are removed before new rows are added.
		evrovel.unity.Utils.DestroyAllChildren(_itemListScrollViewGrid);

		// 自身の表示から終了するために、両端を移動させる
		_itemListViewRevice.leftAnchor.absolute	+= 10000;
		_itemListViewRevice.rightAnchor.absolute	+= 10000;
		
		// Cached once; later calls reuse the same transform and panel.
		_trans_mySelf_anchor			= _trans_mySelf_anchor ?? _itemListViewRevice.transform;
		_panel_itemListViewResource		= _panel_itemListViewResource ?? _itemListScrollView.GetComponent<UIPanel>();

		// The panel stays anchored to the list widget until deleteAnchorCoroutine detaches it
		// after the window is shown.
		_panel_itemListViewResource.leftAnchor.target	= _trans_mySelf_anchor;
		_panel_itemListViewResource.rightAnchor.target	= _trans_mySelf_anchor;
		_panel_itemListViewResource.bottomAnchor.target	= _trans_mySelf_anchor;
		_panel_itemListViewResource.topAnchor.target	= _trans_mySelf_anchor;

		// resourceWidth collects the widest resourceWidth, and maxResourceWidth the widest
		// descriptionWidth, across all rows.
		float resourceWidth		= 0f;
		float maxResourceWidth	= 0f;

		for(int i=0; i<_infos.Length; ++i)
		{
			view					= NGUITools.AddChild(_itemListScrollViewGrid.gameObject, _itemListScrollViewItemResource.gameObject);
			view.name				= "Item" + i;
			GUI_TownB_AlertGetItemListItem itemListItem
									= view.GetComponent<GUI_TownB_AlertGetItemListItem>();
			
			itemListItem.setItemInfo(_infos[i]);
			
			float w					= itemListItem.resourceWidth;

			if(resourceWidth < w)	resourceWidth = w;

			float w2				= itemListItem.descriptionWidth;

			if(maxResourceWidth < w2)	maxResourceWidth = w2;
		}

		GUI_TownB_AlertGetItemListItem[] items
			= _itemListScrollViewGrid.GetComponentsInChildren<GUI_TownB_AlertGetItemListItem>(true);

		// Every row gets the same two offsets so the columns line up. For example, rows with
		// resource widths 80 and 120 both get an itemInfoOffset of 120.
		foreach(GUI_TownB_AlertGetItemListItem item in items)
		{
			item.itemInfoOffset		= (int)resourceWidth;
			item.itemNumOffset	= (int)maxResourceWidth;
			
			item.updateWidth();
		}

		// The first row sets the width, so _infos must not be empty. For example, a row width of
		// 400 gives 600, which is raised to the 720 minimum.
		int windowWidth		= items[0].width + 200;
		int minW			= 720;

		if(windowWidth < minW)
				windowWidth = minW;

		int windowHeight	= _itemListLayout.windowH;

		// This uses the same shrink rule as the material grid, but here the result is then raised
		// to at least 450.
		if(itemNum < viewNum)
		{
			if(itemNum == 1)	windowHeight = 450;
			else
			{
				int h		= (int)((viewNum - itemNum) * _itemListScrollViewGrid.cellHeight);
				windowHeight -= h;
			}
		}

		int minH			= 450;

		if(windowHeight < minH)
			windowHeight	= minH;

		UIWidget widget		= _itemListViewRevice.GetComponent<UIWidget>();
		widget.topAnchor.absolute = -80;
		widget.bottomAnchor.absolute = 160;

		show(windowWidth, windowHeight);
	}

	// ------------------------------------------------------------------------

	IEnumerator deleteAnchorCoroutine(System.Action _onCompleteCallback)
	{
		// Waits one frame before detaching the panel's anchors. After that, the panel no longer
		// follows the list widget.
		int frame = 1;
		for(int i=0; i<frame; ++i)
		{
			yield return null;
		}

		_panel_itemListViewResource.leftAnchor.target	= null;
		_panel_itemListViewResource.rightAnchor.target	= null;
		_panel_itemListViewResource.bottomAnchor.target	= null;
		_panel_itemListViewResource.topAnchor.target	= null;

		if(_onCompleteCallback != null)
		{
			_onCompleteCallback();
		}
	}

	// ------------------------------------------------------------------------

	public override void closing()
	{
		// The callback runs before reset because reset clears _closeCallback.
		if(_closeCallback != null)
		{
			_closeCallback();
		}

		reset();
	}

	// ------------------------------------------------------------------------

	void observeEvt()
	{
		// 閉じるボタン
		UIEventListener.Get(_toInboxButton.gameObject).onClick += _ =>
		{
			hide();
		};

		// The ring scroll view raises this event when it rebinds widgets. _startIndex is the item
		// index of the first widget.
		_itemScrollViewMain.updateWidgetsEvt += (_startIndex, _widgets) =>
		{
			for(int i = 0; i < _widgets.Length; i++)
			{
				UIWidget w = _widgets[i];
				
				int fixedIdx = i + _startIndex; // 補正したインデックスを求める

				updateItem(w, fixedIdx);
			}
		};

		// Runs on every show but acts only for GACHA and CAMPAIGN. The view type is returned to
		// NONE on close, so other kinds skip this handler.
		thisWindow.onShow += () =>
		{
			if(_itemView_viewType == Share.RECEIVED_ITEM_VIEW_TYPE.CAMPAIGN
				|| _itemView_viewType == Share.RECEIVED_ITEM_VIEW_TYPE.GACHA)
			{
				GUI_TownB_AlertGetItemListItem gagiliObj		= _itemListScrollViewGrid.GetComponentsInChildren<GUI_TownB_AlertGetItemListItem>(true)[0];
				// For example, a row width of 590 gives 600, so the anchors become -305 and 295.
				int gagiliWidth		= gagiliObj.width + 10;

				_itemListViewRevice.width	= gagiliWidth;

				// 親はアンカーが遅れて反映されるので、認識させるためにアンカーを設定する
				_itemListViewRevice.leftAnchor.absolute	= -gagiliWidth / 2 - 5;
				_itemListViewRevice.rightAnchor.absolute	= gagiliWidth / 2 - 5;

				// After resizing, the grid is laid out again and the scroll view is moved back to
				// its start.
				_itemListScrollViewGrid.Reposition();
				_itemListScrollView.ResetPosition();

				IEnumerator coroutine	= null;
				coroutine	= deleteAnchorCoroutine(() => StopCoroutine(coroutine));
				StartCoroutine(coroutine);
			}
		};
	}

	// ------------------------------------------------------------------------

	void reset()
	{
		_closeCallback = null;
		_itemView_viewType	= Share.RECEIVED_ITEM_VIEW_TYPE.NONE;
		// Returning to none re-enables count-label placement in updateView for the next
		// non-resource show.
		_itemIconType		= ItemIconType.none;

		_itemScrollBar.gameObject.SetActive(false);
		_itemListScrollViewScrollBar.gameObject.SetActive(false);

		_itemNumLabel.gameObject.SetActive(false);

		if(_currentView != null)
		{
			_currentView.gameObject.SetActive(false);
		}
	}
	
	void updateView(string _info, string _itemName, int _count, string _unit, LayoutInfo _layout, GameObject _itemView, int _labelWindowW, ref int _windowHeight)
	{
		titleText		= _info;

		// A count of 0 or 1 counts as single: no count label, the view centred at x 0, and for
		// NONE no count in the text.
		bool isCount		= _count > 1;
		if(_itemIconType == ItemIconType.none)
		{
			_itemNumLabel.gameObject.SetActive(isCount);

			Vector3 pos		= _itemView.transform.localPosition;

			if(isCount)
			{
				_itemNumLabel.text			= string.Format("× {0}", _count);

				_itemView.transform.localPosition		= new Vector3(_layout.viewXOfMultiple, pos.y, pos.z);

				Vector3 pos2				= _itemNumLabel.transform.localPosition;
				_itemNumLabel.transform.localPosition	= new Vector3(_layout.numLabelX, pos2.y, pos2.z);
			}
			else
			{
				_itemView.transform.localPosition		= new Vector3(0, pos.y, pos.z);
			}
		}

		var sb = new StringBuilder();

		if(_itemIconType == ItemIconType.none)
		{
			// View types other than NONE and INBOX append nothing, which leaves the message empty.
			switch(_itemView_viewType)
			{
			case Share.RECEIVED_ITEM_VIEW_TYPE.NONE:
				// The multiple-count form ends with an extra newline, so it adds two line heights
				// against one for the single form.
				if(isCount)	sb.AppendFormat("{0} {1}{2}\nを獲得しました。\n", _itemName, _count, _unit);
				else		sb.AppendFormat("{0}\nを獲得しました。", _itemName);
				break;

			case Share.RECEIVED_ITEM_VIEW_TYPE.INBOX:	// 受信ボックスから詳細描画した場合のみ
				sb.AppendFormat("{0} {1}{2}\nを獲得しました。", _itemName, _count, _unit);
				break;
			}

		}
		else
		{
			string itemInfo		= string.Empty;
			switch(_itemIconType)
			{
			case ItemIconType.jewel:
				itemInfo			= string.Format("{0} {1:#,###0}{2}", _itemName, _count, _unit);	break;

			case ItemIconType.gold:
				// Gold puts the amount before the name with no space, for example 1,000ゴールド.
				itemInfo			= string.Format("{1:#,###0}{0}{2}", _itemName, _count, _unit);	break;

			case ItemIconType.friendPoint:
				itemInfo			= string.Format("{0} {1:#,###0}{2}", _itemName, _count, _unit);	break;
			}

			sb.AppendFormat("{0}\nを獲得しました。", itemInfo);
		}

		string info			= sb.ToString();
		_itemInfo.text		= info;

		// テキストの高さを求める
		int lineNum			= info.Length - info.Replace("\n", string.Empty).Length;
		_windowHeight		+= _itemInfo.fontSize * lineNum;
	}

	/// <summary>
	/// アイテム表示オブジェクト追加
	/// </summary>
	GUI_TownB_ItemInfoViewS addItemInfoView(UnityEngine.GameObject _p, bool _isClear = true)
	{
		// With _isClear left true, the parent's existing children are destroyed before the clone
		// is added.
		if(_isClear)	evrovel.unity.Utils.DestroyAllChildren(_p);

		var obj	= NGUITools.AddChild(_p, _itemInfoView.gameObject);
		return	obj.transform.findComponentInChildren<GUI_TownB_ItemInfoViewS>(false);
	}

	void updateItem(UIWidget _widget, int _itemNoIndex)
	{
		// The info view search includes inactive children, while the label search below skips
		// them.
		var itemInfo	= _widget.transform.findComponentInChildren<GUI_TownB_ItemInfoViewS>(true);
		// _itemNoIndex must be a valid index into _itemView_materialInfos. first is the material
		// and second is the count, so a count of 5 shows ×5個.
		itemInfo.setItemMaterial(_itemView_materialInfos[_itemNoIndex].first, -1, false);

		var wLabel		= _widget.transform.findComponentInChildren<UILabel>(false);
		wLabel.text	= string.Format("×{0}個", _itemView_materialInfos[_itemNoIndex].second);
	}
	
	// ------------------------------------------------------------------------
	// ボタン操作
	// ------------------------------------------------------------------------

	void _OnClickedCloseBt(GameObject _go)
	{
		hide();
	}

	// ------------------------------------------------------------------------

	void m_OnUpdateWidgetsEvt (int _startIndex, UIWidget[] _widgets)
	{
		// Same per-widget refresh as the updateWidgetsEvt handler registered in observeEvt.
		for(int i = 0; i < _widgets.Length; i++)
		{
			UIWidget w = _widgets[i];

			int fixedIdx = i + _startIndex; // 補正したインデックスを求める

			updateItem(w, fixedIdx);
		}
	}
	
	// ------------------------------------------------------------------------

	void m_OnShowEvt()
	{
		// Same resize, reposition and anchor-detach steps as the onShow handler registered in
		// observeEvt.
		if(_itemView_viewType == Share.RECEIVED_ITEM_VIEW_TYPE.CAMPAIGN
			|| _itemView_viewType == Share.RECEIVED_ITEM_VIEW_TYPE.GACHA)
		{
			GUI_TownB_AlertGetItemListItem gagiliObj		= _itemListScrollViewGrid.GetComponentsInChildren<GUI_TownB_AlertGetItemListItem>(true)[0];
			int gagiliWidth		= gagiliObj.width + 10;

			_itemListViewRevice.width	= gagiliWidth;

			// 親はアンカーが遅れて反映されるので、認識させるためにアンカーを設定する
			_itemListViewRevice.leftAnchor.absolute	= -gagiliWidth / 2 - 5;
			_itemListViewRevice.rightAnchor.absolute	= gagiliWidth / 2 - 5;

			_itemListScrollViewGrid.Reposition();
			_itemListScrollView.ResetPosition();

			IEnumerator coroutine	= null;
			coroutine	= deleteAnchorCoroutine(() => StopCoroutine(coroutine));
			StartCoroutine(coroutine);
		}
	}
}
