/*
 * Drives the PvP reward screen, which has two tabs: a scrolling list of score-threshold rewards
 * and an HTML view of the ranking reward page. showReward fetches ranking info from the server. On
 * an error or an inactive ranking it shows an alert; otherwise it stores the info and tab choice
 * and opens the screen. showing then fills the period, score, next-threshold and rank labels and
 * switches to the chosen tab. Start waits two frames, stretches the reward anchor, and sets
 * m_BarAlive, which delayLayout and showRankingRewardCoroutine wait on.
 */
using System.Collections;
using System.Linq;
using Share;
using UnityEngine;

//====================================================================================================
///*!	@class	GUI_TownB_Reward
//	@brief	報酬画面
//*/
//====================================================================================================
public class GUI_TownB_Reward : GUI_TownB_Contents
{
	#region メソッド
	// Public *********************
	/// @brief 外部から呼ぶ際にはこちらを呼んでください
	public void showReward( RewardType inType )
	{
		var reward_type = inType;
		// The flag is set before the async call and cleared first in the callback, so it is reset
		// on both the error and success paths.
		SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.communicating = true;

		SharePvp.Instance.GetPvpRankingInfoAsync( ( inPvpRankingInfo, inPvpRankingDataList, inResult, inCode, inTaskCode ) =>
		{
			SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.communicating = false;
			// Code 0 and PVP_NOT_USER both count as success; any other code, or a nonzero task
			// code, shows the common server error and leaves the screen unopened.
			if( ( inCode != SERVER_PVP_CODE.PVP_NOT_USER && inCode != 0 ) || inTaskCode != 0 )
			{
				GUI_TownB_AlertBasic alertBasic = GUI_TownB_AlertWindowEx.Instance.contents.alertBasic;
				alertBasic.thisWindow.panelDepth = controller.panel.depth - 1;
				alertBasic.showServerCommonError( (int)inCode, inTaskCode );
				return;
			}

			pvpRankingInfo = inPvpRankingInfo;

			if( !( pvpRankingInfo.isActive ) )
			{
				GUI_TownB_AlertBasic alertBasic = GUI_TownB_AlertWindowEx.Instance.contents.alertBasic;
				alertBasic.thisWindow.panelDepth = controller.panel.depth - 1;
				// A ranking that is not active shows a pause notice and the screen is not opened.
				alertBasic.show( "ランキングは休止期間中です", "ランキングが休止期間中のため\nランキング画面は表示出来ません。" );
				return;
			}

			// The tab choice is stored only on success, just before opening, and showing reads
			// both it and pvpRankingInfo.
			rewardType = reward_type;
			controller.Open( GUIEnum.MainContents.Reward );
		} );
	}
	// Private ********************
	/// @brief 初期化
	public override void setupLayout( GUI_TownB_ContentsLayout inGUIMainLayout, UIPanel inWindowPanel )
	{
		m_RewardAnchor.leftAnchor.target	= inGUIMainLayout.middleTransform;
		m_RewardAnchor.bottomAnchor.target	= inWindowPanel.transform;
		m_RewardAnchor.topAnchor.target		= inGUIMainLayout.middleTransform;

		m_TabButtonAnchor.leftAnchor.target		= inGUIMainLayout.headerTransform;
		m_TabButtonAnchor.rightAnchor.target	= inGUIMainLayout.headerTransform;
		m_TabButtonAnchor.bottomAnchor.target	= inWindowPanel.transform;
		m_TabButtonAnchor.topAnchor.target		= inGUIMainLayout.headerTransform;
	}

	private void Awake()
	{
		observeEvt();
	}

	private IEnumerator Start()
	{
		yield return null;
		yield return null;
		// Waits two frames before reading the width. The anchor's x scale is the layout width over
		// the anchor width, e.g. 1280 / 640 gives 2.
		int resolution_width = controller.layout.middle.width;
		m_BarWidth = (float)resolution_width / m_RewardAnchor.width;
		m_RewardAnchor.transform.localScale = new Vector3( m_BarWidth, 1, 1);
		// Releases delayLayout and showRankingRewardCoroutine, which poll this flag every frame.
		m_BarAlive = true;
	}

