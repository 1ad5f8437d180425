/*
 * Drives a town screen's troop list, which serves as a plain roster or as a picker for parties,
 * defense walls, power-up, evolution, combining, equipping and selling. A public show* method sets
 * listType_ and opens the screen. The base class's prepare, showing and onShow then rebuild
 * troops_ from the troop DB, create the matching IGUI_TownB_TroopsListView and sort the array. The
 * ring scroll view's events feed slices of troops_ to that list view and route taps to
 * selectTroops. A stack of HistoryData saves list type, sort and scroll when another screen is
 * opened, and OnEnable restores them. Selling goes through the nested ConfirmSell dialog and then
 * an async server call.
 */
using evrovel.unity.linq;
using Share;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
public partial class GUI_TownB_TroopsList : GUI_TownB_Contents
{
	/// <summary>
	/// Records which slot of a party is being filled: the party info plus the slot index.
	/// </summary>
	public class SelectPartyInfo
	{
		private TroopsPartyInformation pInfo;
		private int pos;

		public TroopsPartyInformation pInfo_
		{
			get
			{
				return pInfo;
			}
			private set
			{
				pInfo = value;
			}
		}

		public int pos_
		{
			get
			{
				return pos;
			}
			set
			{
				pos = value;
			}
		}

		/// <summary>
		/// Slot index 0 counts as the reserve slot. showing hides the remove ("order") button for
		/// it.
		/// </summary>
		public bool isReserve
		{
			get
			{
				return pos_ == 0;
			}
		}

		public void set(TroopsPartyInformation pInfo, int pos)
		{
			pInfo_ = pInfo;
			pos_ = pos;
		}

		/// <summary>
		/// Reads the uid currently in the chosen slot, so showing can scroll the list to that
		/// troop.
		/// </summary>
		public int selectingUid()
		{
			return pInfo_.GetTroopsUid(pos_);
		}
	}

	/// <summary>
	/// Records which wall slot of the defense setup is being filled: the defense info, the wall id
	/// and the slot index.
	/// </summary>
	public class SelectDefenseInfo
	{
		private DefenseInformation defense;
		private int id;
		private int pos;

		public DefenseInformation defenseInfo_
		{
			get
			{
				return defense;
			}
			private set
			{
				defense = value;
			}
		}

		public int castleWallId
		{
			get
			{
				return id;
			}
			private set
			{
				id = value;
			}
		}

		public int pos_
		{
			get
			{
				return pos;
			}
			private set
			{
				pos = value;
			}
		}

		/// <summary>
		/// Looked up again on every read, so it reflects the defense info's current wall data
		/// rather than a copy taken in set.
		/// </summary>
		public CastleWallInformation castleWallInfo_
		{
			get
			{
				return defenseInfo_.GetCastelWallInfo(castleWallId);
			}
		}

		public void set(DefenseInformation defense, int id, int pos)
		{
			defenseInfo_ = defense;
			castleWallId = id;
			pos_ = pos;
		}

		public int selectingUid()
		{
			return castleWallInfo_.GetTroopsUid(pos_);
		}
	}

	/// <summary>
	/// One saved list state. pushState creates it, OnEnable restores sort and scroll from it, and
	/// prepare reads its list type when the screen is popped back.
	/// </summary>
	private class HistoryData
	{
		private ListType listType;
		private int sortType;
		private float scrollViewY;

		public ListType listType_
		{
			get
			{
				return listType;
			}
			private set
			{
				listType = value;
			}
		}

		public int sortType_
		{
			get
			{
				return sortType;
			}
			private set
			{
				sortType = value;
			}
		}

		public float scrollViewY_
		{
			get
			{
				return scrollViewY;
			}
			private set
			{
				scrollViewY = value;
			}
		}

		public HistoryData(ListType listType, int sortType, float scrollViewY)
		{
			listType_ = listType;
			sortType_ = sortType;
			scrollViewY_ = scrollViewY;
		}
	}

	public enum ListType
	{
		view,
		partySelect,
		defenseSelect,
		powerUpSrcSelect,
		evolutionSrcSelect,
		combineSelect,
		equipSelect,
		cashOutSelect
	}

	[Serializable]
	private partial class ConfirmSell
	{
		/// <summary>
		/// Not read anywhere. setupView uses the literal 550 as the same base view height.
		/// </summary>
		private const int fixedHeight = 550;

		[SerializeField]
		public int viewMergin = 3;

		[SerializeField]
		private GameObject mainPanelConfirmationOfSale;

		[SerializeField]
		private UISprite viewBackground;

		[SerializeField]
		private UIWidget view;

		[SerializeField]
		private UIWidget viewTache;

		[SerializeField]
		private UILabel text;

		[SerializeField]
		private GUI_TownB_SmallUnitView smallUnitView;

		[SerializeField]
		private UIButton cancel;

		[SerializeField]
		private UIButton forward;

		[SerializeField]
		private UIButton close;

		private GUI_TownB_SmallUnitView[] smallUnitViews;

		private bool haveOverStarRare;

		private bool useOverStarRareWeapon;

		private int sellGold;

		/// <summary>
		/// Captured in init so the background tint applied during the gold-overflow confirm can be
		/// undone.
		/// </summary>
		private Color defaultViewBackGroundColor;

		public UIButton close_
		{
			get
			{
				return close;
			}
		}

		public UISprite viewBackground_
		{
			get
			{
				return viewBackground;
			}
		}

		public Color viewBackGroundColor_
		{
			set
			{
				viewBackground_.color = value;
			}
		}

