/*
 * Runs the town screen that lists the player's guardians in one of three modes: browsing, picking
 * a guardian for a defense slot, or choosing guardians to sell. A show call sets the mode and
 * opens the screen, and `showing` then reloads the guardian data. It also builds a mode-specific
 * list view in `_status` and sorts `_guardianDataSet` in place. The scroll view's update, click
 * and long-press events are bound once in `Awake` and read that shared array and `_status`. In
 * sell mode the `_sell` list collects the picks. The confirm window and `sellProc` send that list
 * to the server and then rebuild the screen.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using evrovel.unity.linq;

public partial class GUI_TownB_GuardianList : GUI_TownB_Contents
{
	/// <summary>ガーディアンリストの状態</summary>
	public enum ListType {
		view,//!<ガーディアンを見るだけ.
		defenseSelect,//!<守備隊のガーディアン選択
		selectCashout,//!<ガーディアンを売る
	};


	/// <summary>
	/// Holds the defense data and slot index passed to `showSelectDefense`, so that `showing` can
	/// build the selection view and find the guardian already in that slot.
	/// </summary>
	SelectDefenseInfo _selectDefense = new SelectDefenseInfo();

	[SerializeField] private kgRingScrollView _scrollView = null;//!<ガーディアン一覧
	[SerializeField] private ConfirmSell _confirmSellView;//!<売却確認
	[SerializeField] private UIWidget _guardianListView;//!<一覧の表示範囲
	[SerializeField] private UIWidget _empty;//!<空の時の表示

	private int _sortIndex;
	/// <summary>
	/// Reloaded from `ShareDefenseDB` in `showing` and replaced by a sorted copy in `sort`; scroll
	/// indices from the widget events index into this array.
	/// </summary>
	private Share.GuardianData[] _guardianDataSet;
	private IGUI_TownB_GuardianListView _status;
	/// <summary>
	/// Created fresh in `showing` for sell mode only, and the same list instance is handed to the
	/// sell view, so picks made there are what `onClickSell` and `sellProc` read.
	/// </summary>
	private List<Share.GuardianData> _sell;

	#region 所持数
	private int _haveNumValue;

	/// <summary>
	/// Setting the count also pushes it, together with the player's `max_guardian` limit, to the
	/// side panel's "所持数" display.
	/// </summary>
	private int _haveNum{
		set{
			_haveNumValue = value;
			var player = SharePlayerDB.instance.GetPlayerData();
			side.StoreInfo.set("所持数", _haveNumValue, player.max_guardian);
		}
		get{ return _haveNumValue; }
	}
	#endregion


	#region リスト種別
	public ListType _listType;

	/// <summary>
	/// Besides storing the mode, the setter picks the title and subtitle shown for that mode.
	/// </summary>
	public ListType typeList{
		set{
			_listType = value;

			switch(_listType){
			case ListType.view:
				title = "ガーディアン一覧";
				subTitle = "guardianView";
				break;

			case ListType.defenseSelect:
				title = "ガーディアン選択";
				subTitle = "guardianSelect";
				break;

			case ListType.selectCashout:
				title = "ガーディアン売却";
				subTitle = "sellGuardian";
				break;
			}
		}

		get{ return _listType; }
	}
	#endregion


	#region public method
	public void showView(){
		// The mode is set before `Open` because `OnEnable` and `showing` branch on `_listType`.
		typeList = ListType.view;
		controller.Open(GUIEnum.MainContents.GuardianList);
	}

	/// <summary>
	/// 編成選択で場所指定して一覧表示する.
	/// </summary>
	/// <param name="selectIndex">何番目をガーディアンに選択するか</param>
	public void showSelectDefense(int selectIndex)
	{
		var defenseInfo = ShareDefenseDB.ins.GetDefenseInfo();
		// Keeps the current defense data with the slot index so the slot's current guardian uid
		// and wall cost can be looked up later.
		_selectDefense.set(defenseInfo, selectIndex);

		typeList = ListType.defenseSelect;
		controller.Open(GUIEnum.MainContents.GuardianList);
	}

	/// <summary>
	/// 売却のため開く
	/// </summary>
	public void showSelectCashOut()
	{
		typeList = ListType.selectCashout;
		controller.Open(GUIEnum.MainContents.GuardianList);
	}
	#endregion


	/// <summary>レイアウト設定</summary>
	public override void setupLayout(GUI_TownB_ContentsLayout layout, UIPanel parent_panel)
	{
		{ // ガーディアンリストのレイアウト.
			_guardianListView.leftAnchor.target = layout.middleTransform;
			_guardianListView.rightAnchor.target = layout.middleTransform;
			_guardianListView.topAnchor.target = layout.middleTransform;
		}
	}


	void Awake()
	{
		// Event handlers are attached here, once per component, rather than on each show, so they
		// never stack up.
		observeEvt();
	}

	/// <summary>以降初期化するのが遅い場合はここ.</summary>
	IEnumerator Start()
	{
		_confirmSellView.init();
		yield return null;

		// ガーディアンリストを表示範囲に合わせて整形
		int listBottom = controller.layout.middle.height;
		// Fits the list to the layout's middle area, for example a middle height of 600 and a list
		// height of 800 give 0.75, which shrinks the list vertically and the scroll items
		// uniformly.
		float normalScale = (float)listBottom / (float)_guardianListView.height;
		_guardianListView.transform.localScale = new Vector3(1.0f, normalScale, 1.0f);
		_scrollView.wigetsScale = new Vector3(normalScale, normalScale, 1.0f);
		yield return null;

		{ // 描画用パネルのアンカーを外す
			// After scaling, the panel's anchors are cleared so anchor updates no longer resize
			// the panel that was just fitted.
			var panel = _scrollView.GetComponent<UIPanel>();
			panel.leftAnchor.target = null;
			panel.rightAnchor.target = null;
			panel.bottomAnchor.target = null;
			panel.topAnchor.target = null;
		}
	}


	void OnEnable()
	{
		side.StoreInfo.show(true);
		side.SortInfo.show(true);

		{ // 画面タイプ
			// Only the defense and sell modes add extra side panels; their positions are set here
			// and put back in `OnDisable` with `restoreY`.
			switch(_listType){
			case ListType.defenseSelect:
			{
				side.setY(side.WallCostInfo, 200f);
				side.WallCostInfo.show(true);
			}
				break;

			case ListType.selectCashout:
			{
				side.PlayerDataInfo.showItems(GUI_TownB_SidePlayerDataInfo.DataType.jewelAndGold);
				side.setY(side.PlayerDataInfo, 95f);

				// 売却表示に変更
				side.SellInfo.show("ガーディアン売却内容");
			}
				break;
			}
		}

		// Subscribed on enable and removed in `OnDisable`, so the sort handler is attached only
		// while the screen is active.
		side.SortInfo.onSelected += onSelected;
	}


	void OnDisable()
	{
		side.restoreY(side.WallCostInfo);
		side.restoreY(side.PlayerDataInfo);

		side.hide();
		side.SortInfo.onSelected -= onSelected;
	}


	/// <summary>ソートしかたスイッチ処理.</summary>
	/// <param name="tag">Tag.</param>
	void onSelected(int tag)
	{
		// `tag` is used as an index into `_status.sortTypes`, so it must stay within that array's
		// range.
		_sortIndex = tag;
		sort();
	}


	#region inherit メソッドオーバーライド
	protected override void reset()
	{
		// ソート初期化
		_sortIndex = 0;
		// Resetting the sort index to 0 keeps it in range of whichever sort list the next mode's
		// view provides.
		_scrollView.updatePosition(0f);
	}


	protected override void showing()
	{
		// The previous mode's view is disposed before a new one is built, because `showing` also
		// runs again after a sale.
		if(_status != null){
			_status.Dispose();
			_status = null;
		}
		_guardianDataSet = ShareDefenseDB.ins.GetGuardianDataSet();

		_haveNum = _guardianDataSet.Length;
		// 持っているガーディアンがいない場合.
		_empty.gameObject.SetActive(_guardianDataSet.Length == 0);

		switch(_listType){
		// Any unknown mode falls through to the plain browsing view.
		default:
		case ListType.view:
			_status = new GUI_TownB_GuardianListView();
			break;

		case ListType.defenseSelect:
			_status = new GUI_TownB_SelectDefenseGuardianListView(_selectDefense);
			// Starts the wall cost display for the chosen slot at 0.
			side.WallCostInfo.updateUi(_selectDefense.index, 0);
			break;

		case ListType.selectCashout:
			_sell = new List<Share.GuardianData>();
			_status = new GUI_TownB_SelectSellGuardianListView(_sell);
			// Clears the side sell summary to match the new empty selection list.
			side.SellInfo.setSellGaurdians(null);
			break;
		}

		// ソート項目リスト.
		string[] sortItems = _status.sortTypes.Select(a => sortName(a)).ToArray();
		// The labels come from the current view's sort types, so their order matches the indices
		// that `onSelected` passes back.
		side.SortInfo.setSortText(sortItems, _sortIndex);

		// 表示件数.
		_scrollView.count = _haveNum;

		// 自分でupdateしないとwidgetに情報入りません
		int availableCount;
		GUI_TownB_GuardianSimpleView[] views;
		// Every available widget is prepared for display: touch is disabled, the info label is
		// hidden and the button component is removed before the first refresh.
		_scrollView.getAvailableWidget<GUI_TownB_GuardianSimpleView>(out availableCount, out views);
		for(int i=0 ; i!=views.Length ; ++i){
			var view = views[i];
			view.enableTouch = false;
			view.hideInfoLabel();
			view.removeButtionComponent();
		}
		// Sorts without notifying, because the branch below triggers the refresh itself.
		sort(false);

		if(_listType == ListType.defenseSelect){
			int uniqueId = _selectDefense.selectingUid();
			// In defense mode the list scrolls to the guardian that currently occupies the slot
			// being edited.
			int scrollIndex = _guardianDataSet.kgIndexOf(g => g.UniqNo == uniqueId);
			_scrollView.updatePosition(scrollIndex);
		}else{
			_scrollView.notifyUpdate();
		}
	}


	public override void onShow()
	{
		if(_listType == ListType.selectCashout){
			// Each handler is removed before it is added because `onShow` runs again after each
			// sale, and this stops a click from firing twice.
			UIEventListener.Get(side.SellInfo.shortButton.gameObject).onClick -= onClickSellAll;
			UIEventListener.Get(side.SellInfo.shortButton.gameObject).onClick += onClickSellAll; // 全部ボタン.
			UIEventListener.Get(side.SellInfo.sellButton.gameObject).onClick -= onClickSell;
			UIEventListener.Get(side.SellInfo.sellButton.gameObject).onClick += onClickSell; // 売却ボタン.
		}

		_scrollView.notifyUpdate();
	}

	private void onClickSellAll(GameObject go)
	{
		side.SellInfo.setSellGaurdians(null);
		// Clears the shared selection list in place so the sell view, which holds the same list,
		// sees the empty selection.
		_sell.Clear();
		_scrollView.notifyUpdate();
	}

	private void onClickSell(GameObject go)
	{
		// The confirm window gets a copy of the current picks and the total price from the side
		// panel.
		_confirmSellView.setupView(_sell.ToArray(), side.SellInfo.idPrice);
	}
	#endregion

	string sortName(Share.SORT_GUARDIAN_TYPE type)
	{
		switch(type)
		{
		default:
			// Sort types not listed here get an empty label.
			return string.Empty;
		case Share.SORT_GUARDIAN_TYPE.ELEMENT:
			return "属性";
		case Share.SORT_GUARDIAN_TYPE.TYPE:
			return "種類";
		case Share.SORT_GUARDIAN_TYPE.HP:
			return "体力";
		case Share.SORT_GUARDIAN_TYPE.ATTACK:
			return "攻撃力";
		case Share.SORT_GUARDIAN_TYPE.SPEED:
			return "移動速度";
		case Share.SORT_GUARDIAN_TYPE.PERSONALITY:
			return "性格";
		case Share.SORT_GUARDIAN_TYPE.AVAILABILITY:
			return "入手";
		}
	}


	#region ソート
	// 1つ分のソート方法生成
	ShareUtils.OrderInfo<Share.GuardianData> orderInfo(Share.SORT_GUARDIAN_TYPE type)
	{
		// A type not listed below leaves `key` null.
		Func<Share.GuardianData, object> key = null;
		bool isAsc = true;
		switch(type)
		{
		case Share.SORT_GUARDIAN_TYPE.ELEMENT:
			// Element and personality sort in descending order; every other listed key sorts
			// ascending, and availability orders by `UniqNo`.
			key = (i) => i.ParamInfo.Element; isAsc = false;
			break;
		case Share.SORT_GUARDIAN_TYPE.TYPE:
			key = (g) => Share.OrderVal.ToInt(g.ParamInfo.GuardianType); break;
		case Share.SORT_GUARDIAN_TYPE.HP:
			key = (g) => g.ParamInfo.ParamFixedHp; break;
		case Share.SORT_GUARDIAN_TYPE.ATTACK:
			key = (g) => g.ParamInfo.ParamFixedAtk; break;
		case Share.SORT_GUARDIAN_TYPE.SPEED:
			key = (g) => g.GuardianInfo.baseRUN; break;
		case Share.SORT_GUARDIAN_TYPE.PERSONALITY:
			key = (g) => g.ParamInfo.Personality; isAsc = false;
			break;
		case Share.SORT_GUARDIAN_TYPE.AVAILABILITY:
			key = (g) => g.UniqNo; break;
		}

		return new ShareUtils.OrderInfo<Share.GuardianData>(key, isAsc);
	}

	ShareUtils.OrderInfo<Share.GuardianData>[] orders(IEnumerable<Share.SORT_GUARDIAN_TYPE> types)
	{
		return types.Select(a => orderInfo(a)).ToArray();
	}

	void sort(bool notify = true)
	{
		if( _status == null ){
			return;
		}

		// 先頭以外も含めたソート配列で.
		var types = _status.sortTypes.ToList();
		// Moves the chosen sort type to the front and keeps the others behind it in their order,
		// for example `[ELEMENT, TYPE, HP]` with index 2 becomes `[HP, ELEMENT, TYPE]`, and all of
		// them are passed to `OrdersBy` in that order.
		var type = types[_sortIndex];
		types.RemoveAt(_sortIndex);
		types.Insert(0, type);
		// ソート.
		_guardianDataSet = ShareUtils.OrdersBy(_guardianDataSet, orders(types)).ToArray();

		// 通知を飛ばす
		if(notify){
			_scrollView.notifyUpdate();
		}
	}
	#endregion

	#region イベント関係.
	/// <summary>
	/// 各種イベントを取る.
	/// </summary>
	void observeEvt()
	{
		_scrollView.updateWidgetsEvt += (index, widgets) => {
			// Events can arrive before `showing` has built a view or loaded data, and they are
			// ignored until then.
			if( _status == null || _guardianDataSet == null ){
				return;
			}

			// 処理を楽にするためにアクセスする必要がある分だけ抜き出しておく
			Share.GuardianData[] guardians = _guardianDataSet.
												Skip(index).
												Take(widgets.Length).
												ToArray();

			// アップデートを行うビュー
			var simpleViews = widgets.Select(w => w.GetComponent<GUI_TownB_GuardianSimpleView>()).ToArray();
			_status.updateUi(_sortIndex, guardians, simpleViews);
		};

		var action = ShareAction.Instance;

		_scrollView.onLongPressEvt += (index, widget) => {
			var w = widget;
			// The same array index that the scroll view reports is used to look up the guardian.
			var guardian = _guardianDataSet[index];

			controller.onDisableAtOnce += ()=>{
			};

			{ // 画面に表示したいといフラグ初期値
				// Outside sell mode the status screen always shows the full status, while in sell
				// mode it does so only for guardians not already picked for sale.
				bool isViewStatus = true;

				// 売却ビューの顔のみ
				if(_listType == ListType.selectCashout){
					// 売却リストの中になければ表示
					isViewStatus = !_sell.Any(g => g.UniqNo == guardian.UniqNo);
				}

				action.GameAction(Share.ACTION.LONG_PRESS);
				controller.getContents<GUI_TownB_GuardianStatus>().show(guardian, isViewStatus);
			}
		};

		_scrollView.onClickEvt += (index, w) => {
			// Taps do nothing in browsing mode, and the tap sound plays only in the other modes.
			if(_listType == ListType.view){
				return;
			}

			action.GameAction(Share.ACTION.TAP);
			switch(_listType){
			case ListType.defenseSelect:
			{
				controller.getContents<GUI_TownB_EditDefense>().exhangeGuardian(_guardianDataSet[index]);
				// After the selected guardian is swapped into the defense slot, the screen returns
				// to the previous screen.
				controller.Back(false);
			}
				break;

			case ListType.selectCashout:
			{ // ガーディアン売却モード
				var view = w.GetComponent<GUI_TownB_GuardianSimpleView>();
				// 選択状態ではない場合.
				if(view.selectError == Share.SELECT_ERROR.NONE){
					var sortData = _status as GUI_TownB_SelectSellGuardianListView;
					// 売却リストへ追加.
					sortData.selectGuardian(_guardianDataSet[index], view);
					// リストに追加.
					side.SellInfo.setSellGaurdians(_sell.ToArray());
				}
			}
				break;
			}
		};

		UIEventListener.Get(_confirmSellView.decideButton.gameObject).onClick += (go) => { // 確認ボタン.
			var player = SharePlayerDB.instance.GetPlayerData();
			// If the sale would take the player's gold above 999999999, a gold-over confirmation
			// is shown first; otherwise the sale goes through at once.
			if( 999999999 < (side.SellInfo.idPrice + player.gold)){
				// SE変更
				ShareAction.Instance.GameAction(Share.ACTION.TAP);
				// 売却ウィンドウのグレーアウト
				_confirmSellView.excangeColor = new Color32(0, 0, 0, 1);


				// Restores the frame color saved in `ConfirmSell.init`; it runs on close and on
				// both choices, so the grey-out never stays.
				Action recovery = ()=>{
					_confirmSellView.excangeColor = _confirmSellView.backGroundColor;
				};

				// 「売却すると999999999ゴールドを超えます」画面
				var confirm = GUI_TownB_AlertWindowEx.Instance.contents.alertConfirmBasic;
				confirm.thisWindow.onClose += recovery;
				// The alert is placed one depth below this screen's panel.
				confirm.thisWindow.panelDepth = controller.panel.depth - 1;
				confirm.showGoldOverConfirmWhenSell(
				()=>{ // OKの場合は売却
					sellProc();
					recovery();
				},
				()=>{ // CancelはColor変更のみ
					recovery();
				});
			}else{
				sellProc();
			}
		};

		UIEventListener.Get(_confirmSellView.windowFrame.gameObject).onClick += (go) => { // 確認:キャンセル
			// Tapping the confirm window's frame closes it with the close sound and sells nothing.
			ShareAction.Instance.GameAction(Share.ACTION.CLOSE);
			_confirmSellView.hide();
		};
	}
	#endregion // イベント


	/// <summary>
	/// 選択中のガーディアンを売却する.
	/// </summary>
	void sellProc()
	{
		// The communicating flag is set for the whole request and cleared first thing in the
		// callback, before anything else is checked.
		SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.communicating = true;
		ShareShop.Instance.SellGuardianAsync(_sell.ToArray(), (castleCode, serverCode) => {
			SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.communicating = false;
			_confirmSellView.hide();

			// A nonzero code from either the castle or the server shows the common error alert and
			// leaves the list as it was.
			if(castleCode != 0 || serverCode != 0){ // エラー
				ShareAction.Instance.GameAction(Share.ACTION.TAP);
				var alert = GUI_TownB_AlertWindowEx.Instance.contents.alertBasic;
				alert.thisWindow.panelDepth = controller.panel.depth - 1;
				alert.showServerCommonError((int)castleCode, serverCode, null);
				return;
			}

			ShareAction.Instance.GameAction(Share.ACTION.OK);
			// On success the screen is rebuilt from fresh data with a new empty selection, and the
			// list is scrolled by `_scrollBarSize`.
			showing();
			onShow();
			_scrollView.updatePosition(_scrollView._scrollBarSize);
		});
	}


	/// <summary>
	/// Stores a defense setup and a slot index; `set` must be called before `wallInfo` or
	/// `selectingUid`, because both read `defense`.
	/// </summary>
	public class SelectDefenseInfo{
		private Share.DefenseInformation _def;
		private int _index;

		public SelectDefenseInfo(){}

		public Share.DefenseInformation defense{
			get{ return _def; }
			private set{ _def = value; }
		}

		public int index{
			get{ return _index; }
			private set{ _index = value; }
		}


		public Share.CastleWallInformation wallInfo{
			get{
				// Looked up again on every access, so it reflects the stored defense object at
				// that moment.
				return defense.GetCastelWallInfo(index);
			}
		}


		public void set(Share.DefenseInformation def, int index){
			defense = def;
			this.index = index;
		}


		public int selectingUid(){
			// The uid of the guardian currently assigned to the selected wall slot.
			return wallInfo.guardianUid;
		}
	}


	#region 確認表示
	/// <summary>
	/// 確認表示
	/// </summary>
	[Serializable]
	private partial class ConfirmSell{
		private const int BOX_W = 780;
		private const int BOX_H = 480;

		[SerializeField] private GameObject _window = null;//!<ガーディアン表示のウィンドウ
		[SerializeField] private GUI_TownB_GuardianMinView _cloneSource = null;
		[SerializeField] private UIButton _ok = null;
		[SerializeField] private UIButton _cancel = null;
		[SerializeField] private UIButton _decide = null;
		/// <summary>
		/// Gap in pixels between guardian tiles in the confirm layout.
		/// </summary>
		[SerializeField] private int _margin = 3;
		[SerializeField] private UIWidget _container = null;
		[SerializeField] private UIWidget _box = null;
		[SerializeField] private UILabel _message = null;
		[SerializeField] private UISprite _windowFrame = null;
		private GUI_TownB_GuardianMinView[] _views;

		private int _sellGold;

		public UIButton decideButton{
			get{ return _decide; }
		}

		public UISprite windowFrame{
			get{ return _windowFrame; }
		}


		private Color _fillColor;
		public Color backGroundColor{
			get{ return _fillColor; }
			private set{ _fillColor = value; }
		}

		/// <summary>
		/// Write-only setter that tints the window frame; `backGroundColor` holds the color to
		/// return to.
		/// </summary>
		public Color excangeColor{set{
			windowFrame.color = value;
		}}


		public void init(){
			// The frame's starting color is saved here, so `init` must run before anything tints
			// the frame.
			backGroundColor = windowFrame.color;

			UIEventListener.Get(_cancel.gameObject).onClick += (go)=>{
				hide();
			};

			// ウィンドウ外タップで元に戻す
			UIEventListener.Get(_ok.gameObject).onClick += (go)=>{
				hide();
			};
		}


		public void show(bool isShow = true){
			_window.SetActive(isShow);
		}

		public void hide(){
			show(false);
		}


		public void setupView(Share.GuardianData[] gurdians, int sellGold){
			_sellGold = sellGold;

			int createNum = gurdians.Length;
			// Builds one tile per guardian first, then fills each one in the same order.
			setupView(createNum);
			for(int i = 0 ; i < createNum ; ++i){
				var guardian = gurdians[i];
				_views[i].setGuardian(guardian);
			}

			updateMsg();
			show();
		}


		public void setupView(int createNum){
			// Tiles from the previous confirmation are destroyed before new ones are made.
			evrovel.unity.Utils.DestroyAllChildren(_container.transform);

			_views = new GUI_TownB_GuardianMinView[createNum];

			int maxLine = 2;
			var frame = _cloneSource.GetComponent<UISprite>();
			for(int i = 0; i < createNum ; ++i){
				var obj = NGUITools.AddChild(_container.gameObject, _cloneSource.gameObject);
				var view = obj.GetComponent<GUI_TownB_GuardianMinView>();
				obj.name = _cloneSource.name+(i+1);

				view.viewType = GUI_TownB_GuardianMinView.type.sell;


				var tf = view.transform;
				var pos = tf.localPosition;

				// Tiles alternate between two columns, and this moves the second column right by
				// one frame width plus the margin.
				int row = i % maxLine;
				// 二列目以降右にするよ
				pos.x += (frame.width + _margin) * row;

				// 二個(CloneSource)
				// ((w+d)*(n-1))の半分を左にシフト.
				int mulLine = Mathf.Min(createNum, maxLine);
				// Centres the pair by shifting half a frame width per extra column, so a single
				// tile stays where it is.
				pos.x -= (mulLine - 1) * (frame.width/2);

				// With three or more tiles, the first row starts at half a frame height plus the
				// margin, and each later row drops by a frame height plus the margin; for example
				// with 3 tiles, tile 2 sits at y = −h/2 for a frame height of h.
				int column = createNum <= maxLine? 0 : i/maxLine;
				if(maxLine < createNum){
					pos.y = (frame.height / 2) + _margin;
				}
				pos.y -= column * (frame.height + _margin);
				tf.localPosition = pos;


				_views[i] = view;
			}


			// ボトム寄せ
			if(createNum <=  maxLine){
				_container.pivot = UIWidget.Pivot.Center;
				_box.height = BOX_H;
			}else{
				_container.pivot = UIWidget.Pivot.Bottom;
				_box.height = BOX_H + frame.height;
			}
			_box.width = createNum == 1? 
							BOX_W :   // 1体のときは左右に分かれない.
							BOX_W+130;// frame一枚:130px分増やす.
		}


		private void updateMsg(){
			var builder = new System.Text.StringBuilder();
			// Formats the gold with thousands separators, for example 1234567 becomes
			// "1,234,567ゴールドで".
			builder.AppendFormat("{0:#,###0}ゴールドで", _sellGold);
			builder.AppendLine("ガーディアンを売却します。");
			builder.Append("本当によろしいですか？");
			_message.text = builder.ToString();
		}
	}
	#endregion // 確認表示
}