	protected override void showing()
	{
		var start_date = pvpRankingInfo.rankingStartTime;
		var end_date = pvpRankingInfo.rankingEndTime;
		m_TermLabel.text	= string.Format( "{0}/{1}～{2}/{3}まで", start_date.Month, start_date.Day, end_date.Month, end_date.Day );
		m_ScoreLabel.text	= pvpRankingInfo.rankingPoint.ToString( "#,###0" );
		// Thresholds are sorted ascending by dropTime so the first one above the current points is
		// the next target.
		var rankingDataList = from x in pvpRankingInfo.rewardInformation.pvpRewardData
							  orderby x.dropTime
							  select x;
		
		// The comparison is strict, so reaching a threshold exactly moves to the next one. For
		// example, 1200 points with thresholds 1000, 1500 and 3000 gives "300".
		var rankingData = rankingDataList.FirstOrDefault( inData => { return( pvpRankingInfo.rankingPoint < inData.dropTime) ; });
		if( null == rankingData )
		{
			// Points at or above the highest threshold leave no next target.
			m_NextScoreLabel.text = "--";
		}
		else
		{
			m_NextScoreLabel.text = (rankingData.dropTime - pvpRankingInfo.rankingPoint).ToString( "#,###0" );
		}

		m_MyRankURL = pvpRankingInfo.rewardInformation.pvpReward;
		// Makes the next list-tab display scroll back to the top; showVsPointReward clears it
		// after one reset.
		m_RankingUpdateFlag = true;

		// One list row per threshold entry.
		mListView.count = pvpRankingInfo.rewardInformation.pvpRewardData.Length;

		switch( rewardType )
		{
		case RewardType.vsPoint:
			showVsPointReward();
			break;
		case RewardType.ranking:
			showRankingReward();
			break;
		}
		
		// A rank of zero or below is shown as "--".
		if( 0 < pvpRankingInfo.rank)
		{
			m_VSPointLabel.text = pvpRankingInfo.rank.ToString( "#,###0" );
		}
		else
		{
			m_VSPointLabel.text = "--";
		}
	}

	//! VSptランキング報酬一覧を表示
	private void showVsPointReward()
	{
		m_VSPointButtonInfo.isActiveButtonEnabled	= true;
		m_RankingButtonInfo.isActiveButtonEnabled	= false;
		
		mRewardListViewController.gameObject.SetActive( true );
		mRewardFrameController.gameObject.SetActive( false );
		mListView.gameObject.SetActive( true );
		m_RankScrollBar.gameObject.SetActive( true );	
		m_MyRankHtmlView.hide();

		// Layout runs once per component lifetime; later tab switches skip it.
		if( m_LayoutFlag )
		{
			StartCoroutine( delayLayout() );
			m_LayoutFlag = false;
		}

		if( m_RankingUpdateFlag )
		{
			StartCoroutine( delayResetPos() );
			m_RankingUpdateFlag = false;
		}
	}	
	
	IEnumerator delayLayout()
	{
		while( !m_BarAlive )
		{
			yield return null;
		}
		yield return null;
		UIPanel window = mListView.GetComponent<UIPanel>();
		// Scales the widgets so a tile fills the panel width, e.g. a 720 panel and a 360 tile give
		// a scale of 2.
		float widthScale = window.width / mListView.tileSize.x;
		mListView.wigetsScale = new Vector3( widthScale, widthScale, 1f );
		yield return null;
		yield return null;
		// After two more frames the panel's anchors are cleared, so it stops following its anchor
		// targets and keeps its current rect.
		window.leftAnchor.target	= null;
		window.rightAnchor.target	= null;
		window.bottomAnchor.target	= null;
		window.topAnchor.target		= null;
	}

	IEnumerator delayResetPos()
	{
		mListView.updatePosition( 0f );
		yield break;
	}

