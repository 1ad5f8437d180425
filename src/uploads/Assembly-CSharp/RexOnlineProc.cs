/*
 * Runs the game's online traffic as static coroutines on a singleton MonoBehaviour. Each coroutine
 * sends a request through WebAPI or a request class such as Barracks, Sell or Message and waits
 * for it. It then turns the outcome into a SERVER_CODE plus an area code, writes any success into
 * the local share databases, and calls the caller's callback last. CheckGeneric is the startup
 * pass; SetupPlayerProperties is the reload that several calls rerun after the server grants
 * something. Shared static state includes four maps from server uIdx to local indices, a busy flag
 * that serialises some requests, and per-call wait flags.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using RS;
using RS.SelvaTec;
using UnityEngine;
using Share;

public partial class RexOnlineProc : SingletonMonoBehaviour<RexOnlineProc>
{
	private const int CAMPAIGN_CODE_LENGTH = 10;

	//! サーバー管理番号(uIdx)の種類
	public enum uIdxType
	{
		/// <summary>
		/// The numeric order is sent to the server: Defense_ApplyDefense casts TROOPS and GUARDIAN
		/// to int as the type of each wave entry, so reordering these members changes what the
		/// server receives.
		/// </summary>
		TROOPS,
		GUARDIAN,
		ITEM,
		MESSAGE,
	}

	//! マルチプレイ版
	public static bool isMultiPlayVersion;

	//! 上限
	public static int maxRating;

	//! CESAランク再評価する日数
	public static int evaluationOfDay;

	//! CESAランク更新条件
	public static int evaluationNum;

	/// <summary>
	/// Filled by GetInfoURL from the support-info response together with helpURL and ruleURL; if
	/// that request errors, all three keep whatever they held before.
	/// </summary>
	public static string infoURL;

	public static string helpURL;

	public static string ruleURL;

	//! 法規情報の取得中
	public static bool isInfoURL_proc;

	private static DateTime lastServerTime;

	/// <summary>
	/// InitStates resets this to 1. CheckGeneric compares it with the title the caller expects, and
	/// on full success reports it back as the title code.
	/// </summary>
	public static int TitleChange;

	/// <summary>
	/// Set in CheckGeneric's last branch to the raw server result when the error code is neither OK
	/// nor a transport error.
	/// </summary>
	public static int ResultId;

	// Analyticsフラグの状態を取得中
	public static bool isGetOption_Analytics;

	// 認証モードと有効期限・タイトル遷移前ステータスを取得中
	private static bool isGetOption_KeyChainMode;
	/// <summary>
	/// CheckGeneric sets each of these flags to true before its request and loops until it turns
	/// false, so the response handling must clear it or startup stalls.
	/// </summary>
	private static bool isGetOption_TitleChange;

	// 課金ログイン中・年齢制限中
	private static bool isIabLogin;
	/// <summary>
	/// CheckGeneric copies this into the public isAgeStatus after the option requests finish.
	/// </summary>
	private static bool isAgeLimit;

	//! CESAランクごとの評価 (元の表はないので空)
	private static int[] evaluationRatingList = new int[0];

	public static DateTime serverDate;

	// リフレッシュトークンの状態
	public static bool isNewDeviceLogin;

	//ポップアップ表示中
	public static bool isDialog_NewDevice;

	/// <summary>
	/// InitStates puts this back to ShareTime.UTC_BASE on every reset.
	/// </summary>
	public static DateTime lastUpdateTime;

	//! ゲームを開始する
	public static bool isStartGame;

	private static long lastRequestHash;

	private static DateTime messageCheckTime;

	private static DateTime shopCheckTime;

	private static List<long> troopsUIdxList;
	private static List<long> guardianUIdxList;
	private static List<long> itemUIdxList;

	private static List<ItemStoreData> itemStoreDataList;
	private static List<ItemStoreData> weaponStoreDataList;
	private static List<ItemStoreData> crystalStoreDataList;

	private static int storeItemNum;

	private static int storeItemMax;

	//! Procが有効か
	private static bool isEnabled = false;

	//! 通信処理中か
	public static bool busy = false;

	//! 海外定額のCESAランク別制限額
	public static cesaLimitList[] _cesaLimit = new cesaLimitList[ 0 ];

	//! レーティング情報を取得済みか
	public static bool isGetRatingInfo = false;

	//! アプリストアURL
	public static string applicationStoreURL =
		"https://play.google.com/store/apps/details?id=com.example.app";

	//! 自社プリペイドカードの購入URL
	public static string payCardSalesURL = "http://www.publisher.example/legal/";

	// 国と年齢を取ってきたかどうか
	public static bool isResultCountry = false;

	//! 前回のデータの取得時間
	private static long BackupGetServerTimeHash = 0;

	//! 多言語対応版か
	public static bool isMultiLanguageVersion = false;

	// クライアント識別コード
	public static int clientCode = 0;

	// ゲーム機器識別子
	public static int appIdentifierCode = 0;

	// アイテムID
	private static List<int> rewardShopItemColIds = new List<int> ();

	//! 年齢制限が取得済みか
	public static bool isAgeStatus = false;

	public static bool isGetPvpInfo = false;

	public static bool isGetWorldBossInfo = false;

	public static bool isGetRankingInfo = false;

	public static bool isGetEventInfo = false;

	public static string openingUrl = string.Empty;

	public static int ResultCountry = 0;

	private static bool isGetMessagePush = false;

	private static int unReadMessageNum = 0;

	//! 受信箱のメッセージ
	private static MessageData[] MessageList = new MessageData[0];

	// REFIDXがなければ取得に行く
	private static Dictionary<long, int> deviTroopsList = new Dictionary<long, int>();
	/// <summary>
	/// Each map goes from a server uIdx to a local int index for one uIdxType. GetRefIndex adds a
	/// uIdx only if it is missing and picks an index that is not yet a value in that same map, so
	/// GetuIdx's reverse lookup finds at most one key per index.
	/// </summary>
	private static Dictionary<long, int> deviGuardianList = new Dictionary<long, int>();
	private static Dictionary<long, int> deviItemList = new Dictionary<long, int>();
	private static Dictionary<long, int> deviMessageList = new Dictionary<long, int>();

	/// <summary>
	/// One counter serves all four maps, but NextLocalIndex checks only the map being filled. A
	/// first troop gets 1; a first guardian then also gets 1, because 1 is not a value in the
	/// guardian map. Indices are unique within a type, not across types.
	/// </summary>
	private static int localIndex = 0;

	//! port checker実行済みか
	private static bool isPortCheckExec = false;

	private static bool isResultData = false;

	/// <summary>
	/// CheckGeneric sets this around the server-time fetch and waits for it to be false before
	/// syncing the client clock. InitStates clears it.
	/// </summary>
	private static bool isGetServerTime = false;

	private static bool isGetPortTime = false;

	//! 通信処理から返却されたコード
	private static int exception_ReturnParam = 0;

	//! 各APIの通信中フラグ
	private static bool isTroopsStatus = false;
	/// <summary>
	/// Each Update*, Shop_RegistBirth and Shop_Buy* coroutine sets its flag and then yields until
	/// it is false again. Troops_PowerUp clears is_CombineTroops in its own request callback; the
	/// other flags have to be cleared by the response handling for their request before the
	/// coroutine can report.
	/// </summary>
	private static bool isMaterial = false;
	private static bool isGuardianStatus = false;
	private static bool isCrystalStatus = false;
	private static bool isWeaponStatus = false;
	private static bool isWeaponMaterial = false;
	private static bool isAttributeSortie = false;
	private static bool isAttributeDefense = false;
	private static bool isAttributeBackpack = false;
	private static bool is_CombineTroops = false;
	private static bool isBirth = false;
	private static bool isShopPurchase = false;
	private static bool isStoreFramePurchase = false;

	//! 兵士合成の結果
	private static TroopsData[] combineResult_CombineResult = null;
	/// <summary>
	/// Cast to SUCCESS_GRADE when Troops_PowerUp reports; holds the synthResult of the last
	/// successful combine.
	/// </summary>
	private static int combineResult_GrandeResult = 0;
	/// <summary>
	/// Skill level gained by the last successful combine: the new SkillLevel minus the value saved
	/// before it was overwritten.
	/// </summary>
	private static int combineResult_DisRemaining = 0;
	/// <summary>
	/// Two entries, the base troop's stats before and after the last successful combine, in that
	/// order.
	/// </summary>
	private static GUI_TownB_TroopsCombineResult.TroopsLevelUpData[] combineResult_levelUp = null;
	/// <summary>
	/// How far LimitExceedMaxLevel rose in the last successful combine; 0 when the limit did not
	/// move.
	/// </summary>
	private static int combineResult_CombineLimitBreak = 0;

	//! 人口回復アイテム登録の結果
	private static ShopItemData[] productList_Charge = null;
	/// <summary>
	/// Reported by Shop_RegistBirth as SERVER_CHARGE_CODE alongside productList_Charge once isBirth
	/// is cleared.
	/// </summary>
	private static int birthResult_OutputReason = 0;

	/// <summary>
	/// Reads straight through to CommonData.CountryCode on every access instead of keeping its own
	/// copy.
	/// </summary>
	public static string CountryCode {
		get { return CommonData.CountryCode; }
	}

	/// <summary>
	/// Anyone can read it, but its private setter means only this class can assign the value held
	/// in encodedkyu.
	/// </summary>
	public static string kyu {
		get { return encodedkyu; }
		private set { encodedkyu = value; }
	}
	private static string encodedkyu;
	#region PvP

	//! PvP情報取得し直し
	private static bool isChangePlanProduct = false;

	//! PvPの情報
	public static PvpMatchingData pvpMatchingData = null;

	/// <summary>
	/// Returns null until pvpMatchingData has been loaded; otherwise the plan for the given number
	/// as pvpMatchingData resolves it.
	/// </summary>
	public static PvpMatchingData.PlanProduct getPvPPlanProduct (int no)
	{
		if (pvpMatchingData != null)
			return pvpMatchingData.getPlanInfo (no);
		return null;
	}

	/// <summary>
	/// Same null guard as getPvPPlanProduct: null when no PvP matching data is held.
	/// </summary>
	public static VersusDefenseTeamData getVersusDefenseTeamData ()
	{
		if (pvpMatchingData != null)
			return pvpMatchingData.GetVersusDefenseTeamData ();
		return null;
	}
	#endregion

	// ProcがEnableされているかどうか
	public static bool IsEnabled()
	{
		return isEnabled;
	}

	// ProcをEnableする（手動で呼ぶ必要がある）
	public static void EnableOnlineProc()
	{
		// ChildAwake and CheckGeneric both reset isEnabled to false, and this is the only method
		// that sets it to true, so a caller must invoke it once startup is done.
		isEnabled = true;
	}

	#region SingletonMonoBehaviour
	//! 子クラスで初期化する
	protected override void ChildAwake()
	{
		// Runs once when the singleton wakes. It disables the proc, resets the startup flags, and
		// initialises the web and resource layers before any coroutine here can issue a request.
		isEnabled = false;
		
		// ステータスの初期化
		InitStates();

		WebAPI.Initialize();
		RS.Resource.Initialize();

		// Partytrack
		Partytrack.start(0,
			"PARTYTRACK_APP_KEY");

	}
	#endregion

	// ステータスの初期化
	public static void InitStates()
	{
		// 国コードを取得したか
		isResultCountry = false;

		// GetServerTime
		BackupGetServerTimeHash = 0;

		//! 多言語対応版か
		isMultiLanguageVersion = false;

		// These resets undo what CheckGeneric and the option requests set, so a later CheckGeneric
		// run compares against the same baseline as the first. isDialog_NewDevice is the one flag
		// reset to true rather than false.
		TitleChange = 1;

		// Analyticsフラグの状態を取得
		isGetOption_Analytics = false;

		// リフレッシュトークンの状態を取得
		isNewDeviceLogin = false;

		//ポップアップ表示中
		isDialog_NewDevice = true;

		//! ゲームを開始する
		isStartGame = false;

		lastUpdateTime = ShareTime.UTC_BASE;

		// 法規情報のバージョン管理フラグ
		isInfoURL_proc = false;

		isChangePlanProduct = false;

		isGetServerTime = false;

		isGetPortTime = false;
	}

	// WEBエラーの判定用
	private static bool IsWebError()
	{
		// True only for a transport failure: the request errored and no server result came back. A
		// result of 0 with no error, or any non-zero result, gives false.
		if( ( WebAPI.getResult() == 0 )
		&&	( WebAPI.isError() ) )
		{
			// HTTPステータスのエラーで「0 : ERR_NONE」のものはWEBエラー
			return true;
		}
		return false;
	}
	// サーバエラーの判定用
	private static bool IsServerError()
	{
		// Broader than IsWebError: true for any non-zero server result or any request error.
		// Result 0 with an error makes both true; a non-zero result with no transport error makes
		// only this one true.
		if( ( WebAPI.getResult() != 0 )
		||	( WebAPI.isError() ) )
		{
			// Resultが「0 : OK」以外もしくはWebExceptionが返却されたらサーバエラー
			return true;
		}
		return false;
	}
	// サーバ本体のエラーの種類を判断する
	private static bool IsServerResultError( out SERVER_CODE errorType )
	{
		// True for any result inside the inclusive range MAINTENANCE_ERROR..RES_NEW_VERSION.
		// errorType is set only for the three exact codes in the switch; a value inside the range
		// that matches none of them still returns true with errorType left at OK.
		int hCheckServer = WebAPI.getResult();
		errorType = SERVER_CODE.OK;

		// Resultを判別する
		if( ( (int)SERVER_CODE.MAINTENANCE_ERROR ) <= hCheckServer && ( (int)SERVER_CODE.RES_NEW_VERSION >= hCheckServer ) )
		{
			switch( hCheckServer )
			{
			case (int)SERVER_CODE.MAINTENANCE_ERROR :		// メンテナンスから再ログイン
				errorType = SERVER_CODE.MAINTENANCE_ERROR;
				break;
			case (int)SERVER_CODE.APP_NEW_VERSION :	// アプリケーションが古い
				errorType = SERVER_CODE.APP_NEW_VERSION;
				break;
			case ( int )SERVER_CODE.RES_NEW_VERSION : // アセットバンドルが古い
				errorType = SERVER_CODE.RES_NEW_VERSION;
				break;
			}
			return true;
		}
		return false;
	}

	// 続行できないエラーか (メンテナンス以外のシステムエラー 990xxx : タイトルからやり直す)
	public static bool IsFatalError( int errorCode )
	{
		// Inclusive range SYSTEM_ERROR..ILLEGAL_NANCE_ERROR with MAINTENANCE_ERROR cut out, so
		// maintenance never counts as fatal even though it lies inside that range.
		return ( ( int )SERVER_CODE.SYSTEM_ERROR <= errorCode ) && ( errorCode <= ( int )SERVER_CODE.ILLEGAL_NANCE_ERROR )
			&& ( errorCode != ( int )SERVER_CODE.MAINTENANCE_ERROR );
	}

	// 通信エラーのダイアログを表示して閉じるまで待つ
	// level : 0 = 致命的, 1 = メンテナンス (どちらも閉じたらタイトルへ), 2 = 再試行できるエラー
	public static IEnumerator ShareErrorDialog( int errorCode, SERVER_CODE serverCode, int level = 2, bool reboot = true, bool wait = true )
	{
		// closed is flipped by the dialog's close callback. With wait false, or with no alert
		// object present, nothing waits and the reboot check runs at once.
		bool closed = false;
		GUI_AlertBasic alert = GUI_AlertBasic.Object;
		if( alert != null )
		{
			// 閉じるタップを受け付ける (通信中は止めている)
			GUI_UserActionEventSetting.SetUseAction( true );
			alert.showServerCommonError( errorCode, serverCode, () => closed = true );
			while( wait && !closed )
			{
				yield return null;
			}
		}
		// With level 0 or 1 the app reboots whatever the code; with level 2 it reboots only for
		// fatal codes. Shop_SellList passes 2, so a maintenance code closes the dialog without a
		// reboot and the sale is retried.
		if( reboot && ( level < 2 || IsFatalError( errorCode ) ) )
		{
			Common.RebootApp();
		}
	}

	// ローカルにサーバから渡されたインデックスが存在するかを検証する
	private static bool FindLocalIndex( int idx, uIdxType type )
	{
		// Uses ContainsValue, a linear scan of the chosen map, because local indices are stored as
		// values. An unknown type returns false.
		switch( type )
		{
			case uIdxType.TROOPS:
				if( deviTroopsList.ContainsValue( idx ) ) 
				{
					return true;
				}
				break;
			case uIdxType.GUARDIAN:
				if( deviGuardianList.ContainsValue( idx ) )
				{
					return true;
				}
				break;
			case uIdxType.ITEM:
				if( deviItemList.ContainsValue( idx ) )
				{
					return true;
				}
				break;
			case uIdxType.MESSAGE:
				if( deviMessageList.ContainsValue( idx ) )
				{
					return true;
				}
				break;
		}
		return false;
	}

	// uIdxに紐づいているローカルインデックス情報の存在確認結果を返却する
	public static bool GetLocalIndex( long uIdx, out int index, uIdxType type )
	{
		// index is zeroed first so that the default branch also leaves it at 0. TryGetValue sets
		// it to 0 on a miss as well.
		index = 0;
		switch( type )
		{
			case uIdxType.TROOPS:
				return deviTroopsList.TryGetValue( uIdx, out index );
			case uIdxType.GUARDIAN:
				return deviGuardianList.TryGetValue( uIdx, out index );
			case uIdxType.ITEM:
				return deviItemList.TryGetValue( uIdx, out index );
			case uIdxType.MESSAGE:
				return deviMessageList.TryGetValue( uIdx, out index );
			default:
				return false;
		}
	}
	//各タイプの存在をサーバから返却されたuIdxから割り出す
	public static long GetuIdx( int index, uIdxType type )
	{
		// This local hides the static counter of the same name, so the lambdas below compare
		// against the caller's index and not the shared counter.
		int localIndex = index;
		switch( type )
		{
			case uIdxType.TROOPS:
				// Reverse lookup by value. With no match, FirstOrDefault returns a default pair
				// whose Key is 0, so 0 means the local index has no known uIdx.
				return deviTroopsList.FirstOrDefault( x => x.Value == localIndex ).Key;
			case uIdxType.GUARDIAN:
				return deviGuardianList.FirstOrDefault( x => x.Value == localIndex ).Key;
			case uIdxType.ITEM:
				return deviItemList.FirstOrDefault( x => x.Value == localIndex ).Key;
			case uIdxType.MESSAGE:
				return deviMessageList.FirstOrDefault( x => x.Value == localIndex ).Key;
			default:
				return 0;
		}
	}

	// ローカルインデックスを作る
	private static void NextLocalIndex( uIdxType type )
	{
		// Skips 0, which keeps 0 free to mean "none" for GetuIdx and for empty slots in
		// Defense_ApplyDefense. The counter only moves forward, so indices are never reused within
		// a run.
		while( ( localIndex == 0 ) || FindLocalIndex( localIndex, type ) )
		{
			localIndex++;
		}
	}
	// ローカルインデックスを参照する
	public static int GetRefIndex( long uIdx, uIdxType type )
	{
		// Returns the existing index if this uIdx is already known. Otherwise it allocates a new
		// one: with empty maps, GetRefIndex(5001, TROOPS) moves the counter from 0 to 1, stores
		// 5001→1 and returns 1, and a second call finds 1 in the map.
		int refIndex = 0;
		if( GetLocalIndex( uIdx, out refIndex, type ) )
		{
			return refIndex;
		}

		// Add cannot hit a duplicate key here, because GetLocalIndex has just shown that uIdx is
		// missing from this map.
		NextLocalIndex( type );
		switch( type )
		{
			case uIdxType.TROOPS:
				deviTroopsList.Add( uIdx, localIndex );
				break;
			case uIdxType.GUARDIAN:
				deviGuardianList.Add( uIdx, localIndex );
				break;
			case uIdxType.ITEM:
				deviItemList.Add( uIdx, localIndex );
				break;
			case uIdxType.MESSAGE:
				deviMessageList.Add( uIdx, localIndex );
				break;
		}
		return localIndex;
	}

	// 起動時処理
	public static IEnumerator CheckGeneric( string DeviceToken
		, int expecteTitle
		, Action<SERVER_TITLE_CODE, SERVER_CODE> OnFinished )
	{
		// 初期ステータスを設定
		isEnabled = false;

		// isPortCheckExec goes false here and true a few frames later, so the wait on it further
		// down passes once execution reaches it.
		isPortCheckExec = false;
		yield return null;

		// Webリクエスト用のステータスの設定
		WebAPI.Initialize();

		//---------------------------------------------------
		//  GetServerTime
		//---------------------------------------------------
		isGetServerTime = true;
		yield return null;

		isPortCheckExec = true;
		yield return null;

		// The clock offset is re-applied only when this hash differs from the one kept from the
		// previous run. The first run after InitStates compares against 0.
		long GetServerTimeHash	=	WebAPI.GetServerTime( Instance ).result.hash;

		if( BackupGetServerTimeHash != GetServerTimeHash )
		{
			SetTimeDifference( WebAPI.GetServerTime( Instance ).result.current_date.date );
		}
		
		isGetServerTime = false;
		BackupGetServerTimeHash =	GetServerTimeHash;

		//---------------------------------------------------
		// SDKツールと親和性の高いデバイストークンの利用を試みる
		//---------------------------------------------------
		DeviceToken = WebAPI.NativeToken;
		// The DeviceToken argument is replaced by WebAPI.NativeToken, and if that is empty the
		// application version string is used instead.
		if( string.IsNullOrEmpty( DeviceToken ) )
		{
			DeviceToken = Application.version;
		}

		// 現在の認証モードと有効期限を取得
		isGetOption_KeyChainMode = true;
		WebAPI.Login_GetOption_KeyChainMode( Instance, DeviceToken );
		// The response handling clears isGetOption_KeyChainMode. Only a transport error ends
		// startup at the next check; server result codes are examined after Reflash.
		while( isGetOption_KeyChainMode )
		{
			yield return null;
		}
		if( IsWebError() )
		{
			OnFinished( ( SERVER_TITLE_CODE )expecteTitle, SERVER_CODE.NETWORK_ERROR );
			yield break;
		}
		// ポートチェックの終了待ち
		while( isPortCheckExec == false )
		{
			yield return null;
		}

		  // サーバ時刻を取得しなおしているか
		while( isGetServerTime )
		{
			yield return null;
		}

		// サーバ時刻を利用して、クライアントの時刻を合わせる
		ShareTime.UpdateSvTimeSpan();


		//---------------------------------------------------
		// 通信エラー：serverResult = 0  && isError = true
		// タイトル遷移前ステータス取得API（GetOption.do）
		//---------------------------------------------------
		isGetOption_TitleChange = true;

		// アプリバージョン、リソースバージョンチェック
		// 決済情報の取得(CESAランク)
		// タイトルの状態を取得
		WebAPI.GetOption_TitleChange( Instance );
		yield return null;
		while( isGetOption_TitleChange )
		{
			yield return null;
		}
		// Each option request is followed by the same check: a pure web error reports
		// NETWORK_ERROR with the expected title and stops. Later requests are never issued after a
		// transport failure.
		if( IsWebError() )
		{
			OnFinished( ( SERVER_TITLE_CODE )expecteTitle, SERVER_CODE.NETWORK_ERROR );
			yield break;
		}

		// Analyticsフラグの状態を取得
		WebAPI.GetOption_Analytics( Instance, ( int )AppInfo.APP_IDENTIFIER_PC );
		yield return null;
		while( isGetOption_Analytics )
		{
			yield return null;
		}
		if( IsWebError() )
		{
			OnFinished( ( SERVER_TITLE_CODE )expecteTitle, SERVER_CODE.NETWORK_ERROR );
			yield break;
		}

		// リフレッシュトークンの状態を取得
		WebAPI.Reflash( Instance );
		yield return null;
		// Unlike the option requests, Reflash is awaited through WebAPI.isDone() rather than
		// through a flag of this class.
		while( !WebAPI.isDone() )
		{
			yield return null;
		}
		if( IsWebError() )
		{
			OnFinished( ( SERVER_TITLE_CODE )expecteTitle, SERVER_CODE.NETWORK_ERROR );
			yield break;
		}


		//---------------------------------------------------
		// サーバ本体のエラーチェック
		//---------------------------------------------------
		// サーバのResultをチェック
		SERVER_CODE code = SERVER_CODE.OK;
		// サーバ本体エラーなので、どこで処理されても問題なし
		if( WebAPI.getResult() != ( int )SERVER_CODE.OK )
		{
			IsServerResultError( out code );
		}
		if( code != SERVER_CODE.OK )
		{
			if( code == SERVER_CODE.MAINTENANCE_ERROR )
			{
				Native.CleanAllCache();
			}
			// それら以外は再起動を促すエラー
			OnFinished( ( SERVER_TITLE_CODE )expecteTitle, code );
			yield break;
		}

		//タイトル遷移チェック

		// クライアント側の終了処理を通っていない場合は遷移先をReOpenにする
		if(
			( ( expecteTitle == ( int )SERVER_TITLE_CODE.INITIAL ) && ( TitleChange != ( int )SERVER_TITLE_CODE.OPENED ) ) ||
			(
				( expecteTitle != ( int )SERVER_TITLE_CODE.INITIAL ) &&
				( TitleChange != expecteTitle ) &&
				( TitleChange != ( int )SERVER_TITLE_CODE.RE_OPENED )
				)
		)
		{
			// 再起動要請
			OnFinished( ( SERVER_TITLE_CODE )expecteTitle, SERVER_CODE.RE_BOOT_REQUIRE );
			// Reached when the server's title state does not fit the expected one. Expecting
			// INITIAL passes only if TitleChange is OPENED. Expecting another title X passes if
			// TitleChange is X or RE_OPENED. Expecting X while the server reports Y asks for a
			// reboot.
			yield break;
		}

		// Only overseas accounts build per-rank limits here and reload the rating info; other
		// countries keep the current rating values.
		if( ResultCountry == ( int )SERVER_RESULT_CHARGE_TYPE.OVERSEAS )
		{
			// CESAランク取得
			ShopPrice[] cesaLimitList =
				new ShopPrice[System.Math.Min( evaluationNum, ShareShop.inRangeProductMaxByCesaRate[evaluationNum].prices.Length )];
			for( int i = 0; i < System.Math.Min( evaluationNum, ShareShop.inRangeProductMaxByCesaRate[evaluationNum].prices.Length ); i++ )
			{
				Debug.Log( "数字" + i + "の内容は、" + evaluationNum + "で" + evaluationRatingList[i] );
				cesaLimitList[i] = new ShopPrice( ShareShop.inRangeProductMaxByCesaRate[evaluationNum].prices[i], evaluationRatingList[i] );
			}

			//端末の通貨種別取得
			CurrencySymbol.Symbols currencySymbol = ( CurrencySymbol.Symbols )( Native.GetCurrencySymbol() );
			// SetRatingInfo runs only when the device's currency symbol is a key in
			// CurrencySymbol.symbolList; otherwise the failure is logged and the rating fields
			// keep their previous values.
			if( CurrencySymbol.symbolList.ContainsKey( currencySymbol ) )
			{
				string currency = CurrencySymbol.symbolList[currencySymbol];
				Debug.Log( "currency" + currency );
				SetRatingInfo( ResultCountry != ( int )SERVER_RESULT_CHARGE_TYPE.JAPAN );
			}
			else
			{
				Debug.Log( ResultCountry + "通貨の取得に失敗してるかも" + Native.GetCurrencySymbol() );
			}
			
		}
		//日本扱い
		isIabLogin = false;
		
		//UserAccount:追加端末ログイン（リフレッシュトークン）
		if( isNewDeviceLogin )
		{
			// On a login from an added device, the logout request is sent and the coroutine ends
			// without calling OnFinished.
			Native.AgencyConnectLogoutRequest();
			yield break;
		}

		// 年齢制限中
		isAgeStatus = false;
		// isAgeStatus is cleared above and set here, so it always matches isAgeLimit at this
		// point.
		if( isAgeLimit )
		{
			isAgeStatus = true;
		}

		//数秒待機
		yield return new WaitForSeconds( 1 );

		//！　通信バック処理
		if( WebAPI.isError() )
		{
			// After the one-second pause the error state is read once more. A transport error
			// reports NETWORK_ERROR. An OK error code reports the server's TitleChange as the
			// title, which is how callers learn the real title on success.
			OnFinished( ( SERVER_TITLE_CODE )expecteTitle, SERVER_CODE.NETWORK_ERROR );	// 接続エラーxx
			yield break;
		}
		else if( WebAPI.getErrorCode() == ( int )SERVER_CODE.OK )
		{
			OnFinished( (SERVER_TITLE_CODE)TitleChange, code );
			yield break;
		}
		else
		{
			// 各種エラー処理
			code = SERVER_CODE.NETWORK_ERROR;
			// Any other error code becomes NETWORK_ERROR for the caller, with the raw result kept
			// in ResultId and the error details logged under STARTGAME.
			ResultId = WebAPI.getResult();
			//! エラーフラグの立ったリクエスト情報を出力する
			if( CheckError.isExistError )
			{
				CheckError.JudgeConnect( CheckError.type.STARTGAME );
			}
			OnFinished( ( SERVER_TITLE_CODE )expecteTitle, code );
		}
		yield break;
	}

	/// <summary>
	/// Takes Unix seconds, converts them to local time and hands the result to ShareTime, which
	/// CheckGeneric later applies through UpdateSvTimeSpan.
	/// </summary>
	private static void SetTimeDifference( long longServerNowTime )
	{
		//! ShareTimeのデータ挿入
		ShareTime.SetSvTimeSpan( UnixTimeToSystemDate( longServerNowTime ) );
	}

	public static void SetRatingInfo( bool _isMultiPlayVersion )
	{
		// Marks the rating info as loaded even when the false branch zeroes every value.
		isGetRatingInfo = true;

		//! マルチプレイヤー版か否か
		isMultiPlayVersion = _isMultiPlayVersion;

		// Every value is read from the most recent product list response, so a product list
		// request has to have completed first for these to be meaningful.
		if( isMultiPlayVersion )
		{
			// 上限
			maxRating = Shop.getProductListResult().maxRating;

			// CESAランク再評価する日数
			evaluationOfDay = Shop.getProductListResult().evaluationOfDay;

			// CESAランク更新条件
			evaluationNum = Shop.getProductListResult().evaluationNum;
		}
		else
		{
			// With the flag off, all three limits are 0 no matter what the product list holds.
			isMultiPlayVersion = false;

			// 上限
			maxRating = 0;

			// CESAランク更新条件までの返却ターン(結果請求でのみ利用)
			evaluationOfDay = 0;

			// CESAランク更新条件
			evaluationNum = 0;
		}

		// 制限リスト
		if( Shop.getProductListResult().cesaLimitListCnt > 0 )
		{
			// The limit table is rebuilt only when the response lists at least one entry; with a
			// count of 0 the previous _cesaLimit array is kept unchanged.
			_cesaLimit = new cesaLimitList[Shop.getProductListResult().cesaLimitListCnt];
			for( int i = 0; i < Shop.getProductListResult().cesaLimitListCnt; ++i )
			{
				_cesaLimit[i] = new cesaLimitList( Shop.getProductListResult().cesaLimitList( i ).age, Shop.getProductListResult().cesaLimitList( i ).limit );
			}
		}
	}

	//! 現在の購入金額だとショップ購入できる上限JPY額
	public static int GetCesaLimit( int price )
	{
		//!海外は既存処理を外れる
		for( int i = 0; i < _cesaLimit.Length; ++i )
		{
			// Returns the limit of the first entry whose range is above the price, so entries must
			// be in ascending range order. With ranges 10000 and 50000 and limits 5000 and 20000,
			// a price of 30000 gives 20000.
			if( price < _cesaLimit[i].range )
			{
				return _cesaLimit[i].limit;
			}
		}
		// -1 when the price reaches every range or when the table is empty.
		return -1;
	}

	#region API CommonFunction
	public static IEnumerator SetupPlayerProperties( Action<SERVER_CODE> doProc = null )
	{
		// Each step runs only while the previous one returned OK: the full generic data, then the
		// info URLs, then the bridge registration URL. The caller gets the last result seen.
		SERVER_CODE serverResult = SERVER_CODE.OK;

		//---------------------------------------------------
		//  Common処理
		//---------------------------------------------------
		yield return Instance.StartCoroutine( Request<Generic>( () => Generic.check( Instance, GENERIC_ALL ), ( code, result ) => serverResult = result ) );
		// ApplyGeneric writes the fetched generic data into the local state only after a
		// successful check.
		if( serverResult == SERVER_CODE.OK )
			ApplyGeneric();

		// その他メニューが開くページ (ヘルプ・利用規約、データ移行のBRIDGE登録)
		if( serverResult == SERVER_CODE.OK )
			yield return Instance.StartCoroutine( GetInfoURL() );
		// GetInfoURL is started without a callback, so its failure does not change serverResult
		// and the bridge URL request still runs.
		if( serverResult == SERVER_CODE.OK )
			yield return Instance.StartCoroutine( Request<User>( () => User.getBridgeRegsterUrl( Instance ), ( code, result ) => serverResult = result ) );
		if (doProc != null)
			doProc (serverResult);
	}

	//URLスキーム情報の取得
	public static IEnumerator GetInfoURL( Action<SERVER_CODE> doProc = null )
	{
		//更新フラグ
		isInfoURL_proc = true;
		// Waits for the end of the frame, then for any other holder of busy to release it before
		// claiming it.
		yield return new WaitForEndOfFrame();

		//リクエスト
		while( busy )
		{
			yield return null;
		}
		// busy is taken just before the request and released as soon as isDone is true, whether
		// the request failed or not.
		busy = true;
		WebAPI.getSupportInfo( Instance );
		while( !WebAPI.isDone() )
		{
			yield return null;
		}
		busy = false;
		// An errored request is reported as PROC_ERROR regardless of its cause; any other outcome
		// is OK.
		exception_ReturnParam = (int)( WebAPI.isError() ? SERVER_CODE.PROC_ERROR : SERVER_CODE.OK );
		if( !WebAPI.isError() )
		{
			// お知らせ・ヘルプ・利用規約のページ
			infoURL = WebAPI.getResponseKeyString( "infoURL" );
			helpURL = WebAPI.getResponseKeyString( "helpURL" );
			ruleURL = WebAPI.getResponseKeyString( "ruleURL" );
		}
		isInfoURL_proc = false;

		//レスポンス待ち
		while( isInfoURL_proc )
		{
			yield return null;
		}

		if (doProc != null)
			doProc ((SERVER_CODE)exception_ReturnParam);
	}

	// タウンランクアップ
	public static IEnumerator CheckTownLevelUp( Action<SERVER_CODE> doProc = null )
	{
		// Fetches only the "basic" section of the generic data and changes nothing locally; the
		// caller receives only the result code.
		SERVER_CODE serverResult = SERVER_CODE.OK;

		//---------------------------------------------------
		// タウンランクアップのチェック
		// プレイヤーのステータス取得API（Attribute_PlayerStatus.do）
		//---------------------------------------------------
		yield return Instance.StartCoroutine( Request<Generic>( () => Generic.check( Instance, "basic" ), ( code, result ) => serverResult = result ) );

		// 返却処理
		if( doProc != null )
			doProc( serverResult );
	}

	/// <summary>
	/// 兵士のステータス更新を行う
	/// </summary>
	/// <param name="doProc">成否</param>
	public static IEnumerator UpdateTroops( Action<SERVER_CODE> doProc = null )
	{
		//! データ更新してきました
		isTroopsStatus = true;
		// Sets the flag, yields twice and then waits until the response handling clears it. The
		// result reported is the shared exception_ReturnParam, so it is the last value any request
		// wrote there.
		yield return null;

		//---------------------------------------------------
		// 兵士の一覧取得API（Troops.do）
		//---------------------------------------------------
		yield return null;

		// If the flag is never cleared this loop never ends, which is why it must be reset in the
		// handling for this request.
		while( isTroopsStatus )
		{
			yield return null;
		}

		// The same value is cast to SERVER_CODE for every Update* coroutine below.
		if( doProc != null )
			doProc( ( SERVER_CODE )exception_ReturnParam );
	}

	// 進化素材リストの更新
	public static IEnumerator UpdateEvolutionMaterials( Action<SERVER_CODE> doProc = null )
	{
		//! データ更新してきました
		isMaterial = true;
		// Same flag-and-wait pattern as UpdateTroops, keyed on isMaterial.
		yield return null;

		//---------------------------------------------------
		// 進化素材取得API（EvolutionMaterial.do）
		//---------------------------------------------------
		yield return null;

		while( isMaterial )
		{
			yield return null;
		}

		if( doProc != null )
			doProc( ( SERVER_CODE )exception_ReturnParam );
	}

	// ガーディアン
	public static IEnumerator UpdateGuardians( Action<SERVER_CODE> doProc = null )
	{
		//! データ更新してきました
		isGuardianStatus = true;
		// Same pattern, keyed on isGuardianStatus.
		yield return null;

		//---------------------------------------------------
		// ガーディアンの一覧取得API（Guardians.do）
		//---------------------------------------------------
		yield return null;

		while( isGuardianStatus )
		{
			yield return null;
		}

		if( doProc != null )
			doProc( ( SERVER_CODE )exception_ReturnParam );
	}

	// クリスタル
	public static IEnumerator UpdateCrystals( Action<SERVER_CODE> doProc = null, bool isGetAfter = true )
	{
		//! データ更新してきました
		isCrystalStatus = true;
		// Same pattern, keyed on isCrystalStatus.
		yield return null;

		//---------------------------------------------------
		// クリスタルの一覧取得API（Crystals.do）
		//---------------------------------------------------
		yield return null;

		while( isCrystalStatus )
		{
			yield return null;
		}

		if( doProc != null )
			doProc( ( SERVER_CODE )exception_ReturnParam );
	}

	// 武器
	public static IEnumerator UpdateWeapons( Action<SERVER_CODE> doProc = null )
	{
		//! データ更新してきました
		isWeaponStatus = true;
		// Same pattern, keyed on isWeaponStatus.
		yield return null;

		//---------------------------------------------------
		// 武器の一覧取得API（Weapons.do）
		//---------------------------------------------------
		yield return null;

		while( isWeaponStatus )
		{
			yield return null;
		}

		if( doProc != null )
			doProc( ( SERVER_CODE )exception_ReturnParam );
	}

	// Weapon素材リストの取得
	public static IEnumerator UpdateWeaponMaterials( Action<SERVER_CODE> doProc = null )
	{
		//! データ更新してきました
		isWeaponMaterial = true;

		//---------------------------------------------------
		// Weapon素材取得API（WeaponMaterial.do）
		//---------------------------------------------------
		yield return null;

		// This one does not yield between setting the flag and entering the request section, so it
		// waits one frame less than its siblings.
		while( isWeaponMaterial )
		{
			yield return null;
		}

		if( doProc != null )
			doProc( ( SERVER_CODE )exception_ReturnParam );
	}

	// 攻撃パーティの更新
	public static IEnumerator UpdateOffenseParty( Action<SERVER_CODE> doProc = null )
	{
		//! データ更新してきました
		isAttributeSortie = true;
		// Same pattern, keyed on isAttributeSortie.
		yield return null;

		//---------------------------------------------------
		// プレイヤーの部隊編成情報取得API（Attribute_Sortie.do）
		//---------------------------------------------------
		yield return null;

		while( isAttributeSortie )
		{
			yield return null;
		}

		if( doProc != null )
			doProc( ( SERVER_CODE )exception_ReturnParam );
	}

	// 防御パーティの更新
	public static IEnumerator UpdateDefenseParty( Action<SERVER_CODE> doProc = null )
	{
		//! データ更新してきました
		isAttributeDefense = true;
		// Same pattern, keyed on isAttributeDefense.
		yield return null;

		//---------------------------------------------------
		// プレイヤーの防衛編成情報取得API（Attribute_Defense.do）
		//---------------------------------------------------
		yield return null;

		while( isAttributeDefense )
		{
			yield return null;
		}

		if( doProc != null )
			doProc( ( SERVER_CODE )exception_ReturnParam );
	}

	// インベントリの情報を更新
	public static IEnumerator UpdateInventories( Action<SERVER_CODE> doProc = null )
	{
		//! データ更新してきました
		isAttributeBackpack = true;
		// Same pattern, keyed on isAttributeBackpack.
		yield return null;

		//---------------------------------------------------
		// インベントリのアイテム一覧取得API（Attribute_Backpack.do）
		//---------------------------------------------------
		yield return null;

		while( isAttributeBackpack )
		{
			yield return null;
		}

		if( doProc != null )
			doProc( ( SERVER_CODE )exception_ReturnParam );
	}

	#endregion

	#region 兵舎

	// 編成パーティ取得
	public static IEnumerator Troops_ApplyParty( Action<SERVER_BARRACKS_CODE, SERVER_CODE> doProc )
	{
		// serverCode is the area result cast to SERVER_BARRACKS_CODE; serverResult is the general
		// outcome.
		int serverCode = 0;
		SERVER_CODE serverResult = SERVER_CODE.OK;

		// 手元の編成をサーバーの編成リストにする
		PartyList partyList = Barracks.getPartyList();
		// Empties the list from the front one party at a time before rebuilding it, so the request
		// carries exactly the local parties.
		while( partyList.partyListCnt > 0 )
		{
			partyList.deleteParty( 0 );
		}
		foreach( TroopsPartyInformation party in ShareTroopsDB.inst.GetParties() )
		{
			// Local troop indices are turned into server uIdx values for the leader and four sub
			// slots. A slot whose index has no known uIdx is sent as 0.
			partyList.addParty( new PartyListItem( party.PartyNo, GetuIdx( party.LeaderTroopsUid, uIdxType.TROOPS ),
				GetuIdx( party.GetSubTroopsUid( 0 ), uIdxType.TROOPS ), GetuIdx( party.GetSubTroopsUid( 1 ), uIdxType.TROOPS ),
				GetuIdx( party.GetSubTroopsUid( 2 ), uIdxType.TROOPS ), GetuIdx( party.GetSubTroopsUid( 3 ), uIdxType.TROOPS ) ) );
		}
		// The main party number comes from the castle's selected party index.
		partyList.setMainPartyNo( ShareFactoryDB.Instance.GetCastleData().SelectedTroopsPartyIndex );

		//---------------------------------------------------
		// 攻撃部隊編成更新API（Attribute_Sortie.do）
		//---------------------------------------------------
		yield return Instance.StartCoroutine( Request<Barracks>( () => Barracks.setOffenseParty( Instance ), ( code, result ) => { serverCode = code; serverResult = result; } ) );

		// パーティ情報
		if( doProc != null )
			doProc( ( SERVER_BARRACKS_CODE )serverCode, serverResult );
	}

	/// <summary>
	/// Results go through the combineResult_* statics. On failure those statics still hold the
	/// previous successful combine and are passed to doProc unchanged. exception_ReturnParam is
	/// reported both as the barracks code and as the server code.
	/// </summary>
	public static IEnumerator Troops_PowerUp( TroopsData baseTroop, List<TroopsData> materials, Share.Action<TroopsData[], SUCCESS_GRADE, int, GUI_TownB_TroopsCombineResult.TroopsLevelUpData[], int, SERVER_BARRACKS_CODE, SERVER_CODE> doProc )
	{
		//! データ更新してきました
		is_CombineTroops = true;
		yield return null;

		//---------------------------------------------------
		// 兵士の合成API（Troops_Combine.do）
		//---------------------------------------------------
		yield return Instance.StartCoroutine( Request<Barracks>( () => Barracks.synthTroops( Instance, GetuIdx( baseTroop.Uid, uIdxType.TROOPS ), materials.Select( m => GetuIdx( m.Uid, uIdxType.TROOPS ) ).ToList() ), ( code, result ) => {
			// Records the area code before deciding, so the reported codes match this request even
			// when it failed.
			exception_ReturnParam = code;
			if( code == 0 && result == SERVER_CODE.OK )
			{
				// 費用を払って素材を手元から消し、強化の前と後のステータスを演出に渡す
				SynthResult synth = Barracks.getSynthTroopsResult();
				SharePlayerData playerData = SharePlayerDB.instance.GetPlayerData();
				// The gold cost is taken from baseTroop before its level is overwritten below.
				// With a per-material cost of 300 and three materials, 900 gold is removed.
				playerData.SetGold( playerData.gold - ShareCombine.Instance.GetCombineRequireGold( baseTroop ) * materials.Count );
				combineResult_CombineResult = materials.ToArray();
				ShareTroopsDB.inst.DeleteTroopsData( combineResult_CombineResult );
				// The before snapshot, the saved skill level and the saved max level must all be
				// taken before the synth values are copied into baseTroop; the differences
				// computed below depend on it.
				GUI_TownB_TroopsCombineResult.TroopsLevelUpData before = CombineLevelUpData( baseTroop );
				int skillLevel = baseTroop.SkillLevel, maxLevel = baseTroop.LimitExceedMaxLevel;
				baseTroop.Level = synth.nowLvl;
				baseTroop.SkillLevel = synth.spAttackLvl;
				baseTroop.Exp = synth.exp;
				baseTroop.LimitExceedCount = synth.limitBreakCnt;
				combineResult_GrandeResult = synth.synthResult;
				combineResult_DisRemaining = baseTroop.SkillLevel - skillLevel;
				// The before and after entries come in that order, matching what the result screen
				// receives.
				combineResult_levelUp = new[] { before, CombineLevelUpData( baseTroop ) };
				combineResult_CombineLimitBreak = baseTroop.LimitExceedMaxLevel - maxLevel;
			}
			// The only place the wait flag is cleared, so the loop below ends only once Request
			// has invoked this callback.
			is_CombineTroops = false;
		}, null, true ) );

		//! データ更新してきました
		while( is_CombineTroops )
		{
			yield return null;
		}

		// Also reached with stale statics when the combine failed; callers have to check the codes
		// first.
		if( doProc != null )
			doProc( combineResult_CombineResult, ( SUCCESS_GRADE )combineResult_GrandeResult, combineResult_DisRemaining, combineResult_levelUp, combineResult_CombineLimitBreak, ( SERVER_BARRACKS_CODE )exception_ReturnParam, ( SERVER_CODE )exception_ReturnParam );
	}

	// 合成演出に渡す兵士のステータス
	private static GUI_TownB_TroopsCombineResult.TroopsLevelUpData CombineLevelUpData( TroopsData troops )
	{
		// Stats are passed as strings. Exp is given twice, and the next-level requirement depends
		// on level, troop number and limit-exceed count.
		return new GUI_TownB_TroopsCombineResult.TroopsLevelUpData( troops.Level.ToString(), troops.SkillLevel.ToString(), troops.AttackWithWeapon.ToString(),
			troops.TownSortieGauge.ToString(), troops.Exp, troops.Exp, ShareTroopsDB.inst.GetTotalExpRequireNextLevelUp( troops.Level, troops.No, troops.LimitExceedCount ) );
	}

	// 兵士進化
	public static IEnumerator Troops_Evolution( TroopsData troopData, TroopsInformation material, Action<TroopsData, SERVER_BARRACKS_CODE, SERVER_CODE> doProc )
	{
		int serverCode = 0;
		SERVER_CODE serverResult = SERVER_CODE.OK;
		TroopsData evolutedTroopID = null;

		//---------------------------------------------------
		// 兵士の進化API（Evolution.do）
		//---------------------------------------------------
		yield return Instance.StartCoroutine( Request<Barracks>( () => Barracks.evoTroops( Instance, GetuIdx( troopData.Uid, uIdxType.TROOPS ) ), ( code, result ) => { serverCode = code; serverResult = result; } ) );

		// On failure the callback gets a null troop. On success the evolved troop is looked up by
		// the number the server returns and given the server's level, skill level and limit-break
		// count.
		if( serverCode == 0 && serverResult == SERVER_CODE.OK )
		{
			// 素材とゴールドを使い、同じUIDの進化後の兵士にする
			EvoResult evo = Barracks.getEvoTroopsResult();
			// SafeGetTroopsData supplies the troop by number; ReplaceEvolvedTroops then swaps it
			// in for the old troop and the material.
			evolutedTroopID = SafeGetTroopsData( evo.troopsNo );
			evolutedTroopID.Level = evo.nowLvl;
			evolutedTroopID.SkillLevel = evo.spAttackLvl;
			evolutedTroopID.LimitExceedCount = evo.limitBreakCnt;
			ShareCombine.Instance.ReplaceEvolvedTroops( troopData, material, evolutedTroopID );
			// Any non-zero isDefenseCostOver raises the alert flag; 0 lowers it.
			ShareCombine.Instance.defenseCostOverAlert = evo.isDefenseCostOver != 0;
		}

		// 処理結果
		if( doProc != null )
			doProc( evolutedTroopID, ( SERVER_BARRACKS_CODE )serverCode, serverResult );
	}

	// 兵士装備
	public static IEnumerator Troops_Equip( TroopsData troopData, WeaponParameterInformation weaponData, Action<SERVER_BARRACKS_CODE, SERVER_CODE> doProc )
	{
		int serverCode = 0;
		SERVER_CODE serverResult = SERVER_CODE.OK;

		//---------------------------------------------------
		// 兵士の装備API（Weapons_Equipment.do）
		//---------------------------------------------------
		yield return Instance.StartCoroutine( Request<Barracks>( () => Barracks.setWeapon( Instance, GetuIdx( troopData.Uid, uIdxType.TROOPS ), weaponData.id ), ( code, result ) => { serverCode = code; serverResult = result; } ) );

		// Local changes happen only when both codes are OK.
		if( serverCode == 0 && serverResult == SERVER_CODE.OK )
		{
			// 装備の費用を払い、倉庫の武具を兵士に持たせる
			SharePlayerData playerData = SharePlayerDB.instance.GetPlayerData();
			// The cost is read from the weapon, and exactly one copy leaves the weapon store.
			playerData.SetGold( playerData.gold - ShareCombine.Instance.GetRequireGoldEquipWEapon( weaponData ) );
			ShareItemDB.Instance.DecrementWeaponStore( weaponData, 1 );
			troopData.EquipWeapon( weaponData );
		}

		// 処理結果
		if( doProc != null )
			doProc( ( SERVER_BARRACKS_CODE )serverCode, serverResult );
	}

	// 兵士装備解除
	public static IEnumerator Troops_UnEquip( TroopsData troopData, Action<SERVER_BARRACKS_CODE, SERVER_CODE> doProc )
	{
		int serverCode = 0;
		SERVER_CODE serverResult = SERVER_CODE.OK;
		// The equipped weapon is captured before the request, because it is needed after
		// EquipWeapon(null) has cleared it from the troop.
		WeaponParameterInformation weaponData = troopData.TownWeaponParam;

		//---------------------------------------------------
		// 兵士の装備解除API（Weapons_Unequipment.do）
		//---------------------------------------------------
		yield return Instance.StartCoroutine( Request<Barracks>( () => Barracks.unsetWeapon( Instance, GetuIdx( troopData.Uid, uIdxType.TROOPS ) ), ( code, result ) => { serverCode = code; serverResult = result; } ) );

		// A troop with nothing equipped changes nothing locally, even when the server accepts the
		// request.
		if( serverCode == 0 && serverResult == SERVER_CODE.OK && weaponData != null )
		{
			// はずす費用(ジュエル)を払い、武具を倉庫に戻す
			SharePlayerData playerData = SharePlayerDB.instance.GetPlayerData();
			playerData.SetJewel( playerData.jewel - ShareCombine.Instance.GetRequireJewelUnEquipWeapon( weaponData ) );
			ShareItemDB.Instance.IncrementWeaponStore( weaponData, 1 );
			// The jewel cost is taken from the captured weapon, and that weapon returns to the
			// store as one copy.
			troopData.EquipWeapon( ( WeaponParameterInformation )null );
		}
		// 処理結果
		if( doProc != null )
			doProc( ( SERVER_BARRACKS_CODE )serverCode, serverResult );
	}
	#endregion

	#region 砦
	// 編成パーティ取得
	public static IEnumerator Defense_ApplyDefense( Action<SERVER_DEFENSE_CODE, SERVER_CODE> doProc = null, long setID = 0 )
	{
		int serverCode = 0;
		SERVER_CODE serverResult = SERVER_CODE.OK;

		// 手元の防衛配置をサーバーのウェーブリストにする (空きは0)
		Func<int, long> troops = uid => uid != 0 ? GetuIdx( uid, uIdxType.TROOPS ) : 0;
		// One dictionary per wall. A guardian wall sends its guardian uIdx and four zeros. A troop
		// wall sends five troop slots, where an empty uid of 0 is sent as 0 without a reverse
		// lookup.
		List<object> waveList = new List<object>();
		foreach( CastleWallInformation wall in ShareDefenseDB.ins.GetDefenseInfo() )
		{
			waveList.Add( ( wall.isGuardian
				? new PvPTutorialDoneWaveListParam( ( int )uIdxType.GUARDIAN, GetuIdx( wall.guardianUid, uIdxType.GUARDIAN ), 0, 0, 0, 0 )
				: new PvPTutorialDoneWaveListParam( ( int )uIdxType.TROOPS, troops( wall.GetTroopsUid( 0 ) ), troops( wall.GetTroopsUid( 1 ) ),
					troops( wall.GetTroopsUid( 2 ) ), troops( wall.GetTroopsUid( 3 ) ), troops( wall.GetTroopsUid( 4 ) ) ) ).getDictionary() );
		}
		// The same wave list feeds both the normal defense request and the tutorial completion
		// request below.
		Defense.InitWaveList( new GenericDefenseParty( new Dictionary<string, object> { { "list", waveList } } ) );

		//---------------------------------------------------
		// 防衛配置更新API（Attribute_Defense.do）
		//---------------------------------------------------
		// VSチュートリアル中 (10) は、防衛ラインをチュートリアルの終了として送る
		RexStayProc rex = SingletonMonoBehaviour<RexStayProc>.Instance;
		// Only at tutorial step 10 is the town tutorial object looked up; at other steps tutorial
		// stays null and the plain defense request is sent.
		TownTutorial tutorial = ( rex.IsTutorial && rex.TutorialStep == 10 ) ? UnityEngine.Object.FindObjectOfType<TownTutorial>() : null;
		if( tutorial != null )
			yield return Instance.StartCoroutine( Request<Battle>( () => Battle.setPvpTutorialDone( Instance, new PvPTutorialDoneParam( new Dictionary<string, object> { { "waveListCnt", ( long )waveList.Count }, { "waveList", waveList } } ) ),
				( code, result ) => { serverCode = code; serverResult = result; } ) );
		else
			yield return Instance.StartCoroutine( Request<Defense>( () => Defense.setDefenseParty( Instance ), ( code, result ) => { serverCode = code; serverResult = result; } ) );
		// VSチュートリアルの褒美のガーディアンと、それを置いた最終防衛ラインは所持データの取り直しで届く
		if( tutorial != null && serverCode == 0 && serverResult == SERVER_CODE.OK )
			yield return Instance.StartCoroutine( SetupPlayerProperties( result => serverResult = result ) );

		// パーティ情報
		if( doProc != null )
			doProc( ( SERVER_DEFENSE_CODE )serverCode, serverResult );
		// The tutorial check starts only after doProc has run and only when the tutorial request
		// and the reload both succeeded.
		if( tutorial != null && serverCode == 0 && serverResult == SERVER_CODE.OK )
			tutorial.StartCheck_ApplyDefense();
	}
	#endregion

	#region ショップ

	// ジュエル情報の取得
	public static IEnumerator Shop_UpdateJewelInfos( Action<ShopItemData[], SERVER_CHARGE_CODE, SERVER_CODE> doProc )
	{
		// jewelInfos stays null unless both codes are OK.
		ShopItemData[] jewelInfos = null;
		int serverCode = 0;
		SERVER_CODE serverResult = SERVER_CODE.OK;

		//---------------------------------------------------
		// ジュエル・人口のショップリスト取得API（ProductList_Charge.do）
		//---------------------------------------------------
		yield return Instance.StartCoroutine( Request<WebAPI>( () => WebAPI.getProductList( Instance ), ( code, result ) => { serverCode = code; serverResult = result; }, null, true ) );

		// 生年月が未登録なら画面が登録を求める
		if( serverCode == ( int )SERVER_CHARGE_CODE.UNREGIST_BIRTH )
			serverResult = SERVER_CODE.OK;
		// UNREGIST_BIRTH forces serverResult to OK, but serverCode is non-zero, so jewelInfos
		// stays null and the caller sees the charge code.
		if( serverCode == 0 && serverResult == SERVER_CODE.OK )
		{
			// 登録した生年月と今月の購入額、年齢別の購入上限を受け取り、値段(円)はストアの品目表から
			ProductList answer = Shop.getProductListResult();
			SharePlayerData playerData = SharePlayerDB.instance.GetPlayerData();
			playerData.RegistBirth( answer.birthYear, answer.birthMonth );
			playerData.SetPurchasedAmount( answer.chargeMoneyTotal );
			SetRatingInfo( isMultiPlayVersion );
			ShopItemData[] catalog = ShopCatalogData.GetDummyShopJewelInfos();
			// The jewel count is paid plus free jewels. The price is matched by product id in the
			// catalog; an id missing from the catalog gets the default value for the price type.
			jewelInfos = ToShopItems( a => new ShopItemData( a.StringProductId, a.title, a.jewel + a.jewelFree,
				catalog.Where( b => b.goods_id_number == a.StringProductId ).Select( b => b.price ).FirstOrDefault() ) );
		}

		if( doProc != null )
			doProc( jewelInfos, ( SERVER_CHARGE_CODE )serverCode, serverResult );
	}

	public static IEnumerator Shop_UpdatePopulationInfos( Action<ShopItemData[], SERVER_SHOP_CODE, SERVER_CODE> doProc = null )
	{
		ShopItemData[] populationInfos = null;
		int serverCode = 0;
		SERVER_CODE serverResult = SERVER_CODE.OK;

		//---------------------------------------------------
		// 人口ショップのリストの取得API（ProductList_Population.do）
		//---------------------------------------------------
		yield return Instance.StartCoroutine( Request<WebAPI>( () => WebAPI.getPopulationProductList( Instance ), ( code, result ) => { serverCode = code; serverResult = result; } ) );

		// As with jewels, the array exists only when both codes are OK; a failure passes null.
		if( serverCode == 0 && serverResult == SERVER_CODE.OK )
		{
			populationInfos = ToShopItems( a => new ShopItemData( a.StringProductId, a.title, a.value, a.jewel ) );
		}

		if( doProc != null )
			doProc( populationInfos, ( SERVER_SHOP_CODE )serverCode, serverResult );
	}

	// コロシアムメダル
	public static IEnumerator Shop_UpdateVsMedalInfos( Action<ShopItemData[], SERVER_SHOP_CODE, SERVER_CODE> doProc )
	{
		ShopItemData[] vsMedalInfos = null;
		int serverCode = 0;
		SERVER_CODE serverResult = SERVER_CODE.OK;

		//---------------------------------------------------
		// コロシアムメダルのリストの取得API（ProductList_Medal.do）
		//---------------------------------------------------
		yield return Instance.StartCoroutine( Request<WebAPI>( () => WebAPI.getVsMedalProductList( Instance ), ( code, result ) => { serverCode = code; serverResult = result; } ) );

		if( serverCode == 0 && serverResult == SERVER_CODE.OK )
		{
			vsMedalInfos = ToShopItems( a => new ShopItemData( a.StringProductId, a.title, a.value, a.jewel ) );
		}

		if( doProc != null )
			doProc( vsMedalInfos, ( SERVER_SHOP_CODE )serverCode, serverResult );
	}

	// 拡張ストア枠
	public static IEnumerator Shop_UpdateExpansionStoreFrameInfos( Action<ShopItemData[], SERVER_SHOP_CODE, SERVER_CODE> doProc )
	{
		ShopItemData[] storeFrameInfos = null;
		int serverCode = 0;
		SERVER_CODE serverResult = SERVER_CODE.OK;

		//---------------------------------------------------
		// 販売リストの取得API（ProductList_Fair.do）
		//---------------------------------------------------
		yield return Instance.StartCoroutine( Request<WebAPI>( () => WebAPI.getBoxProductList( Instance ), ( code, result ) => { serverCode = code; serverResult = result; } ) );

		if( serverCode == 0 && serverResult == SERVER_CODE.OK )
		{
			// The frame type is a direct cast of the server's boxType number.
			storeFrameInfos = ToShopItems( a => new ShopStoreFrameData( a.StringProductId, a.title, ( ShopStoreFrameData.FRAME_TYPE )a.boxType, a.value, a.jewel ) );
		}

		if( doProc != null )
			doProc( storeFrameInfos, ( SERVER_SHOP_CODE )serverCode, serverResult );
	}

	// 商品リストの返答を商品にする
	private static T[] ToShopItems<T>( Func<ProductListItem, T> toItem )
	{
		// Reads the latest product list response, so it must be called right after the matching
		// request succeeded.
		ProductList list = Shop.getProductListResult();
		// A count of 0 yields an empty array, not null, which lets callers tell "no products"
		// apart from a failed request.
		T[] items = new T[list.productListCnt];
		for( int i = 0; i < items.Length; ++i )
			items[i] = toItem( list.productList( i ) );
		return items;
	}

	// 輸送品取得
	public static IEnumerator Shop_GetBonusNPCList( Action<SERVER_CASTLE_CODE, SERVER_CODE> doProc )
	{
		// serverCode is cast to SERVER_CASTLE_CODE for the caller.
		int serverCode = 0;
		SERVER_CODE serverResult = SERVER_CODE.OK;

		//---------------------------------------------------
		// 輸送品の取得API（Town.do）
		//---------------------------------------------------
		yield return Instance.StartCoroutine( Request<WebAPI>( () => WebAPI.checkBonusNpc( Instance ), ( code, result ) => { serverCode = code; serverResult = result; } ) );

		if( serverCode == 0 && serverResult == SERVER_CODE.OK )
		{
			// 来ているボーナスNPC(住人、妖精、行商人)
			List<BonusNpcData> infos = new List<BonusNpcData>();
			Dictionary<string, object> response = WebAPI.ResponseData;
			// The count is re-read from the response on each pass and bounds the list index.
			for( int i = 0; i < JSONSupport.getInt( response, "bonusNpcListCnt" ); ++i )
			{
				Dictionary<string, object> item = JSONSupport.getListItem( response, "bonusNpcList", i );
				// Start and end arrive as Unix seconds and are stored in local time.
				DateTime start = UnixTimeToSystemDate( JSONSupport.getLong( item, "startTime" ) );
				DateTime end = UnixTimeToSystemDate( JSONSupport.getLong( item, "endTime" ) );
				BonusNpcData info;
				// Fairies carry only a value, peddlers carry item number, count and jewel price,
				// and every other NPC type carries a bonus type, value and rate.
				switch( ( BONUS_NPC_TYPE )JSONSupport.getInt( item, "bonusNpcType" ) )
				{
					case BONUS_NPC_TYPE.FAIRY:
						info = new BonusNpcData( JSONSupport.getInt( item, "value" ), start, end );
						break;
					case BONUS_NPC_TYPE.PEDDLER:
						info = new BonusNpcData( JSONSupport.getInt( item, "itemNo" ), JSONSupport.getInt( item, "num" ), JSONSupport.getInt( item, "jewel" ), start, end );
						break;
					default:
						info = new BonusNpcData( ( BONUS_TYPE )JSONSupport.getInt( item, "bonusType" ), JSONSupport.getInt( item, "value" ), JSONSupport.getDouble( item, "rate" ), start, end );
						break;
				}
				// Status is applied after construction and is common to all three kinds.
				info.IsSet = true;
				info.BonusStatus = ( BONUS_STATUS )JSONSupport.getInt( item, "bonusStatus" );
				infos.Add( info );
			}
			// The whole bonus NPC set is replaced by this response, so NPCs that the server no
			// longer lists disappear locally.
			ShareShop.Instance.SetBonusNpcInfos( infos.ToArray() );
		}

		// 処理結果
		if( doProc != null )
			doProc( ( SERVER_CASTLE_CODE )serverCode, serverResult );
	}

	// 輸送品購入
	public static IEnumerator Shop_BuyFromSpecialSell( BonusNpcData data, Action<SERVER_CASTLE_CODE, SERVER_CODE> doProc )
	{
		// The request's code is kept directly as SERVER_CASTLE_CODE.
		SERVER_CASTLE_CODE castleCode = SERVER_CASTLE_CODE.OK;
		SERVER_CODE serverResult = SERVER_CODE.OK;

		//---------------------------------------------------
		// 輸送品の交換API（BonusNPCExchangeNPCItem.do）: 行商人のボーナス受け取りが聖霊石で輸送品と交換する (聖霊石不足は BONUS_LACK_JEWEL)
		//---------------------------------------------------
		yield return Instance.StartCoroutine( Request<WebAPI>( () => WebAPI.getBonusNpc( Instance, ( int )BONUS_NPC_TYPE.PEDDLER ), ( code, result ) => { castleCode = ( SERVER_CASTLE_CODE )code; serverResult = result; }, null, true ) );

		if( castleCode == SERVER_CASTLE_CODE.OK && serverResult == SERVER_CODE.OK )
		{
			SharePlayerData playerData = SharePlayerDB.instance.GetPlayerData();
			// Deducts the peddler's jewel price and adds the offered material by item number and
			// count.
			playerData.SetJewel( playerData.jewel - data.jewel );
			ShareItemDB.Instance.IncrementItemMaterialStore( ShareItemDB.Instance.GetEvolutionMaterialInfoByNo( data.paramItemNo ), data.num );
			// Removes the bought offer by reference, so data must be the same object held in
			// ShareShop.
			ShareShop.Instance.SetBonusNpcInfos( ShareShop.Instance.GetBonusNpcInfos().Where( a => a != data ).ToArray() );
		}

		// 処理結果
		if( doProc != null )
			doProc( castleCode, serverResult );
	}

	// 輸送品ボーナス受け取り処理
	public static IEnumerator Shop_GetBonusNpcBonus( BonusNpcData data, Action<SERVER_CASTLE_CODE, SERVER_CODE, Action> succsessAction, Action fiualedAction )
	{
		//---------------------------------------------------
		// 輸送品ボーナス受け取りAPI（BonusNPCGetbonus.do）
		//---------------------------------------------------
		yield return Instance.StartCoroutine( GetBonus( data, ( castleCode, serverCode, action ) => {
			// 処理結果
			if( succsessAction != null )
				succsessAction( castleCode, serverCode, fiualedAction );
		} ) );
	}

	// 人口回復アイテム登録
	public static IEnumerator Shop_RegistBirth( int uIdx, int itemID, Action<ShopItemData[], SERVER_CHARGE_CODE, SERVER_CODE> doProc )
	{
		//! データ更新してきました
		isBirth = true;
		// Same flag-and-wait pattern as the Update* calls. The uIdx and itemID arguments are not
		// used in this body.
		yield return null;

		//---------------------------------------------------
		// 人口回復アイテム登録API（Birth.do）
		//---------------------------------------------------
		yield return null;

		//! データ更新してきました
		while( isBirth )
		{
			yield return null;
		}

		// 処理結果
		if( doProc != null )
			doProc( productList_Charge, ( SERVER_CHARGE_CODE )birthResult_OutputReason, ( SERVER_CODE )exception_ReturnParam );
	}

	// メダル購入
	public static IEnumerator Shop_BuyVSMedal( ShopItemData data, ShareShop.ShopCallback doProc )
	{
		//! データ更新してきました
		isShopPurchase = true;
		yield return null;

		//---------------------------------------------------
		//コロシアムストア一括購入API（BothWinnerPurchase.do）
		//---------------------------------------------------
		yield return null;

		//! データ更新してきました
		while( isShopPurchase )
		{
			yield return null;
		}

		// 処理結果
		if( doProc != null )
			doProc( ( SERVER_SHOP_CODE )exception_ReturnParam, ( SERVER_CODE )exception_ReturnParam );
	}

	// 拡張ストア口一括購入
	public static IEnumerator Shop_BuyExpansionStore( ShopStoreFrameData data, ShareShop.ShopCallback doProc )
	{
		//! データ更新してきました
		isStoreFramePurchase = true;
		yield return null;

		//---------------------------------------------------
		// ストア枠一括購入API（StoreFramePurchase.do）
		//---------------------------------------------------
		yield return null;

		//! データ更新してきました
		while( isStoreFramePurchase )
		{
			yield return null;
		}

		// 処理結果
		if( doProc != null )
			doProc( ( SERVER_SHOP_CODE )exception_ReturnParam, ( SERVER_CODE )exception_ReturnParam );
	}

	public static IEnumerator Shop_SellGuardian( GuardianData[] datas, ShareShop.SellCallback doProc )
	{
		// Each sale rebuilds the shared Sell list from empty, converting local guardian numbers to
		// server uIdx values; the local delete runs only after a confirmed sale.
		Sell.ClearSellList();
		foreach( GuardianData data in datas )
			Sell.AddSellListGuardian( GetuIdx( data.UniqNo, uIdxType.GUARDIAN ) );
		yield return Instance.StartCoroutine( Shop_SellList( () => ShareDefenseDB.ins.DeleteGuardianData( datas ), doProc ) );
	}

	public static IEnumerator Shop_SellItem( WeaponParameterInformation data, int count, ShareShop.SellCallback doProc )
	{
		Sell.ClearSellList();
		Sell.AddSellListWeapon( data.id, count );
		yield return Instance.StartCoroutine( Shop_SellList( () => ShareItemDB.Instance.DecrementWeaponStore( data, count ), doProc ) );
	}

	public static IEnumerator Shop_SellItem( CrystalParameterInformation datas, ShareShop.SellCallback doProc )
	{
		Sell.ClearSellList();
		// Crystals are sold by id, with a fixed second argument of 0.
		Sell.AddSellListCrystal( datas.getID, 0 );
		yield return Instance.StartCoroutine( Shop_SellList( () => ShareItemDB.Instance.DeleteCrystal( datas ), doProc ) );
	}

	public static IEnumerator Shop_SellItem( ItemMaterialParameterInformation data, int count, ShareShop.SellCallback doProc )
	{
		Sell.ClearSellList();
		// Evolution materials and all other material types go through different sell list calls.
		if( data.type == ITEM_TYPE.EVOLUTION_MATERIAL )
			Sell.AddSellListEvolutionMaterial( data.id, count );
		else
			Sell.AddSellListWeaponMaterial( data.id, count );
		yield return Instance.StartCoroutine( Shop_SellList( () => ShareItemDB.Instance.DecrementItemMaterialStore( data, count ), doProc ) );
	}

	// 売却リストを送る (失敗したらダイアログを出し、通信できない・メンテナンスならやり直す)
	private static IEnumerator Shop_SellList( Action onSold, ShareShop.SellCallback doProc )
	{
		// Both codes are reset at the top of each attempt, so a retried sale does not report the
		// previous attempt's error.
		SERVER_CASTLE_CODE serverCode;
		SERVER_CODE serverResult;

		while( true )
		{
			serverCode = SERVER_CASTLE_CODE.OK;
			serverResult = SERVER_CODE.OK;

			// Waits for any other holder of busy, takes it and releases it once Sell is done, even
			// on failure.
			while( busy )
			{
				yield return null;
			}
			busy = true;

			Sell.sell( Instance );

			while( !Sell.isDone() )
			{
				yield return null;
			}
			busy = false;

			// Success needs no server or web error and no Sell-level error; only then does the
			// loop exit to the local update.
			if( !IsServerError() && !Sell.isError() )
			{
				break;
			}

			// Error kinds are checked in this order: a server range error keeps its code as the
			// castle code, a pure web error becomes CONTACT_ERROR, and anything else uses Sell's
			// own error code.
			if( IsServerResultError( out serverResult ) )
			{
				serverCode = ( SERVER_CASTLE_CODE )serverResult;
				serverResult = SERVER_CODE.PROC_ERROR;
			}
			else if( IsWebError() )
			{
				// CANT_CONNECTION accompanies CONTACT_ERROR so the dialog can show a connection
				// message.
				serverCode = SERVER_CASTLE_CODE.CONTACT_ERROR;
				serverResult = SERVER_CODE.CANT_CONNECTION;
			}
			else
			{
				serverCode = ( SERVER_CASTLE_CODE )Sell.getErrorCode();
				serverResult = SERVER_CODE.PROC_ERROR;
			}
			// Level 2 means only fatal codes reboot. Maintenance falls outside IsFatalError and so
			// returns here for another try.
			yield return Instance.StartCoroutine( ShareErrorDialog( ( int )serverCode, serverResult, 2 ) );

			// Contact and maintenance errors loop back to send the same sell list again after the
			// dialog closes.
			if( ( serverCode == SERVER_CASTLE_CODE.CONTACT_ERROR ) || ( serverCode == SERVER_CASTLE_CODE.MAINTENANCE_ERROR ) )
			{
				continue;
			}
			// A fatal code has already asked for a reboot inside the dialog, so the caller is not
			// called.
			if( IsFatalError( ( int )serverCode ) )
			{
				yield break;
			}
			// Other errors reach the caller once, with no local change.
			if( doProc != null )
				doProc( serverCode, serverResult );
			yield break;
		}

		// 売れた分を手元から減らし、ゴールドを更新する
		onSold();
		SharePlayerData playerData = SharePlayerDB.instance.GetPlayerData();
		// Gold is set to the server's total, not increased by a delta.
		playerData.SetGold( Sell.getGoldResult() );

		if( doProc != null )
			doProc( serverCode, serverResult );
	}
	#endregion

	#region メッセージボックス
	// 受信箱取得
	public static IEnumerator MessageBox_GetMessage( Action<MessageData[], SERVER_CODE> doProc )
	{
		SERVER_CODE serverResult = SERVER_CODE.OK;

		//---------------------------------------------------
		// メッセージBOXの一覧取得API（MessageList.do）
		//---------------------------------------------------
		yield return Instance.StartCoroutine( Request<Message>( () => Message.check( Instance ), ( code, result ) => serverResult = result ) );

		// On failure the previous MessageList is kept and passed to doProc.
		if( serverResult == SERVER_CODE.OK )
		{
			RS.MessageList list = Message.message;
			// The list is rebuilt from the response, so messages the server no longer returns drop
			// out locally.
			MessageList = new MessageData[list.messageListCnt];
			for( int i = 0; i < MessageList.Length; ++i )
			{
				MessageListItem item = list.messageList( i );
				// Server message numbers become local ids through GetRefIndex, so a message keeps
				// the same id across refreshes. Messages with append type NONE are text-only; all
				// others count as attachments.
				MessageList[i] = new MessageData( GetRefIndex( item.messageNo, uIdxType.MESSAGE ), string.Empty, item.title, item.isRead != 0, false, UnixTimeToSystemDate( item.receiveDate ),
					( item.appendDataType == ( int )RECEIVED_ITEM_TYPE.NONE ) ? MESSAGE_DATA_TYPE.TEXT_ONLY : MESSAGE_DATA_TYPE.ATTACHMENT,
					( RECEIVED_ITEM_TYPE )item.appendDataType, item.appendDataValue1, item.appendDataValue2, item.appendDataCnt );
				// The text field holds the HTML file name rather than the body; the body is
				// written into that file next.
				MessageList[i].text = MakeMessageBoxHtmlFileName( item.messageNo.ToString() );
				CreateMessageBoxHtmlFile( MessageList[i].text, item.textBody );
			}
			// The share log gets a new list made from the array.
			ShareMessageBox.instance.log = MessageList.ToList();
			// The cached unread count is recomputed from the new list.
			unReadMessageNum = MessageList.Count( x => !x.IsRead );
		}

		// 処理結果
		if( doProc != null )
			doProc( MessageList, serverResult );
	}

	// htmlファイル名生成
	private static string MakeMessageBoxHtmlFileName( string uIdx )
	{
		// For message number 123 this gives mbox_123.html. MessageBox_Delete rebuilds the name
		// from the same uIdx to find the file.
		return "mbox_" + uIdx + ".html";
	}

	// htmlファイル作成
	private static void CreateMessageBoxHtmlFile( string filename, string content )
	{
		// The body is inserted as raw HTML. Font size switches at a device width of 700 px, 16px
		// above and 10px below.
		string html = "<html><body style=\"background-color: rgb( 227, 195, 124 ); font-family: 'Josefin Slab','ヒラギノ角ゴ Pro W3','Hiragino Kaku Gothic Pro','メイリオ',Meiryo,'ＭＳ Ｐゴシック',sans-serif;\">"
			+ "<style type=\"text/css\">"
			+ "@media screen and (min-device-width: 700px){body{ font-size: 16px }}"
			+ "@media screen and (max-device-width: 699px){body{ font-size: 10px }}"
			+ "</style>"
			+ content
			+ "</body></html>";
		
		// An existing file with the same name is overwritten rather than appended to.
		string dl_path = Path.Combine( SharePathManager.instance.GetMBoxPath(), filename );
		// The file is written as UTF-8.
		StreamWriter sw = new StreamWriter( dl_path, false, Encoding.UTF8 );
		sw.Write( html );
		sw.Close();
	}

	// メッセージ既読化
	public static IEnumerator MessageBox_SetRead( List<int> list, Action<SERVER_CODE> doProc )
	{
		SERVER_CODE serverResult = SERVER_CODE.OK;
		// Local ids are converted to server uIdx values before the request, since the server knows
		// only those.
		List<long> readList = list.Select( id => GetuIdx( id, uIdxType.MESSAGE ) ).ToList();

		//---------------------------------------------------
		// メッセージBOXの既読化API（SetReadMessageBoxStatus.do）
		//---------------------------------------------------
		yield return Instance.StartCoroutine( Request<Message>( () => Message.read( Instance, readList, new List<long>() ), ( code, result ) => serverResult = result ) );

		if( serverResult == SERVER_CODE.OK )
		{
			// Only messages whose local id was in the request are marked read, and only after the
			// server accepted it.
			foreach( MessageData data in MessageList.Where( x => list.Contains( x.id ) ) )
			{
				data.IsRead = true;
			}
			unReadMessageNum = MessageList.Count( x => !x.IsRead );
		}

		// 処理結果
		if( doProc != null )
			doProc( serverResult );
	}

	// メッセージの追加情報を取得
	public static IEnumerator MessageBox_GetAppendData( int tab, MessageData message, Action<int, SERVER_CASTLE_CODE, SERVER_CODE> doProc )
	{
		// The code is cast to SERVER_CASTLE_CODE for the caller.
		SERVER_CASTLE_CODE serverCode = SERVER_CASTLE_CODE.OK;
		SERVER_CODE serverResult = SERVER_CODE.OK;

		//---------------------------------------------------
		// メッセージの添付情報取得API（Message.do）
		//---------------------------------------------------
		yield return Instance.StartCoroutine( Request<Message>( () => Message.getAppendData( Instance, GetuIdx( message.id, uIdxType.MESSAGE ) ), ( code, result ) => { serverCode = ( SERVER_CASTLE_CODE )code; serverResult = result; } ) );

		// 受け取ったものは所持データの取り直しで届く
		if( serverCode == SERVER_CASTLE_CODE.OK && serverResult == SERVER_CODE.OK )
			yield return Instance.StartCoroutine( SetupPlayerProperties( result => serverResult = result ) );

		// 処理結果
		if( doProc != null )
			doProc( tab, serverCode, serverResult );
	}

	// メッセージを削除
	public static IEnumerator MessageBox_Delete( List<MessageData> list, List<int> list_id, Action<List<int>, SERVER_CODE, Action<SERVER_CODE>> successAction, Action<SERVER_CODE> failedAction )
	{
		SERVER_CODE serverResult = SERVER_CODE.OK;
		// Local ids are mapped to server uIdx values before the request; an unknown id is sent as
		// 0.
		List<long> deleteList = list_id.Select( id => GetuIdx( id, uIdxType.MESSAGE ) ).ToList();

		//---------------------------------------------------
		// メッセージ削除API（MessageReceiptStatus.do）
		//---------------------------------------------------
		yield return Instance.StartCoroutine( Request<Message>( () => Message.delete( Instance, deleteList ), ( code, result ) => serverResult = result ) );

		// 処理結果
		if( ( serverResult == SERVER_CODE.OK ) )
		{
			// Only items whose id is in list_id are handled. For each, the HTML file is removed
			// and the message is dropped from MessageList by reference.
			foreach( MessageData data in list.Where( x => list_id.Contains( x.id ) ) )
			{
				// The file name is rebuilt from the server number, the same way
				// MessageBox_GetMessage made it.
				File.Delete( Path.Combine( SharePathManager.instance.GetMBoxPath(), MakeMessageBoxHtmlFileName( GetuIdx( data.id, uIdxType.MESSAGE ).ToString() ) ) );
				// The array is rebuilt once per deleted message; the caller's screens remove their
				// own entries through successAction.
				MessageList = MessageList.Where( ( val, idx ) => val != data ).ToArray();
			}
			// 各画面で削除してもらう
			successAction( list_id, serverResult, failedAction );
		}
		else
		{
			// 処理結果
			if( failedAction != null )
				failedAction( serverResult );
		}
	}

	public static int GetUnReadMessages()
	{
		// The count cached by MessageBox_GetMessage and MessageBox_SetRead; no request is made.
		return unReadMessageNum;
	}

	/// <summary>
	/// メッセージBOXの未読確認API
	/// </summary>
	/// <param name="doProc">成否、未読メッセージ数</param>
	public static IEnumerator MessageBox_GetUnRead( Action<int, SERVER_CODE> doProc = null )
	{
		SERVER_CODE serverResult = SERVER_CODE.OK;

		//---------------------------------------------------
		// メッセージ一覧取得API（MessageList.do）
		//---------------------------------------------------
		yield return Instance.StartCoroutine( MessageBox_GetMessage( ( list, result ) => serverResult = result ) );

		// Counts from MessageList even when the fetch failed, so it then reports the unread count
		// of the previous list.
		if( doProc != null )
			doProc( MessageList.Where( x => !x.IsRead ).Count(), serverResult );
	}
	#endregion

	#region その他
	/// <summary>
	/// ジュエル情報取得
	/// </summary>
	/// <param name="doProc">成否、取得ジュエル数、取得ジュエルボーナス数</param>
	public static IEnumerator Others_JewelDetail( Action<int, int, SERVER_CHARGE_CODE, SERVER_CODE> doProc )
	{
		SERVER_CHARGE_CODE serverCode = SERVER_CHARGE_CODE.OK;
		SERVER_CODE serverResult = SERVER_CODE.OK;

		//---------------------------------------------------
		// ジュエル情報の取得API（JewelDetail.do）
		//---------------------------------------------------
		yield return Instance.StartCoroutine( Request<Generic>( () => Generic.check( Instance, "jewel" ), ( code, result ) => { serverCode = ( SERVER_CHARGE_CODE )code; serverResult = result; } ) );

		// The first count is always 0; the second is castle_jewel from the generic data just
		// fetched.
		if( doProc != null )
			doProc( 0, Generic.Jewel.castle_jewel, serverCode, serverResult );
	}

	/// <summary>
	/// キャンペーンコード処理
	/// </summary>
	/// <param name="doProc">成否、アイテムリスト、有効検証結果</param>
	public static IEnumerator Others_CampaignCode( string code, Action<ReceivedItemInformation[], SERVER_FRIEND_CODE, SERVER_CODE> doProc )
	{
		// items stays null unless the server code is 0; ToReceivedItems then builds it from the
		// response.
		SERVER_FRIEND_CODE campaignResult = SERVER_FRIEND_CODE.OK;
		SERVER_CODE serverResult = SERVER_CODE.OK;
		ReceivedItemInformation[] items = null;

		//---------------------------------------------------
		// キャンペーンコードの処理API（CampainCode.do）
		//---------------------------------------------------
		yield return Instance.StartCoroutine( Request<WebAPI>( () => WebAPI.setCampaignCode( Instance, code ), ( fcode, result ) => { campaignResult = ( SERVER_FRIEND_CODE )fcode; serverResult = CampaignResult( fcode, result ); if( fcode == 0 ) items = ToReceivedItems(); }, null, true ) );

		// もらったアイテムは所持データ・受信箱の取り直しで届く
		if( campaignResult == SERVER_FRIEND_CODE.OK && serverResult == SERVER_CODE.OK )
			yield return Instance.StartCoroutine( SetupPlayerProperties( result => serverResult = result ) );

		if( doProc != null )
			doProc( items, campaignResult , serverResult );
	}

	/// <summary>
	/// 招待コード処理
	/// </summary>
	/// <param name="doProc">成否、招待結果</param>
	public static IEnumerator Others_InviteCode( int uIdx, Action<FriendData, SERVER_FRIEND_CODE, SERVER_CODE> doProc )
	{
		// The inviting player's id is sent as the code string through the same request used for
		// campaign codes.
		FriendData resInviteFriend = null;
		SERVER_FRIEND_CODE inviteResult = SERVER_FRIEND_CODE.OK;
		SERVER_CODE serverResult = SERVER_CODE.OK;

		//---------------------------------------------------
		// 招待コードを通知する API (Invite_Friend.do)
		//---------------------------------------------------
		yield return Instance.StartCoroutine( Request<WebAPI>( () => WebAPI.setCampaignCode( Instance, uIdx.ToString() ), ( fcode, result ) => { inviteResult = ( SERVER_FRIEND_CODE )fcode; serverResult = CampaignResult( fcode, result ); }, null, true ) );

		// 招待してくれたプレイヤー
		if( inviteResult == SERVER_FRIEND_CODE.OK && serverResult == SERVER_CODE.OK )
			yield return Instance.StartCoroutine( Friend_SearchFriend( uIdx, ( data, fcode, result ) => { resInviteFriend = data; inviteResult = fcode; serverResult = result; } ) );

		if( doProc != null )
			doProc( resInviteFriend, ( Share.SERVER_FRIEND_CODE )inviteResult, serverResult );
	}
	#endregion

	// コードを受け付けなかったサーバーの結果はコードの結果で、通信は成功している
	private static SERVER_CODE CampaignResult( int fcode, SERVER_CODE result )
	{
		// A rejected code (non-zero fcode) arriving with PROC_ERROR is reported as OK, so callers
		// read the rejection from fcode. For example fcode 3 with PROC_ERROR gives OK, fcode 3
		// with NETWORK_ERROR stays NETWORK_ERROR, and fcode 0 passes result through.
		return ( fcode != 0 && result == SERVER_CODE.PROC_ERROR ) ? SERVER_CODE.OK : result;
	}

	// UNIX時間をローカル時刻に変換する
	public static DateTime UnixTimeToSystemDate( long unixTime )
	{
		// Counts seconds from the Unix epoch in UTC and then converts to the device's local zone;
		// 86400 gives one day after the epoch in local time.
		return new DateTime( 1970, 1, 1, 0, 0, 0, DateTimeKind.Utc ).AddSeconds( unixTime ).ToLocalTime();
	}
}