		public Color defaultViewBackGroundColor_
		{
			get
			{
				return defaultViewBackGroundColor;
			}
			private set
			{
				defaultViewBackGroundColor = value;
			}
		}

		/// <summary>
		/// Must run before the dialog is first shown, so that the default color is captured and the
		/// button handlers exist. Start calls it. The forward and cancel buttons only hide the
		/// dialog, while the close button's sell handler is wired by the outer class.
		/// </summary>
		public void init()
		{
			defaultViewBackGroundColor_ = viewBackground_.color;
			UIEventListener.Get(forward.gameObject).onClick += delegate
			{
				hide();
			};
			UIEventListener.Get(cancel.gameObject).onClick += delegate
			{
				hide();
			};
			UISprite closeSprite = close.GetComponent<UISprite>();
			UISprite cancelSprite = cancel.GetComponent<UISprite>();
			GUI_TownB_ShowBounding component = view.GetComponent<GUI_TownB_ShowBounding>();
			// After the bounce animation, each alpha is nudged down by 0.01 and set back. The
			// value ends unchanged, but each setter receives a different value in between.
			component.onComplete += delegate
			{
				float alpha = view.alpha;
				view.alpha = alpha - 0.01f;
				view.alpha = alpha;
				alpha = closeSprite.alpha;
				closeSprite.alpha = alpha - 0.01f;
				closeSprite.alpha = alpha;
				alpha = cancelSprite.alpha;
				cancelSprite.alpha = alpha - 0.01f;
				cancelSprite.alpha = alpha;
			};
		}

		public void show(bool is_show = true)
		{
			mainPanelConfirmationOfSale.gameObject.SetActive(is_show);
		}

		public void hide()
		{
			show(false);
		}

		/// <summary>
		/// Lays out one small view per troop, fills each, and raises the rarity flags that
		/// updateMsg reads. Rarity 2 or higher on a troop or on its town weapon counts as a rare
		/// item. The flags are reset first, so a previous selling session does not leak into this
		/// one.
		/// </summary>
		public void setupView(TroopsData[] troopsDatas, int sellGold)
		{
			this.sellGold = sellGold;
			int num = troopsDatas.Length;
			setupView(num);
			haveOverStarRare = false;
			useOverStarRareWeapon = false;
			for (int i = 0; i < num; i++)
			{
				TroopsData troopsData = troopsDatas[i];
				smallUnitViews[i].setData(troopsData);
				if (2 <= (int)troopsData.TroopsParam.Rarity)
				{
					haveOverStarRare = true;
				}
				WeaponParameterInformation weapon = troopsData.TownWeaponParam;
				if (weapon != null && 2 <= (int)weapon.rarity)
				{
					useOverStarRareWeapon = true;
				}
			}
			updateMsg();
			show();
		}

		/// <summary>
		/// Builds the message in three parts: the gold amount, one warning line chosen by which
		/// rarity flags are set, and the final question. The format groups thousands, so 12345 gold
		/// prints as "12,345".
		/// </summary>
		public void updateMsg()
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.AppendFormat("{0:#,###0}ゴールドで\n武将を売却します。\n", sellGold);
			if (haveOverStarRare && useOverStarRareWeapon)
			{
				stringBuilder.AppendLine("★３以上のレア武将、レア武具が含まれていますが");
			}
			else if (haveOverStarRare)
			{
				stringBuilder.AppendLine("★３以上のレア武将が含まれていますが");
			}
			else if (useOverStarRareWeapon)
			{
				stringBuilder.AppendLine("★３以上のレア武具が含まれていますが");
			}
			stringBuilder.Append("本当によろしいですか？");
			text.text = stringBuilder.ToString();
		}

