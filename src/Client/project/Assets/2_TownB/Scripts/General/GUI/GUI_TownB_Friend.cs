/*
 * Runs the friend screen, which has three tabs: incoming friend requests, the current friend list,
 * and a search-by-ID panel. showFriend fetches both lists from the server and then opens this
 * contents; reset then sorts the lists and draws the request tab. Each tab method sets _showType,
 * stores one scroll position, sets the ring scroll's item count and marks its tab button. The ring
 * scroll then calls back to fill its visible rows from whichever list _showType selects. Every
 * server action follows the same steps: raise the communicating flag, clear it in the callback,
 * stop on ShowErrorDialog, then edit the local lists and redraw.
 */
using System.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Share;
using System.Globalization;

/// <summary>
/// 村B > フレンド画面
/// </summary>
public partial class GUI_TownB_Friend : GUI_TownB_Contents
{
    #region // リスト表示パネルのタイプ
    /// <summary>リスト表示パネルのタイプ</summary>
    public enum ShowType
    {
        /// <summary>
        /// These values also key _displayPositionRateByType. Only acception and view ever get a
        /// stored scroll position, because search has no list.
        /// </summary>
        acception,  //フレンド承認
        view,       //フレンド一覧
        search      //フレンド検索
    }
    #endregion

#pragma warning disable 0649
    #region // フレンドのボタンコンポーネント
    /// <summary>フレンドのボタンコンポーネント</summary>
    [Serializable]
    class LeftButtons
    {
        #region // タブボタン情報
        /// <summary>タブボタン情報</summary>
        [Serializable]
        public class TabButtonInfo
        {
            [SerializeField] GUI_BasicButtonAnimation _button;
            public GUI_BasicButtonAnimation button { get { return _button; } }
            /// <summary>
            /// A tab counts as selected when its button object is inactive. Setting true hides the
            /// button and setting false shows it again. ToggleButtons uses this to mark one tab at
            /// a time.
            /// </summary>
            public bool selected
            {
                get { return !_button.gameObject.activeSelf; }
                set { _button.gameObject.SetActive(!value); }
            }
        }
        #endregion
        public TabButtonInfo _acception;
        public TabButtonInfo _view;
        public TabButtonInfo _search;
        /// <summary>
        /// The request tab turns this on with showDelete, but friendNumMax then hides it again
        /// whenever there are no requests.
        /// </summary>
        public UIButton _allDelete;                 // まとめて削除
        //------------------------------------------
        // 「すべて削除」を表示
        /// <summary>「すべて削除」を表示</summary>
        /// <param name="isShow"></param>
        public void showDelete(bool isShow = true) { _allDelete.gameObject.SetActive(isShow); }
        /// <summary>「すべて削除」を非表示</summary>
        public void hideDelete() { showDelete(false); }
    }
    #endregion

    [SerializeField] LeftButtons _buttons;
	[SerializeField] GameObject _viewFriendNull;
    [SerializeField] GameObject _searchParent;
    /// <summary>
    /// Recycling list: the tab methods set its count, and its updateWidgetsEvt asks
    /// onUpdateInfoView to fill the rows that are visible.
    /// </summary>
    [SerializeField] kgRingScrollView _ringScrollView;
    [SerializeField] Transform _transRingScrollView;
    [SerializeField] UISprite _background;
    [SerializeField] UILabel _viewFriendNullLabel;
    [SerializeField] UILabel _friendID;
    [SerializeField] UILabel _myIDArea;
	//---------------------------------------------
    List<FriendData> _friends;              // フレンド
	List<FriendData> _friendRequests;       // フレンド申請
	/// <summary>
	/// Index into sortFriends, not an enum value. It must stay in range of that array because
	/// onSelectedSort and onUpdateInfoView index with it.
	/// </summary>
	private int selectSortType;             // ソートタイプ
	/// <summary>
	/// Filled once in Awake. Its order is the order of the side sort labels, so a selected label
	/// index maps straight back to a sort type.
	/// </summary>
	private SORT_FRIEND_TYPE[] sortFriends; // フレンドリスト表示項目タイプ
	[SerializeField] UIInput _inputFriendID;
	[SerializeField] UIEventTrigger _eventIDPlate;

	private int _friendCount = 0;
	/// <summary>
	/// Saved scroll bar value per tab, restored with updatePosition when that tab's list is shown
	/// again.
	/// </summary>
	Dictionary<ShowType, float> _displayPositionRateByType;
	ShowType _showType;
	LeftButtons.TabButtonInfo[] _buttonTableInfo;

