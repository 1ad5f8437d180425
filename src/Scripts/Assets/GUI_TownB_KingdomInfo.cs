/*
 * Shows and edits the player's kingdom profile. Awake wires the name input, the edit button and
 * the two area selectors, whose handlers update the local playerName, livingArea and homeTownArea.
 * Start copies the name, areas and castle figures from ShareFactoryDB's castle data into labels,
 * the input and the selectors. Nothing is sent while the screen is open. checkCloseAsync posts the
 * input's name and the two chosen areas in one update and reports through onClosed whether closing
 * may go ahead. Every reply path calls Start again, re-reading the castle data.
 */
using UnityEngine;
using Share;

public partial class GUI_TownB_KingdomInfo : GUI_TownB_Contents
{
	#region constant
	private enum InputData_e
	{
		playerName,
	}

	private enum SelectData_e
	{
		livingArea,			// 活動地域
		homeTownArea,		// 本拠地所在地
	}

	/// プレイヤー名の最大文字数
	public const int maxPlayerNameCount = 10;
	#endregion	// constant


	#region serialize member
	// プレイヤー名
	[SerializeField] private UIInput ibc;

	/// 活動地域地選択
	[SerializeField] private GUI_TownB_AreaSelection ibe;

	/// 本拠地所在地選択
	[SerializeField] private GUI_TownB_AreaSelection ibf;

	// プレイヤーID
	[SerializeField] private UILabel ࢲ;

	// 兵士生産力
	[SerializeField] private UILabel iba;

	// 総人口
	[SerializeField] private UILabel ibb;

	// 名声
	[SerializeField] private UILabel ࡳ;

	/// プレイヤー名編集ボタン
	[SerializeField] private UIButton ibd;
	#endregion	// serialize member



	#region member variable
	/// 王宮データのキャッシュ
	private Share.CastleData castleData;

	private string playerName;
	private Share.AREA livingArea;		// プレイヤー活動地域エリア
	private Share.AREA homeTownArea;		// 本拠地所在地エリア
	#endregion	// member variable



	#region Unity function
	private void Awake()
	{
		// プレイヤー名選択の初期化
		initPlayerName();

		// イベント
		observeEvt();
	}

	private void Start()
	{
		// 王宮情報取得
		castleData = ShareFactoryDB.Instance.GetCastleData();
		
		// livingArea and homeTownArea are what the selector handlers compare against and what
		// checkCloseAsync sends, so calling Start again resets any unsent area choice.
		playerName		= castleData.UserName;					// プレイヤー名を取得する
		livingArea	= castleData.Area;		// 活動地域エリア
		homeTownArea	= castleData.Area2;		// 本拠地エリア

		ࢲ.text		= SharePlayerDB.instance.GetPlayerData().ID.ToString();									// プレイヤーID
		// The format "#,###0" groups thousands, e.g. 12345 shows as 12,345 and 0 as 0.
		iba.text		= castleData.SoldierProduction.ToString("#,###0");						// 魔力
		ibb.text		= castleData.maxPopulation.ToString("#,###0");			// スタミナ
		// Shown as current over required, e.g. Fame 1500 and RequiredFame 3000 give "1,500 /
		// 3,000".
		ࡳ.text	= string.Format("{0:#,###0} / {1:#,###0}", castleData.Fame, castleData.RequiredFame);	// スコア

		ibc.value					= castleData.UserName;			// プレイヤー名
		ibe.SelectArea	= castleData.Area;			// 活動地域
		ibf.SelectArea	= castleData.Area2;			// 本拠地所在地
	}
	#endregion	// Unity function