		/// <summary>
		/// Destroys the previous children, then clones the prefab count times into a grid of five
		/// columns, centered horizontally. Each item's x is column*(width+margin) minus
		/// (usedColumns-1)*(width/2+margin/2), using integer halves. With width 100 and margin 3,
		/// count 3 gives offsets -101, 2 and 105. Up to five items stay on one row at the prefab's
		/// y. Past five, y starts at height/2+margin and each row steps down by height+margin. The
		/// view then grows by one item height.
		/// </summary>
		public void setupView(int count)
		{
			evrovel.unity.Utils.DestroyAllChildren(viewTache);
			smallUnitViews = new GUI_TownB_SmallUnitView[count];
			UISprite component = smallUnitView.GetComponent<UISprite>();
			int columns = 5;
			for (int i = 0; i < count; i++)
			{
				GUI_TownB_SmallUnitView unitView = NGUITools.AddChild(viewTache.gameObject, smallUnitView.gameObject).GetComponent<GUI_TownB_SmallUnitView>();
				unitView.name = smallUnitView.name + (i + 1).ToString();
				Transform transform = unitView.transform;
				Vector3 localPosition = transform.localPosition;
				int column = i % columns;
				localPosition.x += (float)((component.width + viewMergin) * column);
				int usedColumns = Mathf.Min(count, columns);
				localPosition.x -= (float)((usedColumns - 1) * (component.width / 2 + viewMergin / 2));
				int row;
				if (count <= columns)
				{
					row = 0;
				}
				else
				{
					row = i / columns;
				}
				if (columns < count)
				{
					localPosition.y = (float)(component.height / 2 + viewMergin);
				}
				localPosition.y -= (float)(row * (component.height + viewMergin));
				transform.localPosition = localPosition;
				smallUnitViews[i] = unitView;
			}
			if (count <= columns)
			{
				viewTache.pivot = UIWidget.Pivot.Center;
				view.height = 550;
			}
			else
			{
				viewTache.pivot = UIWidget.Pivot.Bottom;
				view.height = 550 + component.height;
			}
		}
	}

	[SerializeField]
	private UIButtonScale scaleButtonOrder;

	[SerializeField]
	private kgRingScrollView scrollView;

	[SerializeField]
	private ConfirmSell viewConfirmSell;

	/// <summary>
	/// Both selection records are reused across openings; the showSelect* methods overwrite them
	/// before the list opens.
	/// </summary>
	private SelectPartyInfo selectParty = new SelectPartyInfo();

	private SelectDefenseInfo selectDefense = new SelectDefenseInfo();

	/// <summary>
	/// Saved states, pushed before navigating away (long press, combine entry, party cost-over) and
	/// popped in OnEnable when the top entry's list type matches the current one.
	/// </summary>
	private Stack<HistoryData> listStates = new Stack<HistoryData>();

	private TroopsData baseTroops;

	private TroopsData targetTroops;

	private IGUI_TownB_TroopsListView listView;

	private ListType listType;

	private int numTroops;

	private int selectSortType;

	/// <summary>
	/// Recreated for each cash-out showing. The sell list view and the side sell panel read this
	/// same list instance.
	/// </summary>
	private List<TroopsData> sellTroopsList;

	/// <summary>
	/// Set by prepare when an evolution screen must be rebuilt. OnEnable consumes it by calling
	/// showing again.
	/// </summary>
	private bool checkStatusBarFlag;

	private TroopsData[] troops = null;

	private string currentCursor;

	/// <summary>
	/// The remove button is optional. Reads give false and writes are ignored when it is not
	/// assigned.
	/// </summary>
	public bool showOrder
	{
		get
		{
			if (scaleButtonOrder == null)
			{
				return false;
			}
			return scaleButtonOrder.gameObject.activeSelf;
		}
		set
		{
			if (!(scaleButtonOrder == null))
			{
				scaleButtonOrder.gameObject.SetActive(value);
			}
		}
	}

	/// <summary>
	/// Setting the type also sets the title and cursor key. Any value not listed falls back to the
	/// roster title, as view does.
	/// </summary>
	public ListType listType_
	{
		get
		{
			return listType;
		}
		set
		{
			listType = value;
			switch (listType)
			{
			case ListType.view:
			default:
				base.title = "武将一覧";
				currentCursor = "troopsView";
				break;
			case ListType.partySelect:
				base.title = "武将選択";
				currentCursor = "partySelect";
				break;
			case ListType.defenseSelect:
				base.title = "武将選択";
				currentCursor = "defenseSelect";
				break;
			case ListType.powerUpSrcSelect:
				base.title = "強化武将選択";
				currentCursor = "powerUpSrcSelect";
				break;
			case ListType.evolutionSrcSelect:
				base.title = "進化武将選択";
				currentCursor = "evolutionSrcSelect";
				break;
			case ListType.combineSelect:
				base.title = "合成武将選択";
				currentCursor = "combineSelect";
				break;
			case ListType.equipSelect:
				base.title = "装備する武将選択";
				currentCursor = "equipSrcSelect";
				break;
			case ListType.cashOutSelect:
				base.title = "武将売却";
				currentCursor = "sellTroops";
				break;
			}
		}
	}

	/// <summary>
	/// Each assignment also pushes the count and the player's max_troops to the side store panel.
	/// </summary>
	private int numTroops_
	{
		get
		{
			return numTroops;
		}
		set
		{
			numTroops = value;
			SharePlayerData playerData_ = SharePlayerDB.instance.GetPlayerData();
			side.StoreInfo.@set("所持数", numTroops, playerData_.max_troops);
		}
	}

	public TroopsData[] troops_
	{
		get
		{
			return troops;
		}
		private set
		{
			troops = value;
		}
	}

	public void showView()
	{
		listType_ = ListType.view;
		controller.Open(GUIEnum.MainContents.TroopsList);
	}

	public void showSelectParty(TroopsPartyInformation pInfo, int pos)
	{
		selectParty.set(pInfo, pos);
		listType_ = ListType.partySelect;
		controller.Open(GUIEnum.MainContents.TroopsList);
	}

	public void showSelectDefense(int id, int pos)
	{
		DefenseInformation defenseInfo = ShareDefenseDB.ins.GetDefenseInfo();
		selectDefense.set(defenseInfo, id, pos);
		listType_ = ListType.defenseSelect;
		controller.Open(GUIEnum.MainContents.TroopsList);
	}

	/// <summary>
	/// Pushes a state only when the stack is empty, so re-entering the combine screen does not
	/// stack duplicate entries.
	/// </summary>
	public void showSelectCombine(TroopsData myself, TroopsData target)
	{
		if (listStates.Count == 0)
		{
			pushState();
		}
		targetTroops = target;
		baseTroops = myself;
		listType_ = ListType.combineSelect;
		controller.Open(GUIEnum.MainContents.TroopsList);
	}

	public void showEquipmentSelect()
	{
		listType_ = ListType.equipSelect;
		controller.Open(GUIEnum.MainContents.TroopsList);
	}

	public void showSelectCashOut()
	{
		listType_ = ListType.cashOutSelect;
		controller.Open(GUIEnum.MainContents.TroopsList);
	}

	public void pushState()
	{
		// Stores the scroll view's _scrollBarSize as the position that OnEnable and sellProc later
		// pass to updatePosition.
		HistoryData item = new HistoryData(listType_, selectSortType, scrollView._scrollBarSize);
		listStates.Push(item);
	}

	public override void setupLayout(GUI_TownB_ContentsLayout layout, UIPanel parentPanel)
	{
		base.panel.leftAnchor.target = layout.middleTransform;
		base.panel.rightAnchor.target = layout.middleTransform;
		base.panel.topAnchor.target = layout.middleTransform;
		UISprite component = scaleButtonOrder.GetComponent<UISprite>();
		component.leftAnchor.target = layout.footerTransform;
		component.rightAnchor.target = layout.footerTransform;
	}

	private void Awake()
	{
		observeEvt();
	}

	/// <summary>
	/// Waits three frames before reading the layout's middle height, giving the layout time to
	/// settle. The panel is scaled vertically only, by middle height over panel height; for
	/// example, 900 over 1000 gives 0.9, and that scale is also passed to the scroll widgets. After
	/// one more frame the scroll panel's anchors are cleared so the anchors no longer reposition
	/// it.
	/// </summary>
	private IEnumerator Start()
	{
		viewConfirmSell.init();
		yield return null;
		yield return null;
		yield return null;
		int h = controller.layout.middle.height;
		float scale = (float)h / (float)panel.height;
		panel.transform.localScale = new Vector3(1f, scale, 1f);
		scrollView.wigetsScale = new Vector3(scale, scale, 1f);
		yield return null;
		UIPanel component = scrollView.GetComponent<UIPanel>();
		component.leftAnchor.target = null;
		component.rightAnchor.target = null;
		component.bottomAnchor.target = null;
		component.topAnchor.target = null;
	}

	/// <summary>
	/// Shows the side panels that fit the current list type, then restores a saved state if the
	/// stack's top matches this list type. The restore calls showing itself, because sort order and
	/// scroll position must be applied to a rebuilt list.
	/// </summary>
	private void OnEnable()
	{
		side.StoreInfo.show(true);
		side.SortInfo.show(true);
		side.SortInfo.onSelected += onSelected;
		// Party, defense, power-up and evolution selection, plus combine, equip and cash-out, each
		// pick their own side panels. OnDisable undoes the Y offsets set here.
		switch (listType_)
		{
		case ListType.partySelect:
			side.PartyCostInfo.show(true);
			break;
		case ListType.defenseSelect:
			side.setY(side.WallCostInfo, 200f);
			side.WallCostInfo.show(true);
			break;
		case ListType.powerUpSrcSelect:
		case ListType.evolutionSrcSelect:
		case ListType.combineSelect:
			side.PlayerDataInfo.showItems(GUI_TownB_SidePlayerDataInfo.DataType.gold);
			side.setY(side.PlayerDataInfo, 95f);
			break;
		case ListType.equipSelect:
			side.PlayerDataInfo.showItems(GUI_TownB_SidePlayerDataInfo.DataType.jewelAndGold);
			side.setY(side.PlayerDataInfo, 95f);
			break;
		case ListType.cashOutSelect:
			side.PlayerDataInfo.showItems(GUI_TownB_SidePlayerDataInfo.DataType.jewelAndGold);
			side.SellInfo.show("武将売却内容");
			side.setY(side.PlayerDataInfo, 95f);
			break;
		}
		if (listType_ == ListType.combineSelect)
		{
			side.CombineInfo.combineInfo = baseTroops;
			side.CombineInfo.show(true);
		}
		if (0 < listStates.Count && listType_ == listStates.Peek().listType_)
		{
			HistoryData historyData = listStates.Pop();
			selectSortType = historyData.sortType_;
			showing();
			scrollView.updatePosition(historyData.scrollViewY_);
		}
		if (checkStatusBarFlag)
		{
			checkStatusBarFlag = false;
			showing();
		}
	}

	/// <summary>
	/// Unsubscribes the same handler OnEnable added, so enabling the screen repeatedly does not
	/// stack sort callbacks.
	/// </summary>
	private void OnDisable()
	{
		side.restoreY(side.WallCostInfo);
		side.restoreY(side.PlayerDataInfo);
		side.hide();
		side.SortInfo.onSelected -= onSelected;
	}

	private void onSelected(int nextType)
	{
		selectSortType = nextType;
		sort();
	}

	/// <summary>
	/// Maps one sort type to a key selector and a direction. Rarity, level, cost, attack, sortie
	/// gauge and acquisition date sort ascending. Element, unit, both skill types and troop type
	/// sort descending. An unlisted type leaves the selector null.
	/// </summary>
	private ShareUtils.OrderInfo<TroopsData> orderInfo(SORT_TROOPS_TYPE type)
	{
		Func<TroopsData, object> f = null;
		bool ascending = true;
		switch (type)
		{
		case SORT_TROOPS_TYPE.RARITY:
			f = ((TroopsData _) => _.TroopsParam.Rarity);
			break;
		case SORT_TROOPS_TYPE.ELEMENT:
			f = ((TroopsData _) => OrderVal.ToInt(_.TroopsParam.Element));
			ascending = false;
			break;
		case SORT_TROOPS_TYPE.UNIT:
			f = ((TroopsData _) => OrderVal.ToInt(_.TroopsParam.UnitType));
			ascending = false;
			break;
		case SORT_TROOPS_TYPE.LEVEL:
			f = ((TroopsData _) => _.Level);
			break;
		case SORT_TROOPS_TYPE.COST:
			f = ((TroopsData _) => _.TroopsParam.LeaderPoint);
			break;
		case SORT_TROOPS_TYPE.ATTACK:
			f = ((TroopsData _) => _.AttackWithWeapon);
			break;
		case SORT_TROOPS_TYPE.SORTIE_GAUGE:
			f = ((TroopsData _) => _.TownSortieGauge);
			break;
		case SORT_TROOPS_TYPE.AVAILABILITY:
			f = ((TroopsData _) => _.AcquisitionDate);
			break;
		case SORT_TROOPS_TYPE.OFFENSE_SKILL:
			f = delegate (TroopsData col_)
			{
				TroopsInformation enhanced_troop_info_ = col_.TroopsInfo;
				return enhanced_troop_info_.OffenseSkillNo;
			};
			ascending = false;
			break;
		case SORT_TROOPS_TYPE.DEFENSE_SKILL:
			f = delegate (TroopsData col_)
			{
				TroopsInformation enhanced_troop_info_ = col_.TroopsInfo;
				return enhanced_troop_info_.DefenseSkillNo;
			};
			ascending = false;
			break;
		case SORT_TROOPS_TYPE.TROOPS_TYPE:
			f = ((TroopsData _) => _.TroopsInfo.DetailInfo.TroopsType);
			ascending = false;
			break;
		}
		return new ShareUtils.OrderInfo<TroopsData>(f, ascending);
	}

	private ShareUtils.OrderInfo<TroopsData>[] orders(IEnumerable<SORT_TROOPS_TYPE> list)
	{
		return list.Select((SORT_TROOPS_TYPE _) => orderInfo(_)).ToArray();
	}

	/// <summary>
	/// Moves the chosen sort type to the front and keeps the rest in their original order as
	/// tie-breakers. For example, with types [A, B, C] and selectSortType 2, the order becomes [C,
	/// A, B]. showing passes false because it refreshes the scroll view by other means.
	/// </summary>
	private void sort(bool updateScrollView = true)
	{
		if (listView == null)
		{
			return;
		}
		SORT_TROOPS_TYPE[] sortTypeArray = listView.sortTypes;
		List<SORT_TROOPS_TYPE> list = sortTypeArray.Select((SORT_TROOPS_TYPE _) => _).ToList();
		SORT_TROOPS_TYPE item = list[selectSortType];
		list.RemoveAt(selectSortType);
		list.Insert(0, item);
		troops_ = ShareUtils.OrdersBy(troops_, orders(list)).ToArray();
		if (updateScrollView)
		{
			scrollView.notifyUpdate();
		}
	}

	/// <summary>
	/// A null troop means "remove from slot" and always passes. Otherwise the troop's visible
	/// widget is found by its index in troops_ and the list view validates it. A failure without a
	/// message is rejected silently; a failure with a message shows an alert above other panels
	/// first.
	/// </summary>
	private bool checkSelectedTroops(TroopsData selectTroops)
	{
		if (selectTroops == null)
		{
			return true;
		}
		int index = Array.IndexOf(troops_, selectTroops);
		GUI_TownB_UnitSimpleView component = scrollView.getWidgetByItemIndex(index).GetComponent<GUI_TownB_UnitSimpleView>();
		string alertMessage = string.Empty;
		string alertDetail = string.Empty;
		if (!listView.checkSelectTroops(component, out alertMessage, out alertDetail))
		{
			if (string.IsNullOrEmpty(alertMessage))
			{
				return false;
			}
			GUI_TownB_AlertBasic alertWindow = GUI_TownB_AlertWindowEx.Instance.contents.alertBasic;
			alertWindow.thisWindow.panelDepth = 1000;
			alertWindow.show(alertMessage, alertDetail, null);
			return false;
		}
		return true;
	}

	private string sortName(SORT_TROOPS_TYPE sortType)
	{
		switch (sortType)
		{
		case SORT_TROOPS_TYPE.RARITY:
			return "レア度";
		case SORT_TROOPS_TYPE.ELEMENT:
			return "属性";
		case SORT_TROOPS_TYPE.UNIT:
			return "兵種";
		case SORT_TROOPS_TYPE.LEVEL:
			return "レベル";
		case SORT_TROOPS_TYPE.COST:
			return "コスト";
		case SORT_TROOPS_TYPE.ATTACK:
			return "攻撃力";
		case SORT_TROOPS_TYPE.SORTIE_GAUGE:
			return "出撃ゲージ量";
		case SORT_TROOPS_TYPE.AVAILABILITY:
			return "入手";
		case SORT_TROOPS_TYPE.OFFENSE_SKILL:
			return "攻撃特性";
		case SORT_TROOPS_TYPE.DEFENSE_SKILL:
			return "防衛特性";
		case SORT_TROOPS_TYPE.TROOPS_TYPE:
			return "タイプ";
		default:
			return string.Empty;
		}
	}

	/// <summary>
	/// When returning to this screen, the list type is taken from the saved top state so OnEnable's
	/// match check can restore it. An evolution screen whose material flag is set clears that flag
	/// and schedules a rebuild via checkStatusBarFlag.
	/// </summary>
	public override void prepare(bool isPop)
	{
		if (isPop && 0 < listStates.Count)
		{
			listType_ = listStates.Peek().listType_;
		}
		if (listType_ == ListType.evolutionSrcSelect && ShareCombine.Instance.materialClass_isSee)
		{
			ShareCombine.Instance.materialClass_isSee = false;
			checkStatusBarFlag = true;
		}
	}

	/// <summary>
	/// Full reset: forgets history, falls back to the first sort type and scrolls to the top.
	/// </summary>
	protected override void reset()
	{
		listStates.Clear();
		selectSortType = 0;
		scrollView.updatePosition(0f);
	}

	protected override void weakDispose()
	{
		listStates.Clear();
		troops_ = null;
	}

	/// <summary>
	/// Rebuilds everything for the current list type. It disposes the old list view, reloads
	/// troops_ from the troop DB and creates the matching list view and side-panel data. It then
	/// clears per-widget selection state on every available widget, sorts, and scrolls to the troop
	/// being replaced or targeted.
	/// </summary>
	protected override void showing()
	{
		if (listView != null)
		{
			listView.Dispose();
			listView = null;
		}
		troops_ = ShareTroopsDB.inst.GetDataSet();
		switch (listType_)
		{
		case ListType.view:
		default:
			listView = new GUI_TownB_TroopsListView(GUIEnum.UnitSimpleViewType.normal);
			break;
		case ListType.partySelect:
		{
			GUI_TownB_SelectPartyTroopsListView partyListView = new GUI_TownB_SelectPartyTroopsListView(selectParty);
			side.PartyCostInfo.@set(selectParty.pInfo_.PartyIndex, partyListView.MaxCost, partyListView.SlotCost);
			listView = partyListView;
			break;
		}
		case ListType.defenseSelect:
		{
			GUI_TownB_SelectDefenseTroopsListView defenseListView = new GUI_TownB_SelectDefenseTroopsListView(selectDefense);
			side.WallCostInfo.updateUi(selectDefense.castleWallId, selectDefense.pos_);
			listView = defenseListView;
			break;
		}
		case ListType.powerUpSrcSelect:
			listView = new GUI_TownB_SelectPowerUpSrcListView(troops_);
			break;
		case ListType.evolutionSrcSelect:
			listView = new GUI_TownB_SelectEvolutionSrcListView(troops_);
			break;
		case ListType.combineSelect:
			listView = new GUI_TownB_SelectCombineTroopsListView(baseTroops);
			// The base troop is removed from the combine list so it cannot be chosen as its own
			// material.
			troops_ = troops_.Where((TroopsData _) => _.Uid != baseTroops.Uid).ToArray();
			break;
		case ListType.equipSelect:
			listView = new GUI_TownB_TroopsListView(GUIEnum.UnitSimpleViewType.withWeapon);
			break;
		case ListType.cashOutSelect:
			sellTroopsList = new List<TroopsData>();
			listView = new GUI_TownB_SelectSellTroopsListView(sellTroopsList);
			side.SellInfo.setSellTroops(null);
			break;
		}
		if (listType_ == ListType.partySelect)
		{
			showOrder = !selectParty.isReserve;
		}
		else if (listType_ == ListType.defenseSelect)
		{
			showOrder = true;
		}
		else
		{
			showOrder = false;
		}
		if (listView == null)
		{
			return;
		}
		string[] array = listView.sortTypes.Select((SORT_TROOPS_TYPE _) => sortName(_)).ToArray();
		side.SortInfo.setSortText(array, selectSortType);
		scrollView.count = troops_.Length;
		int pos;
		GUI_TownB_UnitSimpleView[] widgets;
		scrollView.getAvailableWidget(out pos, out widgets);
		for (int i = 0; i < widgets.Length; i++)
		{
			widgets[i].spaceNum = 0;
			widgets[i].selectError = SELECT_ERROR.NONE;
			widgets[i].hideInfoLabel();
			widgets[i].removeButtionComponent();
			widgets[i].selected = false;
			widgets[i].isSelectedSoundPlay = false;
		}
		sort(false);
		switch (listType_)
		{
		case ListType.partySelect:
			adjustScrollPos(selectParty.selectingUid());
			break;
		case ListType.defenseSelect:
			adjustScrollPos(selectDefense.selectingUid());
			break;
		case ListType.combineSelect:
		{
			// Without a target, uid 0 is searched. If no troop is found, the previous scroll value
			// is reapplied before refreshing.
			int num = 0;
			if (targetTroops != null)
			{
				num = targetTroops.Uid;
			}
			if (!adjustScrollPos(num))
			{
				scrollView.updatePosition(scrollView._scrollBarSize);
			}
			scrollView.refresh();
			break;
		}
		}
	}

	/// <summary>
	/// Runs after showing. It publishes the troop count and triggers the scroll view update that
	/// draws the sorted data. For evolution, cost-over alerts follow when CheckCostOver reports a
	/// nonzero flag set.
	/// </summary>
	public override void onShow()
	{
		numTroops_ = troops_.Length;
		if (listType_ == ListType.cashOutSelect)
		{
			UIEventListener.Get(side.SellInfo.shortButton.gameObject).onClick += delegate
			{
				side.SellInfo.setSellTroops(null);
				sellTroopsList.Clear();
				scrollView.notifyUpdate();
			};
			UIEventListener.Get(side.SellInfo.sellButton.gameObject).onClick += delegate
			{
				viewConfirmSell.setupView(sellTroopsList.ToArray(), side.SellInfo.idPrice);
			};
		}
		scrollView.notifyUpdate();
		if (listType_ == ListType.evolutionSrcSelect)
		{
			int pos;
			EDIT_TYPE editType = ShareCombine.Instance.CheckCostOver(out pos);
			if (editType != 0)
			{
				showCostOverAlert(pos, editType);
			}
		}
	}

	/// <summary>
	/// Scrolls to a position three lines of items before the troop's index. For example, index 20
	/// with 4 items per line scrolls to 8. It returns false when the uid is not in troops_.
	/// </summary>
	private bool adjustScrollPos(int uid)
	{
		int num = troops_.kgIndexOf((TroopsData _) => _.Uid == uid);
		if (0 <= num)
		{
			scrollView.updatePosition(num - scrollView.maxPerLineOnX * 3);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Wired once from Awake. The scroll view reports visible widgets, long presses and taps, and
	/// this code maps each one back into troops_ by index.
	/// </summary>
	private void observeEvt()
	{
		scrollView.updateWidgetsEvt += delegate(int start, UIWidget[] widgets)
		{
			if (listView != null && troops_ != null)
			{
				// start is the first visible item index. The slice length matches the widget
				// count, and Take shortens it near the end of the array.
				TroopsData[] tp = troops_.Skip(start).Take(widgets.Length).ToArray();
				UIWidget[] source = widgets;
				listView.updateUi(selectSortType, tp, source.Select((UIWidget _) => _.GetComponent<GUI_TownB_UnitSimpleView>()).ToArray());
			}
		};
		scrollView.onLongPressEvt += delegate(int index, UIWidget simpleUnitWidget)
		{
			TroopsData troops = troops_[index];
			controller.fade.fadeoutEvtAtOnce += delegate
			{
				GUI_TownB_UnitSimpleView component = simpleUnitWidget.GetComponent<GUI_TownB_UnitSimpleView>();
				component.isSelectedSoundPlay = false;
			};
			// Opening the status screen saves the list state so the return restores scroll and
			// sort, except during cash-out, where the selection is kept in sellTroopsList.
			if (listType_ != ListType.cashOutSelect)
			{
				pushState();
			}
			bool showButtons = true;
			if (listType_ == ListType.cashOutSelect)
			{
				// Status buttons are hidden for troops already in the sell list or in the combine
				// material list.
				showButtons = !sellTroopsList.Any((TroopsData _) => _.Uid == troops.Uid);
			}
			else if (listType_ == ListType.combineSelect)
			{
				List<TroopsData> materialTroopsList_ = ShareCombine.Instance.combinedTroopsLst;
				showButtons = !materialTroopsList_.Any((TroopsData _) => _.Uid == troops.Uid);
			}
			ShareAction.Instance.GameAction(Share.ACTION.LONG_PRESS, null);
			controller.getContents<GUI_TownB_TroopsStatus>().Show(troops, showButtons);
		};
		scrollView.onClickEvt += delegate(int index, UIWidget target)
		{
			// Taps do nothing in the plain roster view; every other type goes through
			// selectTroops.
			if (listType_ != ListType.view)
			{
				ShareAction.Instance.GameAction(Share.ACTION.SELECT, null);
				selectTroops(troops_[index], target.GetComponent<GUI_TownB_UnitSimpleView>());
			}
		};
		UIEventListener.Get(scaleButtonOrder.gameObject).onClick += delegate
		{
			ShareAction.Instance.GameAction(Share.ACTION.REMOVE, null);
			selectTroops(null, null);
		};
		// The confirm dialog's close button performs the sale. If price plus current gold would
		// exceed 999999999, a second confirmation appears first. The dialog background is tinted
		// meanwhile, and every exit path restores the default color.
		UIEventListener.Get(viewConfirmSell.close_.gameObject).onClick += delegate
		{
			SharePlayerData playerData = SharePlayerDB.instance.GetPlayerData();
			if (999999999 < side.SellInfo.idPrice + playerData.gold)
			{
				ShareAction.Instance.GameAction(Share.ACTION.TAP, null);
				viewConfirmSell.viewBackGroundColor_ = new Color32(0, 0, 0, 1);
				System.Action restoreColor = delegate
				{
					viewConfirmSell.viewBackGroundColor_ = viewConfirmSell.defaultViewBackGroundColor_;
				};
				GUI_TownB_AlertConfirmBasic confirmWindow = GUI_TownB_AlertWindowEx.Instance.contents.alertConfirmBasic;
				confirmWindow.thisWindow.onClose += restoreColor;
				confirmWindow.thisWindow.panelDepth = controller.fade.depth - 1;
				confirmWindow.showGoldOverConfirmWhenSell(delegate
				{
					sellProc();
					restoreColor();
				}, delegate
				{
					restoreColor();
				});
			}
			else
			{
				sellProc();
			}
		};
		UIEventListener.Get(viewConfirmSell.viewBackground_.gameObject).onClick += delegate
		{
			ShareAction.Instance.GameAction(Share.ACTION.CLOSE, null);
			viewConfirmSell.hide();
		};
	}

	/// <summary>
	/// Party, defense, power-up and evolution selections are validated by checkSelectedTroops.
	/// Party and defense then hand the troop back to their edit screen and go back. Combine, equip
	/// and cash-out only check the tapped widget's selectError, so they must receive a non-null
	/// widget.
	/// </summary>
	public void selectTroops(TroopsData selectTroops, GUI_TownB_UnitSimpleView targetBtn)
	{
		switch (listType_)
		{
		case ListType.partySelect:
			if (checkSelectedTroops(selectTroops))
			{
				controller.getContents<GUI_TownB_EditParty>().exchangeTroops(selectTroops);
				controller.Back(false);
			}
			break;
		case ListType.defenseSelect:
			if (checkSelectedTroops(selectTroops))
			{
				controller.getContents<GUI_TownB_EditDefense>().exchangeTroops(selectTroops);
				controller.Back(false);
			}
			break;
		case ListType.powerUpSrcSelect:
			if (checkSelectedTroops(selectTroops))
			{
				GUI_TownB_ConfirmTroopsCombine confirmCombine = controller.getContents<GUI_TownB_ConfirmTroopsCombine>();
				confirmCombine.show(selectTroops);
			}
			break;
		case ListType.evolutionSrcSelect:
			if (checkSelectedTroops(selectTroops))
			{
				GUI_TownB_ConfirmTroopsEvolutionMaterial confirmEvolution = controller.getContents<GUI_TownB_ConfirmTroopsEvolutionMaterial>();
				confirmEvolution.show(selectTroops);
			}
			break;
		case ListType.combineSelect:
			if (targetBtn.selectError == SELECT_ERROR.NONE)
			{
				GUI_TownB_SelectCombineTroopsListView combineListView = listView as GUI_TownB_SelectCombineTroopsListView;
				combineListView.selectTroopsUid(selectTroops, targetBtn);
				side.CombineInfo.refresh();
			}
			break;
		case ListType.equipSelect:
			if (targetBtn.selectError == SELECT_ERROR.NONE)
			{
				controller.getContents<GUI_TownB_EquipmentWeapon>().show(selectTroops);
			}
			break;
		case ListType.cashOutSelect:
			if (targetBtn.selectError == SELECT_ERROR.NONE)
			{
				GUI_TownB_SelectSellTroopsListView sellListView = listView as GUI_TownB_SelectSellTroopsListView;
				sellListView.selectTroops(selectTroops, targetBtn);
				// The side sell panel gets a fresh array copy after each toggle, so later changes
				// to sellTroopsList do not reach it until the next call.
				side.SellInfo.setSellTroops(sellTroopsList.ToArray());
			}
			break;
		}
	}

	/// <summary>
	/// Marks server communication as active until the callback arrives. Any nonzero code from
	/// either field shows a common server error. On success the list is rebuilt through showing and
	/// onShow, because the sold troops leave the DB data set.
	/// </summary>
	private void sellProc()
	{
		GUI_ServerCommunicate.Instance.communicating = true;
		ShareShop.Instance.SellTroopsAsync(sellTroopsList.ToArray(), delegate(SERVER_CASTLE_CODE castleErrorCode, SERVER_CODE errorCode)
		{
			GUI_ServerCommunicate.Instance.communicating = false;
			viewConfirmSell.hide();
			if (castleErrorCode != 0 || errorCode != 0)
			{
				ShareAction.Instance.GameAction(Share.ACTION.TAP, null);
				GUI_TownB_AlertBasic alertWindow = GUI_TownB_AlertWindowEx.Instance.contents.alertBasic;
				alertWindow.thisWindow.panelDepth = controller.fade.depth - 1;
				alertWindow.showServerCommonError((int)castleErrorCode, errorCode, null);
			}
			else
			{
				ShareAction.Instance.GameAction(Share.ACTION.OK, null);
				showing();
				onShow();
				scrollView.updatePosition(scrollView._scrollBarSize);
			}
		});
	}

	/// <summary>
	/// EDIT_TYPE is treated as bit flags. When both party and defense flags are set, the defense
	/// alert shows first and the party alert opens from its close callback.
	/// </summary>
	private void showCostOverAlert(int partyNum, EDIT_TYPE alertType)
	{
		int editParty_num = partyNum;
		if ((alertType & EDIT_TYPE.PARTY) != 0)
		{
			if ((alertType & EDIT_TYPE.DEFENSE) != 0)
			{
				showDefenseCostOver(delegate
				{
					showPartyCostOver(editParty_num);
				});
			}
			else
			{
				showPartyCostOver(editParty_num);
			}
		}
		else if ((alertType & EDIT_TYPE.DEFENSE) != 0)
		{
			showDefenseCostOver();
		}
	}

	/// <summary>
	/// Accepting the alert saves the list state, opens the party editor on the reported party and
	/// hides the alert on the next fade-out.
	/// </summary>
	private void showPartyCostOver(int partyNum)
	{
		int editParty_num = partyNum;
		GUI_TownB_AlertBasic alertWindow = GUI_TownB_AlertWindowEx.Instance.contents.alertBasic;
		alertWindow.thisWindow.panelDepth = controller.fade.depth - 1;
		alertWindow.showPartyCostOver(delegate
		{
			pushState();
			controller.getContents<GUI_TownB_EditParty>().show(editParty_num, true);
			controller.fade.fadeoutEvtAtOnce += delegate
			{
				alertWindow.hide();
			};
		});
	}

	/// <summary>
	/// Clears the defense cost-over flag, then shows an alert that cannot be closed by tapping
	/// outside, with its sound turned off. The optional callback runs after the alert closes.
	/// </summary>
	private void showDefenseCostOver(System.Action callback = null)
	{
		GUI_TownB_AlertBasic component = GUI_TownB_AlertWindowEx.Instance.contents.alertBasic;
		ShareCombine.Instance.defenseCostOverAlert = false;
		component.thisWindow.panelDepth = controller.fade.depth - 1;
		component.thisWindow.canCloseOut = false;
		component.playSE = false;
		StringBuilder stringBuilder = new StringBuilder();
		stringBuilder.AppendLine("防衛施設の城壁コストがオーバーしたため");
		stringBuilder.AppendLine("進化した武将をはずしました。");
		stringBuilder.Append("防衛施設の編成を見直してください。");
		component.show("防衛施設コストオーバー", stringBuilder.ToString(), delegate
		{
			if (callback != null)
			{
				callback();
			}
		});
	}
}