	/// <summary>フレンド人数</summary>
	public int friendCount
	{
		get { return _friendCount; }
		// Besides storing the count, pushes "count / max" to the side store panel. For example, 12
		// friends with friendMax 50 gives 12 and 50; with no ranking info the max falls back to
		// 100.
		set
		{
			_friendCount = value;
			var castleData = ShareFactoryDB.Instance.GetCastleData();

			var rankingData = castleData.GetRankingInfo();

            // 現在の最大フレンド数と
            var maxFriend = rankingData != null ?  rankingData.friendMax : 100;


			side.StoreInfo.set("フレンド人数", _friendCount, maxFriend);
		}
	}

	/// <summary>
	/// フレンド申請数
	/// </summary>
	private int friendNumMax
	{
		// Write-only: shows the number of pending requests. A value of 3 shows "3" along with the
		// bulk-delete button; 0 hides both.
		set
		{
			_friendID.text = value.ToString();
			bool isOpen = value > 0;
			_friendID.gameObject.SetActive(isOpen);
			_buttons._allDelete.gameObject.SetActive(isOpen);
		}
	}

	/// <summary>
	/// フレンドの上限数
	/// </summary>
	public bool isFriendOver
	{
		// Compares the cached friendCount, which the tab methods refresh from _friends.Count,
		// against the ranking limit. Limit 50 with 50 friends returns true.
		get
		{
			var rankingData = ShareFactoryDB.Instance.GetCastleData().GetRankingInfo();

			return rankingData.friendMax <= friendCount;
		}
	}
	/// <summary>
	/// フレンドを表示
	/// </summary>
	public void showFriend()
	{
		// フレンドデータを取得
		SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.communicating = true;
		// The communicating flag is raised before the request and cleared first thing in the
		// callback, so it also clears on the error path.
		ShareFriendDB.Instance.GetFriendInfoAsync((friendDatas,friendRequestDatas, code) =>
		{
			SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.communicating = false;
			if (code != SERVER_CODE.OK)
			{
				showServerErrorAlert(code);
				return;
			}

			_friends = friendDatas.ToList();
			_friendRequests = friendRequestDatas.ToList();
			// Updates the pending-request badge before the contents opens.
			friendNumMax = _friendRequests.Count;

			controller.Open(GUIEnum.MainContents.Friend);
		});
	}

	void Awake()
	{
        _displayPositionRateByType = new Dictionary<ShowType, float>();
        sortFriends = ShareUtils.GetEnumValues<SORT_FRIEND_TYPE>();
		observeEvt();
		SharePlayerData sharedPlayerData = SharePlayerDB.instance.GetPlayerData();
		// D9 pads the ID to nine digits, and the three Substring calls split it into groups of
		// three. ID 12345 becomes "000012345" and then "000,012,345".
		string s = string.Format("{0:D9}", sharedPlayerData.ID);
		_myIDArea.text = s.Substring(0, 3) + "," + s.Substring(3, 3) + "," + s.Substring(6, 3);

		//入力終了コールバック
		EventDelegate.Set(_eventIDPlate.onDeselect, OnDeselectInputID);
	}

	IEnumerator Start()
	{
		// Reads the layout widths only after one frame has passed.
		yield return null;

		int scrollWidth = controller.layout.middle.width;
		var widget = _transRingScrollView.GetComponent<UIWidget>();
		// Uniform scale so the list's widget matches the middle area's width. For example, middle
		// 1080 over widget 720 gives 1.5.
		float scale = (float)scrollWidth / (float)widget.width;
		widget.transform.localScale = new Vector3(scale, scale, 1f);

		int backgroundWidth = controller.layout.header.width;
		scale = (float)backgroundWidth / (float)_background.width;
		// Scales only X, so the background stretches to the header width but keeps its height.
		_background.transform.localScale = new Vector3(scale, 1f, 1f);

		// Scales the tiles so one tile spans the width of the scroll view's parent widget.
		scale = _ringScrollView.transform.parent.GetComponent<UIWidget>().width / _ringScrollView.tileSize.x;
		_ringScrollView.wigetsScale = new Vector3(scale, scale, 1f);
		yield return null;

		var panel = _ringScrollView.GetComponent<UIPanel>();
		// After a second frame, clears the panel's anchor targets so it keeps its current
		// placement instead of following the anchors.
		panel.leftAnchor.target = null;
		panel.rightAnchor.target = null;
		panel.bottomAnchor.target = null;
		panel.topAnchor.target = null;
	}