	//! ランキング報酬一覧を表示
	private void showRankingReward()
	{
		m_VSPointButtonInfo.isActiveButtonEnabled	= false;
		m_RankingButtonInfo.isActiveButtonEnabled	= true;

		mRewardListViewController.gameObject.SetActive( false );
		mRewardFrameController.gameObject.SetActive( true );
		mListView.gameObject.SetActive( false );
		m_RankScrollBar.gameObject.SetActive( false );
		
		IEnumerator routine = null;
		// routine is assigned before the lambda runs, so the callback stops this same coroutine
		// once the HTML view has been shown.
		routine = showRankingRewardCoroutine(() => { StopCoroutine( routine ); }); 
		StartCoroutine( routine );

	}
	IEnumerator showRankingRewardCoroutine(System.Action onComplete)
	{
		while( !m_BarAlive )
		{
			yield return null;
		}
		// Opens the page only after Start has set m_BarAlive, using the URL stored by the last
		// showing call.
		m_MyRankHtmlView.show( m_MyRankURL );
		if( null != onComplete )
		{
			onComplete();
		}
	}

	//! 報酬ボタンのリスナーたち
	private void observeEvt()
	{
		UIEventListener.Get( m_VSPointButtonInfo.button.gameObject ).onClick += delegate( GameObject inObject )
		{
			showVsPointReward();
		};
		
		UIEventListener.Get( m_RankingButtonInfo.button.gameObject ).onClick += delegate( GameObject inObject )
		{
			showRankingReward();
		};

		// inInex is the data index of the first widget passed; widget i shows pvpRewardData[inInex
		// + i], and each widget is a six-cell reward row.
		mListView.updateWidgetsEvt += ( inInex, inWidgets ) =>
		{
			for( int i = 0 ; i < inWidgets.Length ; ++i )
			{
				var data = pvpRankingInfo.rewardInformation.pvpRewardData[ inInex + i ];
				var item = inWidgets[ i ].GetComponent<GUI_TownB_RewardListView>();
				item.targetScoreLabelText = data.dropTime;
				item.set( data.pvpRewardItem );
				// Marks thresholds already reached: a dropTime of 1000 with 1000 points is active.
				item.currentScoreLabelActive = data.dropTime <= pvpRankingInfo.rankingPoint ? true : false;
			}
		};
	}
	#endregion

	#region メンバ

	#region 定数
	public enum RewardType
	{
		vsPoint,
		ranking,
	}
	#endregion

	#region プロパティ
	#endregion

	#region フィールド
	//----- インスペクタ設定 -----

	[SerializeField]
	private ButtonInfo		m_VSPointButtonInfo;
	[SerializeField]
	private ButtonInfo		m_RankingButtonInfo;
	[SerializeField]
	private kgRingScrollView	mListView;
	[SerializeField]
	private UIScrollBar		m_RankScrollBar;
	[SerializeField]
	private kgHtmlView		m_MyRankHtmlView;
	[SerializeField]
	private GUI_TownB_RewardListView	mRewardListViewController;
	[SerializeField]
	private UIWidget		mRewardFrameController;
	[SerializeField]
	private UIWidget		m_RewardAnchor;
	[SerializeField]
	private UIWidget		m_TabButtonAnchor;
	[SerializeField]
	private UILabel			m_TermLabel;
	[SerializeField]
	private UILabel			m_ScoreLabel;
	[SerializeField]
	private UILabel			m_NextScoreLabel;
	[SerializeField]
	private UILabel			m_VSPointLabel;
	//----- インスペクタ設定 -----
	//! サーバーから情報取って
	private PvpRankingInformation	pvpRankingInfo;
	//! どちらに、報酬情報を切り替えるか
	private RewardType				rewardType;
	// フラグいっぱい
	private string					m_MyRankURL;
	private bool					m_RankingUpdateFlag = true;
	private bool					m_BarAlive			= false;
	private bool					m_LayoutFlag		= true;
	private float					m_BarWidth			= 0f;
	
	#endregion

	#region メソッド

	#endregion

	#region Nested
	[System.Serializable]
	private class ButtonInfo
	{
		#region プロパティ
		public GUI_BasicButtonAnimation button
		{
			get { return m_Button; }
		}

		/// <summary>
		/// A tab's button state is simply whether its GameObject is active; each show method turns
		/// on its own tab's button and turns off the other.
		/// </summary>
		public bool isActiveButtonEnabled
		{
			get { return m_Button.gameObject.activeSelf;	}
			set { m_Button.gameObject.SetActive( value );	}
		}
		#endregion

		#region フィールド
		//  管理
		[SerializeField]
		private GUI_BasicButtonAnimation m_Button;
		#endregion
	}
	#endregion
	#endregion
}