	#region method
	//------------------------------------------------------------
	// 閉じ処理
	//------------------------------------------------------------
	public override bool checkCloseAsync( System.Action<bool> onClosed )
	{
		// ローディング画面を表示する
		GUI_ServerCommunicate.Instance.communicating = true;

		// プロフィール情報の上書き
		ShareFactoryDB.Instance.UpdateCastleDataAsync (
			ibc.value,			// プレイヤー名
			livingArea,		// 活動地域
			homeTownArea,		// 本拠地所在地
			(titleCode,serverCode) => 
			{
				// ローディング画面を非表示にする
				GUI_ServerCommunicate.Instance.communicating = false;

				// Runs only when the server replies. The alert's panel depth is set to 650 before
				// any message is shown.
				GUI_TownB_AlertBasic alert = GUI_TownB_AlertWindowEx.Instance.contents.alertBasic;
				alert.thisWindow.panelDepth = 650;

				// サーバー側のエラー
				if (serverCode != SERVER_CODE.OK || titleCode != SERVER_TITLE_CODE.OK) {
					// A bad serverCode takes priority over the title code. Both failure paths end
					// with onClosed(false), keeping the screen open, after Start replaces the
					// typed name with the stored one.
					if( serverCode != SERVER_CODE.OK ) {
						alert.showServerCommonError(( int )titleCode, serverCode, null);

						// 表示を戻す
						Start();

						// クローズ処理終了
						onClosed( false );
					}
					else if( titleCode != SERVER_TITLE_CODE.OK ) {
						// 使用不可文字がある場合
						switch( titleCode ){
							// Rejected letters or words and an empty name get their own messages;
							// any other title code falls through to the common server error.
							case SERVER_TITLE_CODE.PROFILE_INCLUDE_NG_LETTER_IN_USER_NAME:
							case SERVER_TITLE_CODE.PROFILE_INCLUDE_NG_WORD_IN_USER_NAME:
								alert.show(
									"使えない文字がありました",
									"使えない文字が含まれています。\nもう一度入力しなおしてください。"
								);
								break;
							case SERVER_TITLE_CODE.PROFILE_NOT_INPUT_USER_NAME:
								alert.show(
									"入力エラー",
									"名前が入力されていません。\n入力しなおしてください。"
								);
								break;
							default:
								alert.showServerCommonError( ( int )titleCode, serverCode, null );
								break;
						}
						
						// 表示を戻す
						Start();
						
						// クローズ処理終了
						onClosed( false );
					}
				}
				else {
					// 表示を戻す
					Start();
					
					// クローズ処理終了
					onClosed( true );
				}
			}
		);

		// Always returns true at once; the real outcome arrives later through onClosed.
		return true;
	}

	//------------------------------------------------------------
	// レイアウトを設定する
	//------------------------------------------------------------
	public override void setupLayout( GUI_TownB_ContentsLayout layout, UIPanel panel )
	{
		// Only the top, left and right edges are anchored to the panel; the bottom anchor is left
		// as it is.
		var widget = GetComponent<UIWidget>();
		widget.topAnchor.target		= panel.transform;
		widget.leftAnchor.target	= panel.transform;
		widget.rightAnchor.target	= panel.transform;
	}

	//------------------------------------------------------------
	// イベントを取得する
	//------------------------------------------------------------
	private void observeEvt()
	{
		// 活動地域選択更新イベント
		ibe.onSelected += (area) =>
		{
			// Only a real change stores the area and shows the notice, so picking the current area
			// again shows no alert.
			if (livingArea != area)
			{
				livingArea = area;
				showChangeAreaAlert();
			}
		};

		// 本拠地所在地選択更新イベント
		ibf.onSelected += (area) =>
		{
			if (homeTownArea != area)
			{
				homeTownArea = area;
				showChangeAreaAlert();
			}
		};

		// プレイヤー名編集ボタン
		UIEventListener.Get(ibd.gameObject).onClick += (go) =>
		{
			// The edit button only focuses the input; length and empty checks run on submit.
			ibc.isSelected = true;
		};
	}
	
	//------------------------------------------------------------
	// 地域変更時の注意喚起ダイアログを表示する
	//------------------------------------------------------------
	private void showChangeAreaAlert()
	{
		var alert = GUI_TownB_AlertWindowEx.Instance.contents.alertBasic;
		alert.thisWindow.panelDepth = 650;
		alert.show("地域の設定を変更しました", "地域の設定は\n次回ランキング開始時に有効になります。");
	}

	#region player name
	//------------------------------------------------------------
	// プレイヤー名の初期化
	//------------------------------------------------------------
	private void initPlayerName()
	{
		// フォーカスを外したとき
		ibc.onSubmit.Add( new EventDelegate( () => {
			// 長さの調整
			if( maxPlayerNameCount < ibc.value.Length ) {
				// Names longer than maxPlayerNameCount are cut, e.g. a 13-character entry keeps
				// its first 10.
				ibc.value = ibc.value.Substring( 0, maxPlayerNameCount );
			}
			
			// なにも入力されてない場合
			if ( ibc.value == string.Empty ) {
				// An empty entry is replaced by a fixed default name, so this handler never stores
				// an empty playerName.
				ibc.value = "ムゲンナイツ";
			}

			// 名前を保存する
			playerName = ibc.value;
			
			// 名前の表示を入力する
			ibc.label.text = ibc.value;
		} ) );

		// ユーザー名をタップしたとき
		UIEventListener.Get(ibc.gameObject ).onClick += ( go ) => {
			// 名前を戻す
			ibc.value = playerName;
			// The line above resets the input to playerName, the last submitted name, so text
			// typed but not submitted is dropped when the field is tapped again.
			ShareAction.Instance.GameAction( Share.ACTION.TAP );
		};
	}
	#endregion	// player name
	#endregion	// method
}