	void OnEnable()
	{
		side.StoreInfo.show(true);
        side.SortInfo.show(true);
        // Paired with the removal in OnDisable, so enabling the screen again does not stack
        // duplicate sort handlers.
        side.SortInfo.onSelected += onSelectedSort;
	}

	void OnDisable()
	{
        side.SortInfo.onSelected -= onSelectedSort;
		side.hide();
	}

    protected override void reset()
    {
        // Starts on the request tab with both stored scroll positions at the top. onSelectedSort
        // then sorts both lists and, since _showType is acception, draws the request list.
        _showType = ShowType.acception;
        _displayPositionRateByType[ShowType.acception] = 0;
        _displayPositionRateByType[ShowType.view] = 0;
        selectSortType = 0;
        onSelectedSort(selectSortType);
    }

	protected override void showing()
	{
		// Labels are built in sortFriends order, matching the index that onSelectedSort later
		// receives.
		var sortNames = sortFriends.Select((x) =>
		{
            return sortName(x);
		}
		).ToArray();
        side.SortInfo.setSortText(sortNames);
	}

    public override void onShow()
    {
        showInfoWindow();
    }

    /// <summary>
    /// フレンド承認リストを表示
    /// </summary>
    void showFriendAcceptList()
    {
        friendCount = _friends.Count;
        bool isEmpty = _friendRequests.Count == 0;
        _viewFriendNullLabel.gameObject.SetActive(isEmpty);
        if (isEmpty)
        {
            _viewFriendNullLabel.text = "フレンド申請はありません。";
        }
        _showType = ShowType.acception;
        // Stores the current scroll bar value under the view key, then restores the position saved
        // for the request list.
        _displayPositionRateByType[ShowType.view] = _ringScrollView._scrollBarSize;

        controller.setNaviTitle("フレンド承認");

        _buttons.showDelete();
        _viewFriendNull.gameObject.SetActive(true);
        _searchParent.gameObject.SetActive(false);
        // The count is set before updatePosition so the position applies to the new number of
        // items.
        _ringScrollView.count = _friendRequests.Count;
        _ringScrollView.updatePosition(_displayPositionRateByType[ShowType.acception]);

        showInfoWindow();
        ToggleButtons(_buttons._acception);

        // Runs after showDelete, so the bulk-delete button ends up visible only if there is at
        // least one request.
        friendNumMax = _friendRequests.Count;
        side.SortInfo.show(true); 
    }

	/// <summary>
	/// フレンド一覧を表示
	/// </summary>
	void showFriendViewList()
	{
		friendCount = _friends.Count;

        // Sent each time the friend list is shown; the returned code is ignored.
        ShareFriendDB.Instance.SetStatusFriendAsync(code=>{});

        bool isEmpty = _friends.Count == 0;
		_viewFriendNullLabel.gameObject.SetActive(isEmpty);
		if (isEmpty)
		{
			_viewFriendNullLabel.text = "現在フレンドはいません。\nフレンドはクエストやフレンド検索で見つけることができます。";
		}
        _showType = ShowType.view;
        // Same hand-off as the request tab: stores the current position under the acception key,
        // then restores the view key's position.
        _displayPositionRateByType[ShowType.acception] = _ringScrollView._scrollBarSize;

        controller.setNaviTitle("フレンド一覧");

        _buttons.hideDelete();
        _viewFriendNull.gameObject.SetActive(true);
        _searchParent.gameObject.SetActive(false);
        _ringScrollView.count = _friends.Count;
        _ringScrollView.updatePosition(_displayPositionRateByType[ShowType.view]);

        showInfoWindow();
        ToggleButtons(_buttons._view);
        side.SortInfo.show(true); 
    }

    /// <summary>
    /// フレンド検索を表示
    /// </summary>
    void showSearchFriend()
    {
        friendCount = _friends.Count;
        _showType = ShowType.search;

        controller.setNaviTitle("フレンド検索");

        _buttons.hideDelete();
        _viewFriendNull.gameObject.SetActive(false);
        _searchParent.gameObject.SetActive(true);

        showInfoWindow();
        ToggleButtons(_buttons._search);
        // Search has no list to sort, so the sort panel is hidden and the ID field is cleared.
        side.SortInfo.hide();
        _inputFriendID.value = string.Empty;
    }

