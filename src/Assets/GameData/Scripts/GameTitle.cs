/*
 * Drives the title scene: a signature fades in, then the terms-of-use agreement appears until
 * PlayerPrefs "Terms" is 1, otherwise the caution screen, and after that the title screen. Awake
 * connects each panel's tap events to the handlers below, so the flow moves forward only through
 * those callbacks and the login coroutines. UserLogin and UserTransfer poll RS request objects
 * once per frame. On an error they show a window, wait until ServerErrCallback clears
 * bShowServerErr, and then reload the Title scene. After a successful login, nextScene reads the
 * user's server status and TutorialStep and chooses Download, City or Prologue.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Text;
using System.Collections.Generic;

public class GameTitle : MonoBehaviour
{
	// サーバーエラーでシーンを破棄されるため自分で判定してOKにする
	public bool bShowServerErr;
	// 画面演出関連
	private float m_fadeTime_Normal = 0.15f;
	private float m_fadeTime_Slow = 0.5f;
	[SerializeField]
	private GUI_TownB_Fade m_fade;
	[SerializeField]
	private GUI_TitleB_Signature m_signature;
	[SerializeField]
	private GUI_TitleB_ConfirmAgree m_confirmAgree;
	[SerializeField]
	private GUI_TitleB_Agreement m_agreement;
	[SerializeField]
	private GUI_TitleB_Caution m_caution;
	[SerializeField]
	private GUI_TitleB_Title m_title;
	[SerializeField]
	private GUI_TitleB_SelectPlay m_selectPlay;
	[SerializeField]
	private GUI_TitleB_ConfirmLoginBridge m_confirmLoginBridge;
	[SerializeField]
	private GUI_TitleB_NewVersion m_newVesion;
	[SerializeField]
	private GUI_TownB_FullHtmlWindow m_navi;
	[SerializeField]
	private GUI_LoadB m_loading;
	[SerializeField]
	private GameObject m_dataRepairGroupObj;
	
	// 遷移制御
	private bool m_bGotoNewgame = false;
	private bool bFrist_Start2;				// 初回ロジック起動時
	/// <summary>
	/// Set only by the data-repair path; when it is set, nextScene sends an initialized user to
	/// Download mode 1 instead of continuing to City.
	/// </summary>
	private bool bNewGame = false;
	
	/// <summary>
	/// Runs as a coroutine. The fade chain only starts here and then continues through its
	/// callbacks, while the rest of the method does the cleanup.
	/// </summary>
	private IEnumerator Start()
	{
		this.m_fade.gameObject.SetActive(true);
		this.m_signature.show(true);
		this.m_fade.fadeIn(m_fadeTime_Slow, () => {
			this.m_fade.delayFadeOut(2.0f, m_fadeTime_Normal, Color.white, () => {
				this.m_signature.hide();
				// GetInt returns 0 when the key is absent, so a fresh install shows the agreement
				// screen.
				int terms = PlayerPrefs.GetInt("Terms");
				if (terms == 0) this.m_confirmAgree.show(TermsOfUseUrl());
				else this.m_caution.show();
				this.m_fade.fadeIn(m_fadeTime_Normal, null);
			});
		});
		
		// 初期化完了を待つ
		if (RexStayProc.gb_isGoToTitleOnce == true) {
			// AssetCleanUp
			SingletonMonoBehaviour<RexAssetBundle>.Instance.RemoveObjAll(false);
			// Runs only when the title is entered again. RemoveObjAll and RemoveAllAssets are each
			// called with both false and true, so both sets of loaded bundle assets are dropped.
			SingletonMonoBehaviour<RexAssetBundle>.Instance.RemoveObjAll(true);
			RexAssetBundle.RemoveAllAssets(false);
			RexAssetBundle.RemoveAllAssets(true);
			
			// 会話データ
			if(RexOnlineProc.IsEnabled())
			{
				// チュートリアル
				m_bGotoNewgame = true;
				RexOnlineProc.InitStates();
			}
			
			// 汎用データ
			if(GameDataHolder.Instance != null)
			{
				GameDataHolder.Instance.RemoveShareInstances();
				GameDataHolder.Instance.RestartInit();
				var gameData = GameObject.Find("GameData");	// HACK: バッドプラクティス
				if(gameData != null) DestroyImmediate(gameData, true);
			}
			
			// Waits for Unity to release assets that are no longer referenced now that the objects
			// above have been dropped.
			yield return Resources.UnloadUnusedAssets();
		}
		else {
			// On the first visit nothing is cleared. The flag makes every later return to the
			// title take the cleanup branch.
			RexStayProc.gb_isGoToTitleOnce = true;
		}
	}

	void Update()
	{
	}
	
	
	//=========================================================================
	// タイトル.タップ処理
	//=========================================================================
	private void Awake()
	{
		// Subscribing in Awake means every handler is attached before Start shows the first panel.
		this.m_confirmAgree.onTappedBtAgree += this.ConfirmAgree_onTappedBtAgree;
		this.m_confirmAgree.onTappedBtAgreement += this.ConfirmAgree_onTappedBtAgreement;
		this.m_agreement.onTappedBtClose += this.Agreement_onTappedBtClose;
		this.m_caution.onSkip += this.Coution_onSkip;
		
		this.m_title.onTappedTitle += this.Title_onTappedTitle;
		this.m_title.onTappedBtDataRepair += this.Title_onTappedBtDataRepair;
		this.m_selectPlay.onTappedBtNewGame += this.SelectPlay_onTappedBtNewGame;
		this.m_selectPlay.onTappedBtContinue += this.SelectPlay_onTappedBtContinue;
		this.m_confirmLoginBridge.onTappedBtLogin += this.ConfirmLoginBridge_onTappedBtLogin;
		this.m_confirmLoginBridge.onTappedBtBack += this.ConfirmLoginBridge_onTappedBtBack;
		this.m_newVesion.onTappedBtUpdate += this.ConfirmVersionUp;
		
		bNewGame = false;
		// Clears the global pause flag held by RexStayProc each time the title loads.
		RexStayProc.s_bPause = false;
		
		m_bGotoNewgame = true;
	}

	private void ConfirmAgree_onTappedBtAgreement()
	{
		this.m_confirmAgree.hide();
		this.m_agreement.show("TermsOfUse");
	}
	
	private void ConfirmAgree_onTappedBtAgree()
	{
		this.m_fade.fadeout(m_fadeTime_Normal, Color.white, () => {
			// The agreement is saved only after the fade-out finishes, so Start skips this screen
			// on later launches.
			PlayerPrefs.SetInt("Terms", 1);
			PlayerPrefs.Save();
			
			this.m_confirmAgree.hide();
			this.m_caution.show();
			this.m_fade.fadeIn(m_fadeTime_Normal, null);
		});
	}
	
	private void Agreement_onTappedBtClose()
	{
		this.m_agreement.hide();
		this.m_confirmAgree.show(TermsOfUseUrl());
	}
	
	// 利用規約のページの端末上のアドレス(アプリ内の表示が書き出すのと同じファイル、まだ無ければResourcesから書き出す)
	private string TermsOfUseUrl()
	{
		// The file is written from the TermsOfUse TextAsset only when it does not already exist,
		// so a file already on the device is reused unchanged.
		string path = SharePathManager.instance.GetHTMLFilePath() + "TermsOfUse";
		if (!System.IO.File.Exists(path))
		{
			System.IO.Directory.CreateDirectory(SharePathManager.instance.GetHTMLFilePath());
			System.IO.File.WriteAllBytes(path, (Resources.Load("HTML/TermsOfUse") as TextAsset).bytes);
		}
		return "file://" + path;
	}
	
	private void Coution_onSkip()
	{
		this.m_fade.fadeout(m_fadeTime_Normal, Color.white, () => {
			this.m_caution.hide();
			
			// データを消している場合は修復ボタンを非表示にする
			if(SingletonMonoBehaviour<RexStayProc>.Instance.TutorialStep == 0)
			{
				// At TutorialStep 0, both the repair button and its group object are hidden before
				// the title appears.
				this.m_title.hideDataRepairButton();
				this.m_dataRepairGroupObj.SetActive(false);
			}
			
			this.m_title.show(true);
			SingletonMonoBehaviour<SoundPlayer>.Instance.PlayBGM("BGM_001", true);
			this.m_fade.fadeIn(m_fadeTime_Slow, null);
		});
	}
	
	private void Title_onTappedTitle()
	{
		if (SingletonMonoBehaviour<RexStayProc>.Instance != null) {
			SingletonMonoBehaviour<RexStayProc>.Instance.SetOnlineMode();
		}
		
		this.m_title.hide();
		
		// With no saved UUID, the tutorial step is reset to 0, NewFlag data is removed and the
		// new/continue choice is shown; with a UUID, the method goes on to the next scene or to
		// login.
		if (!RS.Save.chkUUID()) {
			PlayerPrefs.SetInt("TutorialStep", 0);
			PlayerPrefs.Save();
			NewFlag.Remove();
			this.m_selectPlay.show(true);
		}
		else if (bFrist_Start2)
		{
			nextScene();
		}
		else
		{
			this.StartCoroutine("UserLogin");
		}
	}
	
	private void Title_onTappedBtDataRepair()
	{
		// Copies the saved UUID into the WebAPI before switching to the Download scene in mode 1.
		// nextScene also calls this method when a started game is missing download files.
		if (RS.Save.chkUUID()) {
			RS.SelvaTec.WebAPI._UUID = RS.Save.getUUID();
		}
		bNewGame = true;
		m_bGotoNewgame = true;
		SingletonMonoBehaviour<RexStayProc>.Instance.SetOnlineMode();
		SingletonMonoBehaviour<RexStayProc>.Instance.ChangeScene(RexStayProc.SceneType.Download, 1, null);
	}

	private void SelectPlay_onTappedBtNewGame()
	{
		this.m_selectPlay.hide();
		// A new game runs the same UserLogin coroutine as a returning player; nextScene then
		// routes the user by their server status.
		this.StartCoroutine("UserLogin");	// ログインだけ行う
	}
	
	private void SelectPlay_onTappedBtContinue()
	{
		this.m_selectPlay.hide();
		this.m_confirmLoginBridge.show(true);
	}
	
	private void ConfirmLoginBridge_onTappedBtLogin()
	{
		this.m_confirmLoginBridge.hide();
		this.StartCoroutine("UserTransfer");

	}
	
	private void ConfirmLoginBridge_onTappedBtBack()
	{
		this.m_confirmLoginBridge.hide();
		this.m_selectPlay.show(true);
	}
	
	/// <summary>
	/// Requests a transfer URL and polls RS.User until it is done. On success it records
	/// UserTransfer in the saved key-values, which the next successful login clears while raising
	/// TutorialStep to at least 9, and then opens the URL in the browser.
	/// </summary>
	private IEnumerator UserTransfer()
	{
		RS.User.getUserTransferUrl(this);
		while (!RS.User.isDone())
		{
			yield return null;
		}
		
		if(RS.User.isError())
		{
			// Waits for the user to close the error window (ServerErrCallback clears
			// bShowServerErr), then reloads the title scene.
			ShowServerErrWindow(RS.User.getErrorCode(), Share.SERVER_CODE.FATAL, ServerErrCallback);
			while(bShowServerErr)
			{
				yield return null;
			}
			SingletonMonoBehaviour<RexStayProc>.Instance.ChangeScene(RexStayProc.SceneType.Title, 0, null);
			yield break;
		}
		
		// データ転送
		RS.Save.setKV("UserTransfer", "1");
		
		// ブラウザ起動
		Application.OpenURL(RS.User.getResponse());
		
		// UIに戻す
		this.m_title.show(true);
	}

	/// <summary>
	/// Initializes notifications first, then logs in inside a for loop. Error 990103 is the only
	/// outcome that repeats the loop; every other result either breaks out after the shop setup or
	/// ends the coroutine.
	/// </summary>
	private IEnumerator UserLogin()
	{
		// ノーティフィケーション
		RS.Notification.Init(this);
		while (!RS.Notification.isDone())
		{
			yield return null;
		}
		
		if(RS.Notification.isError())
		{
			ShowServerErrWindow(RS.Notification.getErrorCode(), Share.SERVER_CODE.FATAL, ServerErrCallback);
			while(bShowServerErr)
			{
				yield return null;
			}
			SingletonMonoBehaviour<RexStayProc>.Instance.ChangeScene(RexStayProc.SceneType.Title, 0, null);
			yield break;
		}
		
		m_loading.gameObject.SetActive(true);
		m_loading.showBasic("LOGIN", new string[4]{ "", ".", "..", "..." }, null);
		for(;;) {
			// ログイン
			RS.User.Login(this);
			while (!RS.User.isDone())
			{
				yield return null;
			}
			
			if(RS.User.isError())
			{
				// Error 110502 shows one of two alerts, chosen by whether a transfer was started.
				// The UserTransfer mark is cleared, so the pending-transfer alert appears only
				// once.
				if(RS.User.getErrorCode() == 110502)
				{
					// Set here because ShowAlertWindow, unlike ShowServerErrWindow, does not set
					// the flag itself, and the wait loop below needs it.
					bShowServerErr = true;
					m_loading.gameObject.SetActive(false);
					
					if(RS.Save.chkKV("UserTransfer"))
					{
						RS.Save.clrKV("UserTransfer");
						ShowAlertWindow("ログインエラー",
							"データの引き継ぎが完了しておりません。\n" +
							"「SQUARE ENIX BRIDGE」に\n" +
							"登録済の方は「続きから」を選択し\n" +
							"データの引き継ぎを完了してください。",
							ServerErrCallback );
					}
					else
					{
						ShowAlertWindow("ログインエラー",
							"ユーザー認証に失敗しました。\n" +
							"「SQUARE ENIX BRIDGE」に\n" +
							"登録済の方はデータの引き継ぎを行ってください。\n" +
							"未登録の方ははじめからプレイしてください。",
							ServerErrCallback );
					}
				}
				else if(RS.User.getErrorCode() == 110403 || RS.User.getErrorCode() == 110503)
				{
					bShowServerErr = true;
					m_loading.gameObject.SetActive(false);
					
					StringBuilder b = new StringBuilder();
					b.AppendLine("データが破損しています。\n再インストールを行ってください。");
					b.AppendFormat ("エラーコード：{0}", RS.User.getErrorCode ());
					ShowAlertWindow("ログインエラー", b.ToString(), ServerErrCallback);
				}
				else if(RS.User.getErrorCode() == 990103)
				{
					// ゲームデータを消すなどで再度ログインを行わなければならないとき対応
					continue;
				}
				else
				{
					ShowServerErrWindow(RS.User.getErrorCode(), Share.SERVER_CODE.FATAL, ServerErrCallback);
				}
				
				// Every non-retry login error ends here: wait for the OK callback, then reload the
				// title.
				while(bShowServerErr)
				{
					yield return null;
				}
				SingletonMonoBehaviour<RexStayProc>.Instance.ChangeScene(RexStayProc.SceneType.Title, 0, null);
				yield break;
			}
			else {
				// ユーザー転送後に再ログインするためここでフラグを落とす
				if(RS.Save.chkKV("UserTransfer"))
				{
					RS.Save.clrKV("UserTransfer");
					// TutorialStep is only raised, never lowered; for example, step 4 becomes 9
					// and step 12 stays 12.
					if(SingletonMonoBehaviour<RexStayProc>.Instance.TutorialStep < 9)
						SingletonMonoBehaviour<RexStayProc>.Instance.TutorialStep = 9;
				}
				
				// チュートリアル等の関係でここでインアプリは初期化しておく
				RS.Shop.initPurchase(this, "YOUR_GOOGLE_PLAY_LICENSE_KEY");
				// The shop setup must finish before login completes. Its errors other than 200101
				// end the flow the same way login errors do, and 200002 gets its own alert.
				while (!RS.Shop.isDone())
				{
					yield return null;
				}
				// WiFiがつながらないエラー(200101)は無視する. ログインには影響なし
				if(RS.Shop.isError() && RS.Shop.getErrorCode() != 200101)
				{
					if(RS.Shop.getErrorCode() == 200002)
					{
						Debug.Log( "error:200002" );
						bShowServerErr = true;
						m_loading.gameObject.SetActive(false);
						
						ShowAlertWindow("Googleアカウントの確認","Googleアカウントを設定していないため起動できません", ServerErrCallback );
					}
					else
					{
						ShowServerErrWindow(RS.Shop.getErrorCode(), Share.SERVER_CODE.FATAL, ServerErrCallback);
					}
					
					
					while(bShowServerErr)
					{
						yield return null;
					}
					SingletonMonoBehaviour<RexStayProc>.Instance.ChangeScene(RexStayProc.SceneType.Title, 0, null);
					yield break;
				}
			}
			break;
		}
		m_loading.hideBasic();
		m_loading.gameObject.SetActive(false);
		
		// 次の画面に進む
		this.nextScene();
	}
	
	/// <summary>
	/// Copies the user's server flags into RexOnlineProc statics and then picks a route. A started
	/// game with missing download files goes to repair. A user who turned the gacha but is not yet
	/// initialized goes to Download, or resumes at step 8. An initialized user goes to City, or to
	/// Download mode 1 after repair. A user with no gacha, no name and a step above 0 goes to
	/// Prologue. Anyone else goes to Download mode 0.
	/// </summary>
	private void nextScene()
	{
		// ユーザーステータス
		if(RS.User.isBRIDGEReg()) RexOnlineProc.gb_bridge = true;
		// Each assignment inside the if stores the flag and, only when it is true, also copies the
		// related value. When the flag is false, the old name or troop number is left as it was.
		if(RexOnlineProc.gb_isSetUserName = RS.User.isSetUserName()) RexOnlineProc.gp_userName = RS.User.UserName();
		if(RexOnlineProc.gb_isTurnGacha = RS.User.isTurnGacha()) RexOnlineProc.gb_shareTroopIdOnStart = RS.User.GachaTroopsNo();
		RexOnlineProc.gb_isSetHomeTown = RS.User.isSetHomeTownAre();
		RexOnlineProc.gb_isSetLivingArea = RS.User.isSetLivingArea();
		RexOnlineProc.gb_shareIsFirstLvup = RS.User.isMakeUserInit();
		
        // An initialized user counts as at least step 9, which also makes the download check below
        // take the repair path.
        if (RexOnlineProc.gb_shareIsFirstLvup && SingletonMonoBehaviour<RexStayProc>.Instance.TutorialStep < 9)
        {
            SingletonMonoBehaviour<RexStayProc>.Instance.TutorialStep = 9;
        }
		
		// 追加ダウンロード
		if (RexOnlineProc.Download_CheckFile() != 0) {
			// Missing files matter here only for a game already under way; a newer player
			// continues along the routes below.
			if (SingletonMonoBehaviour<RexStayProc>.Instance.TutorialStep > 8 || RexOnlineProc.gb_shareIsFirstLvup == true) {	// すでにゲーム開始済み
				// 修復処理
				this.Title_onTappedBtDataRepair();
				return;
			}
		}
		
		if (RS.User.isTurnGacha() == true && RS.User.isMakeUserInit() == false)
		{
			// For example, step 1 becomes 3 and sets b_isGotoReload, while step 8 stays at 8 and
			// resumes through Continue2ndDownload.
			if (SingletonMonoBehaviour<RexStayProc>.Instance.TutorialStep < 3) {
				SingletonMonoBehaviour<RexStayProc>.Instance.TutorialStep = 3;
				SingletonMonoBehaviour<RexStayProc>.Instance.b_isGotoReload = true;
			}
			
			// 中断していたらダウンロード画面へ
			if (SingletonMonoBehaviour<RexStayProc>.Instance.TutorialStep == 8) {
				StartCoroutine(Continue2ndDownload());
			}
			else {
				SingletonMonoBehaviour<RexStayProc>.Instance.ChangeScene(RexStayProc.SceneType.Download, 0, null);
			}
		}
		else  if (RS.User.isMakeUserInit() == true)
		{
			if(SingletonMonoBehaviour<RexStayProc>.Instance.TutorialStep < 9) {
				SingletonMonoBehaviour<RexStayProc>.Instance.TutorialStep = 9;
			}
			
			SingletonMonoBehaviour<RexStayProc>.Instance.b_isGotoReload = false;
			
			if (bNewGame) {
				SingletonMonoBehaviour<RexStayProc>.Instance.ChangeScene(RexStayProc.SceneType.Download, 1, null);
			}
			else {
				StartCoroutine(ContinueGameStart());
			}
		}
		else if (RS.User.isTurnGacha() == false && RS.User.isSetUserName() == false && SingletonMonoBehaviour<RexStayProc>.Instance.TutorialStep > 0) {
			StartCoroutine (PrologueStart ());
		}
		else {
			SingletonMonoBehaviour<RexStayProc>.Instance.ChangeScene(RexStayProc.SceneType.Download, 0, null);
		}
	}

	private IEnumerator Continue2ndDownload()
	{
		// Each step is yielded so the game data finishes loading and the sound player changes
		// before the scene switch.
		yield return StartCoroutine (SingletonMonoBehaviour<RexStayProc>.Instance.LoadGameDataAsset ());
		yield return StartCoroutine(SingletonMonoBehaviour<RexStayProc>.Instance.SoundPlayerChangeCo(true));
		SingletonMonoBehaviour<RexStayProc>.Instance.ChangeScene(RexStayProc.SceneType.Download, 0, null);
	}

	private IEnumerator ContinueGameStart()
	{
		yield return StartCoroutine (SingletonMonoBehaviour<RexStayProc>.Instance.LoadGameDataAsset ());
		yield return StartCoroutine(SingletonMonoBehaviour<RexStayProc>.Instance.SoundPlayerChangeCo(true));
		SingletonMonoBehaviour<RexStayProc>.Instance.ChangeScene(RexStayProc.SceneType.City, 0, null);
	}

	private IEnumerator PrologueStart()
	{
		// The step is reset to 0 before loading. Shared data is set up for standalone use only
		// after the asset load completes.
		SingletonMonoBehaviour<RexStayProc>.Instance.TutorialStep = 0;
		yield return StartCoroutine(SingletonMonoBehaviour<RexStayProc>.Instance.LoadGameDataAsset());
		SingletonMonoBehaviour<RexStayProc>.Instance.b_isGotoReload = true;
		GameDataHolder.Instance.SetupStandaloneShareData();
		yield return StartCoroutine(SingletonMonoBehaviour<RexStayProc>.Instance.SoundPlayerChangeCo(true));
		SingletonMonoBehaviour<RexStayProc>.Instance.ChangeScene(RexStayProc.SceneType.Prologue, 0, null);
	}

	//--------------------------------------------------
	// エラー表示用
	private void ShowAlertWindow(string title, string message, Action callback=null)
	{
		GUI_AlertBasic.Object.show(title, message, callback);
	}
	
	public void ShowServerErrWindow(int ErrCode, Share.SERVER_CODE Kind, Action callback=null)
	{
		// Set before anything else so that callers' wait loops block until the window is closed.
		bShowServerErr = true;
		
		// サーバーエラーに対して設けた退避処理
		m_loading.gameObject.SetActive(false);
		{
			// The WebAPI result is checked before the error code: 2 opens the new-version panel,
			// while 3 and 1 start RexOnlineProc.ShareErrorDialog with fixed codes and return at
			// once.
			int nErrResult = RS.SelvaTec.WebAPI.getResult();
			if(nErrResult == 2) {			// バージョンアップ
				m_newVesion.gameObject.SetActive(true);
				return;
			}
			else if(nErrResult == 3) {		// 強制停止通信
				StartCoroutine( RexOnlineProc.ShareErrorDialog(
					990111,
					Share.SERVER_CODE.PROC_ERROR,
					0, false, false)
				);
				return;
			}
			else if(nErrResult == 1) {		// メンテナンス
				StartCoroutine( RexOnlineProc.ShareErrorDialog(
					990104,
					Share.SERVER_CODE.MAINTENANCE_ERROR,
					1, false, false)
				);
				return;
			}
		}
		
		// サーバーエラーのフォールバック
		if(RS.SelvaTec.WebAPI.getErrorCode() == 0 && 						// 汎用エラー以外
			RS.SelvaTec.WebAPI.isError() && 									// エラーで
			RS.SelvaTec.WebAPI.strError == null && 							// 例外が無い
			RS.SelvaTec.WebAPI.Message != string.Empty) {	// ステータスメッセージあり
			ErrCode = 2;
		}

		// サーバーの返してるエラーを使う
		if(ErrCode == 990108) {		// アカウント停止
			StringBuilder b = new StringBuilder();
			b.AppendLine("このアカウントは\n現在、サービスの提供停止となっております。\nご不明な点がある場合は\nサポートセンターまでお問い合わせください。");
			b.AppendFormat ("エラーコード：{0}", ErrCode);
			ShowAlertWindow("サービス停止中", b.ToString(), callback);
		}
		else {
			// 共通エラー
			GUI_AlertBasic.Object.showServerCommonError(ErrCode, Kind, callback);
		}
	}
	
	// サーバーエラーOKコールバック
	public void ServerErrCallback()
	{
		// Clearing the flag releases the wait loops in UserLogin and UserTransfer.
		bShowServerErr = false;
	}
	
	//▼▼▼ フック関数 ▼▼▼
	// バージョンアップOKコールバック
	private void ConfirmVersionUp()
	{
		// Reads the same WebAPI result as ShowServerErrWindow: 2 reloads the title and opens the
		// store URL, 3 goes to Download mode 0, and any other value does nothing.
		int nErrResult = RS.SelvaTec.WebAPI.getResult();
		
		// バージョンアップ
		if(nErrResult == 2) {
			// 第一画面に戻ってストアを起動する
			SingletonMonoBehaviour<RexStayProc>.Instance.ChangeScene(RexStayProc.SceneType.Title, 0, null);
			Application.OpenURL (RexOnlineProc.applicationStoreURL);
		}
		// 中断
		else if(nErrResult == 3) {
			SingletonMonoBehaviour<RexStayProc>.Instance.ChangeScene(RexStayProc.SceneType.Download, 0, null);
		}
	}
}
