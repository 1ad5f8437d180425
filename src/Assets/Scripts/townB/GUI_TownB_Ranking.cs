/*
 * Fetches the ranking summary and the first page of rows from the server, then opens the ranking
 * screen, which shows either a closed-period message, an "aggregating" message, or the scrolling
 * list with its filters. showRanking fills _info, _dataList and the paging fields before it opens
 * the screen, and showing reads them. Selecting a type or filter, or pressing the higher/lower
 * buttons, changes a cached request for the current type and sends it through onSearch. onSearch
 * swaps in the returned rows and moves the ring view. The handler Awake registers fills each
 * visible widget from _dataList.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using evrovel.unity.linq;

public partial class GUI_TownB_Ranking : GUI_TownB_Contents {
	
	//--------------------------------------------------

	[System.Serializable]
	partial class SideContents
	{
		/// <summary>
		/// Shown only when _info.lastResultUrl is non-empty; clicking it opens that URL in a full
		/// HTML window.
		/// </summary>
		[SerializeField]
		public UIButton _btPrevResult;
		
		[SerializeField]
		public UIButton _btReward;

		[SerializeField]
		public GUI_TownB_PvpSelection _selection; //フィルタ群
		
		[SerializeField]
		public GameObject[] _hideNotExecute;//ランキング期間外の場合に非表示にするゲームオブジェクト

		[SerializeField]
		public GameObject[] _hideMakingUp;//ランキング集計中の場合に非表示にするゲームオブジェクト

		[SerializeField]
		public UILabel _period;

		[SerializeField]
		public UIWidget _layout;

		/// <summary>
		/// Each non-null object in _hideNotExecute is set active exactly when value is true.
		/// </summary>
		public void setExecute( bool value )
		{
			foreach(GameObject go in _hideNotExecute)
			{
				if( go == null ){
					continue;
				}
				go.SetActive( value );
			}
		}
		
		/// <summary>
		/// Inverse of setExecute: the objects are hidden while value (aggregating) is true.
		/// </summary>
		public void setMakeUpState( bool value )
		{
			foreach(GameObject go in _hideMakingUp)
			{
				if( go == null ){
					continue;
				}
				go.SetActive( !value );
			}
		}

		public void setPeriod( System.DateTime sPeriod, System.DateTime ePeroid )
		{
			// Only month and day are printed; a start of March 5 and an end of March 12 gives
			// "3/5～3/12".
			_period.text = string.Format( "ランキング期間：{0}/{1}～{2}/{3}まで",
												sPeriod.Month,sPeriod.Day,
												ePeroid.Month,ePeroid.Day );
		}

		[System.Serializable]
		public class Filter
		{
			public UIButton _btShowSelection;
		}
	}
	
	[SerializeField]
	SideContents _side;

	//--------------------------------------------------

	[System.Serializable]
	partial class DataView
	{
		public UIButton _btHighOrder;
		public UIButton _btLowOrder;

		public kgRingScrollView _ringView;
		public UIWidget _layout;
		public UISprite _background;
		public UILabel _message;

		public void resize()
		{
			// Horizontal stretch factor: a 600-wide layout over a 400-wide background gives 1.5.
			// The background is stretched only in x, while ring widgets are scaled equally in x
			// and y.
			float scale = (float)_layout.width / (float)_background.width;
			_background.transform.localScale = new Vector3( scale, 1.0f, 1.0f );
			_ringView.wigetsScale = new Vector3( scale, scale, 1.0f );
		}
		/// <summary>
		/// The message is always shown opposite to the list controls. Both setters overwrite its
		/// text, so the text comes from whichever was called last.
		/// </summary>
		public void setExecute( bool value )
		{
			_btHighOrder.gameObject.SetActive( value );
			_btLowOrder.gameObject.SetActive( value );
			_background.gameObject.SetActive( value );
			_ringView.gameObject.SetActive( value );
			_message.gameObject.SetActive( !value );

			_message.text = "ただいまランキング休止期間中です。";
		}
		
		public void setMakeUpState( bool value )
		{
			_btHighOrder.gameObject.SetActive( !value );
			_btLowOrder.gameObject.SetActive( !value );
			_background.gameObject.SetActive( !value );
			_ringView.gameObject.SetActive( !value );
			_message.gameObject.SetActive( value );
			
			_message.text = "ただいまランキング集計中です。";
		}
	}
	
	[SerializeField]
	DataView _data;
	
	//--------------------------------------------------

	Share.PvpRankingInformation _info;
	
	/// <summary>
	/// Rows currently loaded. updateWidgetsEvt reads them by scroll index, and onSearch replaces
	/// them only when a search returns rows.
	/// </summary>
	Share.PvpRankingData[] _dataList;
	/// <summary>
	/// Compared by reference in the type handler. Its filter selection and scroll values are
	/// written back after successful searches.
	/// </summary>
	Share.PvpRankingType _curType;
	
	/// <summary>
	/// One request per rankingTypeId, built in showing. Each entry is changed in place by later
	/// searches, so a type keeps its last filter, fetch type and start index.
	/// </summary>
	Dictionary< int, Share.PvpGetRankingPostData > _dictPostData;
	
	int _masterTitle = 0;	//タイトルマスタ
	/// <summary>
	/// Set from the summary's "my" value, later from a search's "length", and passed to updateData
	/// as the scroll position.
	/// </summary>
	int _rankBasisPoint = 0;//順位の開始
	/// <summary>
	/// First index of the loaded page; the higher/lower buttons step from it by Paging.
	/// </summary>
	int _pageStart = 0;	//表示中のページの開始インデックス
	const int PAGING = 100;	//1回の取得数

	string _helpKey;

	/// <summary>
	/// True when the summary call returned PVP_NOT_USER with an OK server code.
	/// </summary>
	bool m_rankingMakeUp;
	//--------------------------------------------------

	public void showRanking()
	{
		SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.communicating = true;
 		SharePvp.Instance.GetPvpRankingInfoAsync( (info,list,my,code,enumCode)=>{
			SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.communicating = false;
			m_rankingMakeUp = false;
			// This combination is treated as aggregating rather than as an error, so the data is
			// still stored and the screen opened.
			if( code == Share.SERVER_PVP_CODE.PVP_NOT_USER && enumCode == Share.SERVER_CODE.OK ){
				m_rankingMakeUp = true;
			}else if( code != Share.SERVER_PVP_CODE.OK || enumCode != Share.SERVER_CODE.OK ){
				GUI_TownB_AlertBasic alert = GUI_TownB_AlertWindowEx.Instance.contents.alertBasic;
				alert.thisWindow.panelDepth = controller.panel.depth - 1;
				alert.showServerCommonError( (int)code, enumCode );
				return;
			}
			_info = info;
			
			_masterTitle = _info.seasonId;
			_rankBasisPoint = my;
			// With rank 250 and my 100 this gives 249 - 100 = 149. A negative result is clamped to
			// 0.
			_pageStart = Mathf.Max( 0, _info.rank - 1 - my );
			
			_dataList = list;

			_helpKey = _info.isActive ? "ranking" : "rankingNotExec";
			controller.Open( GUIEnum.MainContents.Ranking );

		});
	}


	public override void setupLayout( GUI_TownB_ContentsLayout screen, UIPanel clippingPanel )
	{
		// All four sides follow the screen's middle transform; the data layout below leaves its
		// left anchor as it is.
		this._side._layout.leftAnchor.target = screen.middleTransform;
		this._side._layout.rightAnchor.target = screen.middleTransform;
		this._side._layout.bottomAnchor.target = screen.middleTransform;
		this._side._layout.topAnchor.target = screen.middleTransform;

		this._data._layout.rightAnchor.target = screen.middleTransform;
		this._data._layout.bottomAnchor.target = screen.middleTransform;
		this._data._layout.topAnchor.target = screen.middleTransform;
	}
	
	//--------------------------------------------------

	// Use this for initialization
	void Awake () {
		// Registered once per instance, before any data exists; the handlers read fields only when
		// they fire.
		observeEvt();
	}

	// Use this for initializationevent
	IEnumerator Start () {
		// Three frames pass so the anchored layouts have settled before resize reads their widths.
		yield return null;
		yield return null;
		yield return null;
		
		_data.resize();
		yield return null;

		// Clearing the ring panel's anchors fixes it at its resized bounds so later anchor updates
		// do not move it.
		UIPanel panel = _data._ringView.GetComponent<UIPanel>();
		panel.leftAnchor.target = null;
		panel.rightAnchor.target = null;
		panel.bottomAnchor.target = null;
		panel.topAnchor.target = null;

		//レイアウトが終わった後に座標をいじらないと意味が無い。かつ、データを貰った段階でVIEWを構築しないと
		//変になる。仕方が無いので、ここに移動。
		updateData( _dataList.kgIndexOf( (d)=>{ return d.viewFlag; } ) );
	}

	/// <summary>
	/// Raises the showing event.
	/// </summary>
	protected override void showing()
	{
		// Runs before any branch, including the early returns below.
		_info.ResetParameter(); //毎回リセットしておく

		// Closed period: the list gives way to the pause message. The early return skips the
		// empty-list alert at the end.
		if( !_info.isActive )
		{
			//実施期間外
			_side.setExecute(false);
			_data.setExecute(false);

			//前回のランキング情報が無い場合　前回のランキングの結果画像を非表示
			_side._btPrevResult.gameObject.SetActive( !string.IsNullOrEmpty(_info.lastResultUrl) );
			return;
		}
		else	//PVP対象のランキング情報がある
		{
			// Aggregating returns early as well, so neither the previous-result button nor the
			// empty-list check is updated on this path.
			if( m_rankingMakeUp )
			{	//ランキング集計中
				_side.setMakeUpState(true);
				_data.setMakeUpState(true);
				return;
			}
			else
			{
				_side.setExecute(true);
				_data.setExecute(true);
				_side.setMakeUpState(false);
				_data.setMakeUpState(false);

				//ランキングの開催期間を表示する
				_side.setPeriod( _info.rankingStartTime, _info.rankingEndTime );
		
				//選択肢のテキスト入力
				_side._selection.set( _info );

				//isNotUserのキャッシュ作成
				_dictPostData = new Dictionary<int, Share.PvpGetRankingPostData>();
				// Each package starts from the type's default filter with page size PAGING. A
				// repeated rankingTypeId overwrites the earlier entry.
				foreach( Share.PvpRankingType type in _info.rankingType )
				{
					Share.PvpGetRankingPostData package = new Share.PvpGetRankingPostData();
					package.rankingId = _info.seasonId;
					package.rankingType = type.rankingTypeId;
					package.FilterType = type.defaultFilterCategory;
					package.FilterId = type.defaultFilterId;
					package.Paging = PAGING;
					
					_dictPostData[ type.rankingTypeId ] = package;
				}

				//ランキングタイプのデフォルト値を見る
				_curType = _info.GetDefaultRankingType();

				//データの更新
				updateData( _rankBasisPoint );
			}
		}
			
		//前回のランキング情報が無い場合　前回のランキングの結果画像を非表示
		_side._btPrevResult.gameObject.SetActive( !string.IsNullOrEmpty(_info.lastResultUrl) );
			
		// Reached only on the active, non-aggregating path.
		if( _dataList.Length == 0 ){
			showRankingSearchError();
		}
		
	}

	//--------------------------------------------------

	void updateData( int manualSetNo = 0 ) {

		// Count must be set before updatePosition so the view knows how many rows it can scroll
		// to.
		_data._ringView.count = _dataList.Length;
		_data._ringView.updatePosition( manualSetNo);
	}

	//--------------------------------------------------
	

	void observeEvt() {
		//スクロールが動いたときのイベントを定義する
		_data._ringView.updateWidgetsEvt += (i,list)=>{
			
			// i is the data index of the first visible widget, so widget ii shows row i + ii.
			for( int ii = 0; ii < list.Length; ii++ )
			{
				Share.PvpRankingData data = _dataList[ i + ii ];
				GUI_TownB_PvpRankingData widget = list[ ii ].GetComponent<GUI_TownB_PvpRankingData>();

				widget.set( data );
			}
		};


		//フィルタの選択時
		_side._selection._selectionType.selectedEvt += ( select )=>
		{
			// 現在のランキングの選択SelectionのIndex
			int selection = select;

			//該当の要素の設定を取る
			Share.PvpRankingType type = _info.rankingType[ selection ];
						
			// Reselecting the current type only closes the selection without a request.
			if( _curType == type )
			{
				//いまと一緒だったら何もしない
				_side._selection.hide();
				return;
			}
			
			//一時的なものにしてデータを取ってくる
			Share.PvpGetRankingPostData data = _dictPostData[ type.rankingTypeId ];
			// A new type always starts from the top of its ranking.
			data.StartIdx = 0;
		
			// _curType and the selection text change only in this callback. On a failed request
			// the callback is never run, so the old type stays current.
			onSearch(data, true, ()=>{
			
				//探して値をセットした後、データを更新する
				_curType = type;
			
				_side._selection.changeType( selection );
				
				_side._selection.changeRanking();
			});
		};

		//ランキングフィルタの選択
		_side._selection._rankingDetail.selectedEvt += ( select )=>
		{
			// 現在のランキングフィルタの選択SelectionのIndex
			int selection = select;
			
			//該当の要素の設定を取る
			Share.PvpRankingFilter rank = _curType.filters[ selection ];
			
			// Writing into the cached package keeps this filter for the type in later paging
			// requests.
			Share.PvpGetRankingPostData data = _dictPostData[ _curType.rankingTypeId ];
			data.rankingFilterId = rank.filterId;
			data.fetchType = rank.fetchType;
			
			//置き換えた後の数値に更新する
			data.StartIdx = 0;
			
			onSearch(data, true, ()=>{
			
				//検索ばんとして値をセットした後、変更
				_curType.selectedFilterIndex = selection;
							
				_side._selection.changeRanking();
			});
		};

		//各フィルタの選択
		_side._selection._filterDetail.selectedEvt += (type, filter )=>{
			
			int sType = type;
			int sFilter = filter;
			
			//該当の要素の設定を取る
			Share.PvpFilter vf = _curType.GetFilter( sType, sFilter );
			// A null filter means the pair is out of range; the selection closes and nothing is
			// sent.
			if( vf == null )
			{
				//範囲外の場合は何もしない
				_side._selection.hide();
				return;
			}
			
			//一時的なものにしてデータを取ってくる
			Share.PvpGetRankingPostData data = _dictPostData[ _curType.rankingTypeId ];
			data.StartIdx = 0;
			data.FilterType = sType;
			data.FilterId = vf.filterId;
			
			// False keeps the selection open through onSearch; the callback closes it after
			// updating the check marks.
			onSearch(data, false, ()=>{
			
				//探して値をセットした後、データを更新する
				_curType.SetFilterScrollValue( sType, _side._selection._filterDetail.scrollValue );
				_curType.SetSelectedFilterIndex( sType, sFilter );

				_side._selection.changeFilter();

				_side._selection._filterDetail.updateCheckMarkAndAfterHide();
			});
			
		};



		//ランキングの上位ボタン
		UIEventListener.Get( _data._btHighOrder.gameObject ).onClick += (go)=>{

			Share.PvpGetRankingPostData data = _dictPostData[ _curType.rankingTypeId ];
			data.fetchType = Share.PVP_FETCH_TYPE.FREE;
			// With _pageStart 150 and Paging 100 the request starts at 50; with _pageStart 30 it
			// starts at 0.
			data.StartIdx = Mathf.Max( 0, _pageStart - data.Paging );
			
			onSearch(data, true, null);
			
		};
		
		//ランキングの下位ボタン
		UIEventListener.Get( _data._btLowOrder.gameObject ).onClick += (go)=>{

			Share.PvpGetRankingPostData data = _dictPostData[ _curType.rankingTypeId ];
			data.fetchType = Share.PVP_FETCH_TYPE.FREE;
			// No upper bound is applied here: 150 becomes 250. An empty FREE result leads to the
			// out-of-range alert in onSearch.
			data.StartIdx = _pageStart + data.Paging;
			
			onSearch(data, true, null);
		};

		//前回のランキング時
		UIEventListener.Get( _side._btPrevResult.gameObject ).onClick += (go)=>{

			SingletonMonoBehaviour<GUI_TownB_Properties>.Instance.showFullHtmlWindow( "前回のランキング結果", _info.lastResultUrl );
		};


		// Opens the controller's reward contents in ranking mode.
		UIEventListener.Get( _side._btReward.gameObject ).onClick += (go)=>{
			GUI_TownB_MainContentController content = controller;
			content.getContents<GUI_TownB_Reward>().showReward( GUI_TownB_Reward.RewardType.ranking );
		};
		
	}
	
	
	//--------------------------------------------------

	void onSearch( Share.PvpGetRankingPostData data, bool b, System.Action func = null )  {
		// When true, the selection is hidden after a successful response.
		bool hideSelect = b;
		
		//post用に代入をする
		Share.PvpGetRankingPostData postdata = data;

		//タイトルを入れる
		postdata.rankingId = _masterTitle;

		//通信開始
		SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.communicating = true;
		SharePvp.Instance.GetPvpRankingDataAsync( postdata, (list,my,length,code,enumCode)=>{

			//通信終了
			SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.communicating = false;
			
			// On failure a tap action plays and the alert sits one depth above the selection
			// panel. _dataList, the paging fields and func are left untouched.
			if(code != Share.SERVER_PVP_CODE.OK || enumCode != Share.SERVER_CODE.OK ){

				ShareAction.Instance.GameAction( Share.ACTION.TAP, null );
				
				GUI_TownB_AlertBasic alert = GUI_TownB_AlertWindowEx.Instance.contents.alertBasic;
				alert.thisWindow.panelDepth = _side._selection._panel.depth + 1;
				alert.showServerCommonError( (int)code, enumCode );

				return;
			}
			ShareAction.Instance.GameAction( Share.ACTION.SELECT, null );
			
			//結果を格納する
			_pageStart = my;
			// "my" becomes the page start and "length" the scroll position passed to updateData
			// below.
			_rankBasisPoint = length;
			
			if( hideSelect )
			{//コンボボックスを非表示にする
				_side._selection.hide();
			
			}
			
			//配列がないときの設定
			if( list.Length == 0 )
			{
				//ランキングの探索できません
				if(postdata.fetchType == Share.PVP_FETCH_TYPE.FREE) {
					// An empty FREE page is reported as out of range, and the old rows stay
					// loaded.
					showRankingSearchError();
				}else{
					// For other fetch types an empty result shows the aggregating message in place
					// of the list.
					_data.setMakeUpState(true);
				}
			}
			else
			{
				_dataList = list;
				_data.setMakeUpState(false);
				//データの更新
				updateData( length );
			}

			// The callback runs after any OK response, whether rows came back or not.
			if( func != null ){
				func();
			}
		});
	}

	void showRankingSearchError()
	{
		//絞込みの圏外警告
		GUI_TownB_AlertBasic alert = GUI_TownB_AlertWindowEx.Instance.contents.alertBasic;
		// Placed one depth below the controller panel, matching the summary error alert.
		alert.thisWindow.panelDepth = controller.panel.depth - 1;
		alert.show("ランキング圏外です","ランキング圏外のため\n順位サーチできません。");
	}

	//--------------------------------------------------
}