	/// <summary>
	/// 説明ウインドウを表示
	/// </summary>
	void showInfoWindow()
	{
        string key = string.Empty;
        // Picks the help text key for the active tab. Any other value leaves the key empty before
        // the lookup.
        switch (_showType)
        {
            case ShowType.acception:
                key = "friendAccept";
                break;
            case ShowType.view:
                key = "friendList";
                break;
            case ShowType.search:

                key = "friendSearch";
                break;
        }
		controller.info.texts = ShareInfoTextSet.Instance[key];
	}

    void ToggleButtons(LeftButtons.TabButtonInfo target)
    {
       // Builds the tab table on first use. The loop compares references, so exactly the target
       // tab is marked selected.
       if (_buttonTableInfo == null)
       {
           _buttonTableInfo = new LeftButtons.TabButtonInfo[]{
       		_buttons._acception,
       		_buttons._view,
       		_buttons._search
       	};
       }
    	foreach (var button in _buttonTableInfo)
    	{
    		button.selected = button == target;
    	}
    }

	void onSelectedSort(int index)
	{
		selectSortType = index;
		// Moves the chosen type to the front and keeps the others in enum order as tie-breakers.
		// With types [A,B,C,D] and index 2, the order becomes [C,A,B,D].
		var __sortFriends = sortFriends.ToList();
		var target = __sortFriends[index];
		__sortFriends.RemoveAt(index);
		__sortFriends.Insert(0, target);

		var orderInfos = __sortFriends.Select((x) =>
		{
            return orderInfo(x);
		}
		).ToArray();

		 // Both lists are re-sorted whichever tab is active, so switching tabs later keeps this
		 // order.
		 _friendRequests = ShareUtils.OrdersBy(_friendRequests, orderInfos).ToList();
		_friends = ShareUtils.OrdersBy(_friends, orderInfos).ToList();
        // Saves the current scroll for the active tab, then redraws it. On the search tab the
        // lists are only re-sorted.
        if (_showType == ShowType.acception)
		{
			_displayPositionRateByType[ShowType.acception] = _ringScrollView._scrollBarSize;
			showFriendAcceptList();
		}
		else if (_showType == ShowType.view)
		{
			_displayPositionRateByType[ShowType.view] = _ringScrollView._scrollBarSize;
			showFriendViewList();
		}
	}

	void onUpdateInfoView(int box, GUI_TownB_FriendInfoView[] infoViews)
	{
		// box is the data index of the first visible row, so row i shows item box+i. The ring
		// scroll's count, set from the same list, keeps these indices in range.
		var showData = _showType == ShowType.acception ? _friendRequests : _friends;
		for (int i = 0; i < infoViews.Length; i++)
		{
			var infoView = infoViews[i];
			var index = box + i;
			var friend = showData[index];

			infoView.SetFriendData(friend);
            // When sorting by attack or sortie gauge, the row shows that value; every other sort
            // shows rarity.
            switch (sortFriends[selectSortType])
            {
            case SORT_FRIEND_TYPE.ATTACK:
                infoView.CharacterView.showParameter(friend.TroopsData.AttackWithWeapon);
                break;
            case SORT_FRIEND_TYPE.SORTIE_GAUGE:
                infoView.CharacterView.showParameter(friend.TroopsData.TownSortieGauge);
                break;
            default:
                infoView.CharacterView.showRarity();
                break;
            }
			switch (_showType)
			{
				case ShowType.acception:
				    infoView.ViewType = GUI_TownB_FriendInfoView.FrinedInfoViewType.APPROVAL;
					break;
				case ShowType.view:
					infoView.ViewType=GUI_TownB_FriendInfoView.FrinedInfoViewType.DELETE;
					break;
				default:
					break;
			}

			// friend is declared inside the loop body, so each row's long-press handler captures
			// its own entry.
			infoView.setOnLongPressView(() =>
			{
				controller.getContents<GUI_TownB_TroopsStatus>().Show(friend.TroopsData,false);
			});

			// The delete and approve handlers read infoView.FriendData when clicked rather than
			// the captured friend, so they act on whatever the row holds at that moment.
			infoView.setOnDelete(() =>
			{
				var info = GUI_TownB_AlertWindowEx.Instance.contents.alertFriendChara;
				// Places the confirmation one depth below this screen's panel.
				info.thisWindow.panelDepth= controller.panel.depth - 1;

				switch (_showType)
				{
					case ShowType.acception:
						info.ShowFriendApprovalDelete(infoView.FriendData, ()=>
						{
							AcceptApprovalDelete(infoView.FriendData);
						});
						break;
					case ShowType.view:
					    info.ShowFriendDelete(infoView.FriendData, () =>
						{
                            AcceptDelete(infoView.FriendData);
						});
						break;
					default:
						break;
				}
			});

			infoView.setOnApproval(() =>
			{
				// Checks the limit locally before asking to approve. The server can still answer
				// ACCEPT_OVER_LIMIT in AcceptApproval.
				if (isFriendOver)
				{
					var alert = GUI_TownB_AlertWindowEx.Instance.contents.alertBasic;
					alert.thisWindow.panelDepth = controller.panel.depth-1;
					alert.show("フレンドがいっぱいです", "フレンド人数が上限に達しているため\nこれ以上フレンド登録することはできません。");
				}
				else
				{
					var info = GUI_TownB_AlertWindowEx.Instance.contents.alertFriendChara;
					info.thisWindow.panelDepth = controller.panel.depth-1;
					info.ShowFriendApproval(infoView.FriendData,()=>
					{
						AcceptApproval(infoView.FriendData);
					});
				}
			});
		}
	}


	// ソートタイプの名前を取得
	string sortName(SORT_FRIEND_TYPE type)
	{
		// Display label for each sort type. Any type not listed here gets an empty label.
		switch (type)
		{
			case SORT_FRIEND_TYPE.LAST_PLAY_DATE:
				return "最終プレイ";

			case SORT_FRIEND_TYPE.ELEMENT:
				return "属性";

			case SORT_FRIEND_TYPE.LEVEL:
				return "レベル";

			case SORT_FRIEND_TYPE.ATTACK:
				return "攻撃力";

			case SORT_FRIEND_TYPE.SORTIE_GAUGE:
				return "出撃ゲージ量";

			case SORT_FRIEND_TYPE.RANK:
				return "国家ランク";
		}

		return string.Empty;
	}

	ShareUtils.OrderInfo<FriendData> orderInfo(SORT_FRIEND_TYPE type)
	{
        Func<FriendData, object>    keySelecter = null;
        // Keys sort descending by default, so the newest login, highest level, attack, gauge and
        // rank come first. Element is the one ascending key.
        bool isDecending = true;

        switch (type)
		{
			case SORT_FRIEND_TYPE.LAST_PLAY_DATE:
				keySelecter = (info) =>
				{
					return info.LastLoginTime;
				};
				break;

			case SORT_FRIEND_TYPE.ELEMENT:
				keySelecter = (info) =>
				{
                    return (int)info.TroopsData.TroopsParam.Element;
				};
				isDecending = false;

				break;

			case SORT_FRIEND_TYPE.LEVEL:
				keySelecter = (info) =>
				{
					return info.TroopsData.Level;
				};
				break;

			case SORT_FRIEND_TYPE.ATTACK:
				keySelecter = (info) =>
				{
					return info.TroopsData.AttackWithWeapon;
				};
				break;

			case SORT_FRIEND_TYPE.SORTIE_GAUGE:
				keySelecter = (info) =>
				{
					return info.TroopsData.TownSortieGauge;
				};
				break;

			case SORT_FRIEND_TYPE.RANK:
				keySelecter = (info) =>
				{
					// RANK sorts by the friend's own Level, while LEVEL sorts by the troops'
					// level.
					return info.Level;
				};
				break;
		}

		return new ShareUtils.OrderInfo<FriendData>(keySelecter, isDecending);
	}

    void observeEvt()
    {
        UIEventListener.Get(_buttons._acception.button.gameObject).onClick += (obj) =>
        {
            // Hides the empty-list label first; the tab methods turn it back on only if their list
            // is empty.
            _viewFriendNullLabel.gameObject.SetActive(false);
            showFriendAcceptList();
        };

        UIEventListener.Get(_buttons._view.button.gameObject).onClick += (obj) =>
        {
            _viewFriendNullLabel.gameObject.SetActive(false);
            showFriendViewList();
        };

        UIEventListener.Get(_buttons._search.button.gameObject).onClick += (obj) =>
        {
            _viewFriendNullLabel.gameObject.SetActive(false);
            showSearchFriend();
        };
        

        _ringScrollView.updateWidgetsEvt += (box, infoObjects) =>
        {
            // Turns the recycled row objects into their info-view components before filling them.
            var infoViews = infoObjects.Select((x) => x.GetComponent<GUI_TownB_FriendInfoView>()).ToArray();

            onUpdateInfoView(box, infoViews);
        };
    }

    void showServerErrorAlert(SERVER_CODE code)
    {

        var alert = GUI_TownB_AlertWindowEx.Instance.contents.alertBasic;
        alert.thisWindow.panelDepth = 1000;
        // 0 is passed as the friend result, so only the server code describes the error.
        alert.showServerCommonError(0, code);
    }

#region // フレンドID入力イベント
    /// <summary>フレンドID入力イベント</summary>
    public void OnChangeInputID()
    {
    }
    public void OnSubmitInputID()
    {
    }
    private void OnSelectInputID()
    {
        _inputFriendID.label.text = ConvertFriendID(_inputFriendID.value);
    }
    private void OnDeselectInputID()
    {
        _inputFriendID.label.text = ConvertFriendID(_inputFriendID.value);
    }
    /// <summary>フレンドIDを変換</summary>
    private string ConvertFriendID(string s)
    {
        // Empty input is returned as is. Longer input is cut to nine characters before parsing.
        if (s.Length <= 0) return s;
        if (s.Length>9){ s = s.Substring(0, 9); }  // 9文字までにして作り直す　（ユーザーが10文字以上を直接コピペ入力する可能性があるため。）

        // Parses with thousands separators allowed, pads to nine digits and regroups. Input
        // "12345" gives "000,012,345".
        string tmp = string.Format("{0:D9}", (int.Parse(s, System.Globalization.NumberStyles.AllowThousands)));
        return tmp.Substring(0, 3) + "," + tmp.Substring(3, 3) + "," + tmp.Substring(6, 3);
    }
    #endregion


    #region // フレンド申請一括削除
    /// <summary>フレンド申請一括削除</summary>
    public void OnClickAllDeleteButton()
    {
        var alert = GUI_TownB_AlertWindowEx.Instance.contents.alertConfirmBasic;
        alert.thisWindow.panelDepth = 1000;
        alert.cancelbuttonColor = GUIEnum.ButtonColor.deepRed;
        alert.closeOnly = false;
        // The request happens only if the user confirms. The null final argument is passed for the
        // other choice.
        alert.show("まとめて削除の確認", "全てのユーザーからのフレンド申請を削除します。\n削除したフレンド申請は元に戻せませんが\n本当によろしいですか？", "削除する", "やめる", () =>
        {
            SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.communicating = true;
            // Rejects every pending request in a single call. Only after a successful reply is the
            // local list cleared and the empty request tab redrawn.
            ShareFriendDB.Instance.RejectFriendAsync(_friendRequests.ToArray(), (code, result) =>
            {
                SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.communicating = false;
                if (ShowErrorDialog(code, result)) { return; }
                ShareAction.Instance.GameAction(ACTION.REMOVE);
            	_friendRequests.Clear();
                showFriendAcceptList();
            });
        }, null);
    }
    #endregion
    #region // フレンド検索ボタン
    /// <summary>フレンド検索ボタン</summary>
    public void OnClickSearchButton()
    {
        var alert = GUI_TownB_AlertWindowEx.Instance.contents.alertBasic;
        alert.thisWindow.panelDepth = 1000;

        // IDが未記入の場合は警告を表示して終了
        if (_inputFriendID.value == string.Empty)
        {
            alert.show("入力エラー", "ユーザーIDが入力されていません。\nユーザーIDを入力してください。");
            return;
        }

        // Strips the commas from the grouped form, so "000,012,345" is searched as 12345.
        int searchUserId = int.Parse(_inputFriendID.value.Replace(",", string.Empty));
        SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.communicating = true;
        ShareFriendDB.Instance.SearchFriendAsyc(searchUserId, (friendData, result,code) =>
        {
            SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.communicating = false;
            // Known search outcomes get their own messages first. Any other non-OK result falls
            // through to ShowErrorDialog, and only a full success offers to send a request.
            switch (result)
            {
                // 検索したIDが存在しない場合
                case SERVER_FRIEND_CODE.SEARCH_NOT_EXIST:
                    alert.show("入力エラー", "有効なユーザーIDではありません。\n再度確認して入力してください。");
                    break;
                    // 自分のIDを検索した場合
                case SERVER_FRIEND_CODE.SEARCH_SELF:
                    alert.show("入力エラー", "自分のユーザーIDです。\nユーザーIDを入力しなおしてください。");
                    break;

                default:
                    if (ShowErrorDialog(result, code)) { return; }

                    var info = GUI_TownB_AlertWindowEx.Instance.contents.alertFriendChara;
                    info.thisWindow.panelDepth = controller.panel.depth - 1;


                    info.ShowFriendRequest(friendData, () =>
                    {
                        AcceptRequest(friendData);
                    });

                    break;
            }
        });
    }
    #endregion

    #region // コピーボタン
    /// <summary>ユーザーID２のコピーボタン</summary>
    public void OnClickCopyButton()
    {
        // Copies the ID as shown, with commas.
        ClipBoard.Copy(this._myIDArea.text);
        var alert = GUI_TownB_AlertWindowEx.Instance.contents.alertBasic;
        alert.thisWindow.panelDepth = 1000;
        alert.show("コピー完了", "ユーザーIDをコピーしました。");
    }
    #endregion

    #region // 申請を承ボタン
    /// <summary>申請を承ボタン</summary>
    /// <param name="data">申請を承ボタン</param>
    void AcceptApproval(FriendData data)
    {
        SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.communicating = true;
        ShareFriendDB.Instance.AcceptFriendAsync(data, (result, code) =>
        {
            SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.communicating = false;

            var alert = GUI_TownB_AlertWindowEx.Instance.contents.alertBasic;
            alert.thisWindow.panelDepth = 1000;

            // The two limit cases are handled before ShowErrorDialog so they get specific messages
            // instead of the generic error.
            switch (result)
            {
                // 自分がフレンド上限数に達している場合
                case SERVER_FRIEND_CODE.ACCEPT_OVER_LIMIT:
                    ShareAction.Instance.GameAction(ACTION.TAP);
                    alert.show("フレンドがいっぱいです", "フレンド人数が上限に達しているため\nこれ以上フレンド登録することはできません。");
                    break;

                // 相手がフレンド上限数に達している場合
                case SERVER_FRIEND_CODE.ACCEPT_OVER_LIMIT_OTHER:
                    ShareAction.Instance.GameAction(ACTION.TAP);
                    alert.show("相手のフレンドがいっぱいです", "相手のフレンド人数が上限に達しているため\nフレンド登録できませんでした。");
                    break;

                default:
                    if (ShowErrorDialog(result, code)) { return; }

                    ShareAction.Instance.GameAction(ACTION.OK);

                    // Moves the friend from the request list to the friend list locally instead of
                    // fetching both lists again.
                    _friends.Add(data);
                    _friendRequests.Remove(data);

                    // 現在のソートタイプの順番にする
                    var __sortFriends = sortFriends.ToList();
                    var sortTarget = __sortFriends[selectSortType];
                    __sortFriends.RemoveAt(selectSortType);
                    __sortFriends.Insert(0, sortTarget);

                    var orderInfos = __sortFriends.Select((x) =>
                    {
                        return orderInfo(x);
                    }).ToArray();

                    _friends = ShareUtils.OrdersBy(_friends, orderInfos).ToList();

                    // Redrawing the request tab also refreshes friendCount and the pending-request
                    // badge.
                    showFriendAcceptList();
                    break;
            }
        });
    }
    #endregion

    #region // 申請を承・削除ボタン
    /// <summary>申請を承・削除ボタン</summary>
    /// <param name="data">申請を承・削除ボタン</param>
    void AcceptApprovalDelete(FriendData data)
    {
        SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.communicating = true;
        ShareFriendDB.Instance.RejectFriendAsync(new[] { data }, (result, code) =>
        {
            SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.communicating = false;
            if (ShowErrorDialog(result, code)) { return; }

            ShareAction.Instance.GameAction(ACTION.REMOVE);

            // Removes the rejected request locally and redraws the request tab, which updates the
            // badge and bulk-delete button.
            _friendRequests.Remove(data);
            showFriendAcceptList();
        });
    }
    #endregion

    #region // 削除ボタン
    /// <summary>削除ボタン</summary>
    /// <param name="frindData">削除ボタン</param>
    void AcceptDelete(FriendData frindData)
    {
        SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.communicating = true;
        ShareFriendDB.Instance.DeleteFriendAsync(frindData, (result,code) =>
        {
            SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.communicating = false;
            if (ShowErrorDialog(result,code)) { return; }

            ShareAction.Instance.GameAction(ACTION.REMOVE);

            // Removes the friend locally and redraws the list, which refreshes friendCount.
            _friends.Remove(frindData);
            showFriendViewList();
        });
    }
    #endregion

    #region // フレンド申請ボタン
    /// <summary>フレンド申請ボタン</summary>
    /// <param name="data">フレンド申請ボタン</param>
    void AcceptRequest(FriendData data)
    {
        SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.communicating = true;
        ShareFriendDB.Instance.ApplyFriendAsync(data.FriendCode, (result,code) =>
        {
            var alert = GUI_TownB_AlertWindowEx.Instance.contents.alertBasic;
            alert.thisWindow.panelDepth = 1000;

            SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.communicating = false;
            // The specific apply results are checked before ShowErrorDialog so each gets its own
            // message.
            switch (result)
            {
                // フレンド（申請者）がフレンド上限数に達している場合
                case SERVER_FRIEND_CODE.APPLY_OVER_LIMIT:
                    alert.show("フレンドがいっぱいです", "フレンド人数が上限に達しているため\nこれ以上フレンド登録することはできません。");
                    break;

                // フレンド申請を出していた場合
                case SERVER_FRIEND_CODE.APPLY_BAD_STATUS:
                    alert.show("フレンド申請済みです", "このユーザーにはフレンド申請済みです。");
                    break;

                // フレンド申請を出されていた場合
                case SERVER_FRIEND_CODE.APPLY_BAD_STATUS2:
                    alert.show("フレンド申請されています", "このユーザーからフレンド申請されています。\n承認するとフレンド登録できます。");
                    break;

                // フレンド友達の場合
                case SERVER_FRIEND_CODE.APPLY_ALREADY:
                    alert.show("フレンド登録済みです", "このユーザーはフレンド登録済みです。");
                    break;

                default:
                    if (ShowErrorDialog(result, code)) { return; }

                    ShareAction.Instance.GameAction(ACTION.OK);

                    alert.show("フレンド申請しました", "フレンド申請が完了しました。");
                    // Clears the typed ID only after a successful request.
                    _inputFriendID.value = string.Empty;
                    break;
            }
        });
    }
    #endregion

    /// <summary>
    /// Returns false only when both codes are OK. Otherwise it plays the tap action, shows the
    /// common error with the friend result as its number, and returns true so the caller stops.
    /// </summary>
    private bool ShowErrorDialog(SERVER_FRIEND_CODE resultData, SERVER_CODE serverCode)
    {
        // サーバ通信エラーチェック
        if ((resultData == SERVER_FRIEND_CODE.OK) && (serverCode == SERVER_CODE.OK))
        {
            return false;
        }

        ShareAction.Instance.GameAction(ACTION.TAP);
        var alert = GUI_TownB_AlertWindowEx.Instance.contents.alertBasic;
        alert.thisWindow.panelDepth = 1000;
        alert.showServerCommonError((int)resultData, serverCode);

        return true;
    }


    /// <summary>
    /// レイアウト設定
    /// </summary>
    /// <param name="_contentsLayout">コンテンツレイアウト</param>
    public override void setupLayout(GUI_TownB_ContentsLayout _contentsLayout, UIPanel _panel)
    {
        // The background follows the header on all four sides.
        _background.topAnchor.target = _contentsLayout.headerTransform;
        _background.rightAnchor.target = _contentsLayout.headerTransform;
        _background.bottomAnchor.target = _contentsLayout.headerTransform;
        _background.leftAnchor.target = _contentsLayout.headerTransform;

        var widget = _transRingScrollView.GetComponent<UIWidget>();
        // The list and the bulk-delete button follow the middle area on top, left and right only;
        // the bottom anchor is not set here.
        widget.topAnchor.target = _contentsLayout.middleTransform;
        widget.rightAnchor.target = _contentsLayout.middleTransform;
        widget.leftAnchor.target = _contentsLayout.middleTransform;

        widget = _buttons._allDelete.GetComponent<UIWidget>();
        widget.topAnchor.target = _contentsLayout.middleTransform;
        widget.rightAnchor.target = _contentsLayout.middleTransform;
        widget.leftAnchor.target = _contentsLayout.middleTransform;
    }
}
