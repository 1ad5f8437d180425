/*
 * Runs the data download step of the game's start-up and then hands off to the next scene. The
 * Start coroutine waits for the shared loading flag on RexStayProc to clear. It then uses
 * TutorialStep and IsConditionBattleDL to pick a path: a tutorial scenario with a confirm window,
 * or a Wi-Fi alert, followed by a package download with a progress bar, an HTML copy, and optional
 * birth/current area prompts. UI and server callbacks report back only through the shared fields
 * flagParam, birthLandAreaNo and serverCode, which Start polls or checks after each step. It ends
 * by choosing the Title, Prologue or City scene.
 */
using System.Linq;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
/// <summary>
/// データダウンロード
/// </summary>
public class DataDownload : MonoBehaviour {

    float saveBunrate = 0.0f;

    [SerializeField]
    private GUI_LoadB guiLoadB;

    /// <summary>
    /// Assigned only when the tutorial prefab is instantiated in the first branch of Start; later
    /// used for the confirm, birthplace and current-place windows.
    /// </summary>
    GUI_Tutorial_Properties tutorialProperties;

	/// <summary>
	/// Completion flag shared by Start and the callbacks: each wait clears it, hands a callback to
	/// a window or scenario, then yields every frame until the callback sets it true.
	/// </summary>
	bool flagParam;

    /// <summary>
    /// Set to 100 in Start, the top of the 0–100 scale that progDB produces; passed to showProgress
    /// and used again to fill the bar before the HTML copy.
    /// </summary>
    int progBarTari;
    /// <summary>
    /// Holds the last area reported by areaCB; reused for both the birth-area and current-area
    /// prompts and reset to NONE before each.
    /// </summary>
    Share.AREA birthLandAreaNo = Share.AREA.NONE;
    bool flagUpdateTutorial = false;
    bool flagNewTutorial = false;
    /// <summary>
    /// Result of the most recent server call, written by dlstartCB and checked after each download
    /// coroutine.
    /// </summary>
    Share.SERVER_CODE serverCode;

    //新規 追加
    int m_myAreaBase;
    int m_currentArea;

    string downloadMessage = string.Empty;

    /// <summary>
    /// コルーチン開始処理
    /// </summary>
    /// <returns>結果</returns>
    IEnumerator Start()
    {
        this.progBarTari = 100;

        // ロードが終わるまで待つ。
        while( SingletonMonoBehaviour<RexStayProc>.Instance.IsLoading() )
        {
            yield return null;
        }

        // Non-battle tutorial step 8: the tutorial UI, scenario 1 and a confirm window run before
        // anything is downloaded.
        if(!SingletonMonoBehaviour<RexStayProc>.Instance.IsConditionBattleDL && SingletonMonoBehaviour<RexStayProc>.Instance.TutorialStep == 8 && !flagUpdateTutorial) {
            // アラートを消す
            GameObject obj = GUI_AlertBasic.Object.gameObject.transform.root.gameObject;
            // Deactivating the alert's root object hides its whole hierarchy while the tutorial UI
            // is up.
            obj.SetActive(false);

            // Yields until LoadAsset finishes, so the synchronous RexAssetBundle.Load on the next
            // step runs only after it.
            yield return this.StartCoroutine(SingletonMonoBehaviour<RexAssetBundle>.Instance.LoadAsset("Tutorial/GUI_Tutorial_Prefab", "Tutorial", null, null, false, false, false, false));

            // チュートリアル画面を開く
            GameObject g = UnityEngine.Object.Instantiate(RexAssetBundle.Load("Tutorial/GUI_Tutorial_Prefab")) as GameObject;

            //ロードBを非表示にする。
            this.guiLoadB.gameObject.SetActive (false);

          this.tutorialProperties = g.GetComponent<GUI_Tutorial_Properties>();

			// The tutorial object stays inactive while scenario 1 plays and is only shown for the
			// confirm window.
			this.tutorialProperties.gameObject.SetActive(false);
			
            // チェックポイント通信
            RexOnlineProc.SendTutorialCheckPoint(801);

            //チュートリアル更新(猫先輩に会う前)
            this.flagParam = false;
            // The scenario runs as a component on this object; TutorialCallback sets flagParam
            // only for E_Finished, so other states keep the loop below waiting.
            ScenarioScene script = this.gameObject.AddComponent<ScenarioScene>();
            script.SetDownloadSceneNumber(1, TutorialCallback,
                true, ScenarioScene.ScenarioFade.E_END_TYPE_1, GUI_Novel_Properties.NOVEL_BACKGROUND.COLOR_BG, Color.black);

            while(this.flagParam == false) {
                yield return null;
            }
            Object.Destroy(script);
            script = null;

            //チュートリアル更新準備完了ボタン表示
            this.tutorialProperties.gameObject.SetActive(true);

            this.flagParam = false;
            // okCB sets flagParam when the player confirms.
            this.tutorialProperties.ShowConfirmDownloadWindow(okCB);

            while(this.flagParam == false) {
                yield return null;
            }
            this.tutorialProperties.HideConfirmDownloadWindow();
            this.tutorialProperties.gameObject.SetActive(false);
            // The load screen is restored so the download progress below has somewhere to show.
            this.guiLoadB.gameObject.SetActive(true);

        } else if (SingletonMonoBehaviour<RexStayProc>.Instance.TutorialStep == 0 || SingletonMonoBehaviour<RexStayProc>.Instance.IsConditionBattleDL)
        {
            // Any battle download, or step 0, gets the Wi-Fi alert instead; other steps reach the
            // checks below with no prompt.
            this.guiLoadB.gameObject.SetActive(false);
            this.flagParam = false;
            GUI_AlertBasic.Object.IsEventButtonEnable = false;
            GUI_AlertBasic.Object.show( "ダウンロードの確認", "ダウンロードするデータ量が大きいため\nWi-Fi環境でのダウンロードをおすすめします。\n「ＯＫ」をタップすると\nダウンロードを開始します。", okCB );

            while(this.flagParam == false) {
                yield return null;
            }

            //ロードBを表示にする。
            this.guiLoadB.gameObject.SetActive(true);
        }

        // The download runs only for a battle download, step 0, or step 8 and above; non-battle
        // steps 1–7 skip straight to scene selection.
        if( SingletonMonoBehaviour<RexStayProc>.Instance.IsConditionBattleDL || SingletonMonoBehaviour<RexStayProc>.Instance.TutorialStep == 0 || SingletonMonoBehaviour<RexStayProc>.Instance.TutorialStep >= 8 )
        {
            if( SingletonMonoBehaviour<RexStayProc>.Instance.TutorialStep == 8 && !SingletonMonoBehaviour<RexStayProc>.Instance.IsConditionBattleDL && !flagUpdateTutorial ) {
                // Same condition as the tutorial branch at the top: that path gets the update-data
                // heading and the tips list, every other path gets no tips.
                this.guiLoadB.showProgress(
                    "更新データのダウンロード中",
                    new string[] { "", ".", "..", "..." },
                    this.progBarTari,
                    GetTipsList() );
            } else {
                this.guiLoadB.showProgress(
                    "データのダウンロード中",
                    new string[] { "", ".", "..", "..." },
                    this.progBarTari,
                    null );
            }

            // サーバー通信
            this.serverCode = Share.SERVER_CODE.PROC_ERROR;
            // serverCode was preset to PROC_ERROR, so if dlstartCB is never called the check below
            // treats the call as failed.
            yield return this.StartCoroutine(RexOnlineProc.Download_Start(dlstartCB));

            if( this.serverCode != Share.SERVER_CODE.OK )
            {
                // Ends Start here; none of the scene changes below run.
                yield break;
            }

            List<string> bundlePackageNames = new List<string>();
            // Package choice: "A" and "B" for flagUpdateTutorial, a battle download past step 8,
            // or step 8; otherwise only "A". For example, step 0 gets A, a battle download at step
            // 9 gets A and B, a non-battle step 9 gets A.
            if ( flagUpdateTutorial || (SingletonMonoBehaviour<RexStayProc>.Instance.IsConditionBattleDL && SingletonMonoBehaviour<RexStayProc>.Instance.TutorialStep > 8 ))
            {
                bundlePackageNames.Add("A");
                bundlePackageNames.Add("B");
            }
            else if (SingletonMonoBehaviour<RexStayProc>.Instance.TutorialStep == 8 ) {
                bundlePackageNames.Add("A");
                bundlePackageNames.Add("B");
            } else {
                bundlePackageNames.Add("A");
            }
            this.serverCode = Share.SERVER_CODE.PROC_ERROR;
            // progDB receives the download progress as a fraction; dlstartCB reports the result
            // into serverCode again.
            yield return this.StartCoroutine(RexOnlineProc.Download_Data(bundlePackageNames.ToArray(), progDB, dlstartCB));

            if ( this.serverCode != Share.SERVER_CODE.OK )
            {
                yield break;
            }

            // htmlコンテンツもコピーする。
            this.guiLoadB.updateProgress( this.progBarTari );
            yield return StartCoroutine(SingletonMonoBehaviour<RexAssetBundle>.Instance.CopyHTMLFolder());

            //生まれ住むエリア決定
            if (!SingletonMonoBehaviour<RexStayProc>.Instance.IsConditionBattleDL && (SingletonMonoBehaviour<RexStayProc>.Instance.TutorialStep == 8 || SingletonMonoBehaviour<RexStayProc>.Instance.TutorialStep == 3)) {
                this.guiLoadB.gameObject.SetActive(false);
                this.tutorialProperties.gameObject.SetActive(true);

                // Both the choice and the flag are reset before the window opens, so a value from
                // an earlier prompt cannot end this wait.
                this.birthLandAreaNo = Share.AREA.NONE;
                this.flagParam = false;
                this.tutorialProperties.ShowSettingBirthplaceWindow(areaCB);

                while (this.flagParam == false) {
                    yield return null;
                }

                this.tutorialProperties.HideSettingBirthplaceWindow();

                // When online access is disabled the choice is still made but not sent.
                if (RexOnlineProc.IsEnabled()) {
                    yield return this.StartCoroutine(RexOnlineProc.Tutorial_SetHomeArea((int)this.birthLandAreaNo, null));
                }

                yield return new WaitForSeconds(0.5f);

                // The same field is reused for the current area; it is what Tutorial_SetLivingArea
                // receives below.
                this.birthLandAreaNo = Share.AREA.NONE;
                this.flagParam = false;
                this.tutorialProperties.ShowSettingCurrentplaceWindow(areaCB);
                while (this.flagParam == false) {
                    yield return null;
                }

                this.tutorialProperties.HideSettingCurrentplaceWindow();
                if (RexOnlineProc.IsEnabled()) {
                    yield return this.StartCoroutine(RexOnlineProc.Tutorial_SetLivingArea((int)this.birthLandAreaNo, null));
                }


                //guiTutorialを消す
                this.tutorialProperties.gameObject.SetActive(false);

                //チュートリアル更新(猫先輩に会う前)
                this.flagParam = false;

                // Scenario 2 follows the same add, wait for E_Finished, destroy pattern as
                // scenario 1.
                ScenarioScene script = this.gameObject.AddComponent<ScenarioScene>();
                script.SetDownloadSceneNumber(2, TutorialCallback,
                    true, ScenarioScene.ScenarioFade.E_END_TYPE_1, GUI_Novel_Properties.NOVEL_BACKGROUND.COLOR_BG, Color.black);

                while (this.flagParam == false) {
                    yield return null;
                }
                Object.Destroy(script);
                script = null;

                if (RexOnlineProc.IsEnabled()) {
                    // User initialisation and checkpoint 802 are only sent when online access is
                    // enabled.
                    yield return StartCoroutine(RexOnlineProc.Title_MakeUserInit(null));
                    RexOnlineProc.SendTutorialCheckPoint(802);
                }
            }
        }

        // A battle download returns to Title after fading out the BGM, whatever the tutorial step.
        if (SingletonMonoBehaviour<RexStayProc>.Instance.IsConditionBattleDL) {
            SingletonMonoBehaviour<SoundPlayer>.Instance.FadeOutBGM(0.5f);
            SingletonMonoBehaviour<RexStayProc>.Instance.ChangeScene( RexStayProc.SceneType.Title, 0, null );
        }
        else if (!RexOnlineProc.isUserCreated && !RexOnlineProc.isDataRestored) {
            SingletonMonoBehaviour<RexStayProc>.Instance.TutorialStep = 0;
            yield return StartCoroutine(SingletonMonoBehaviour<RexStayProc>.Instance.LoadGameDataAsset());
            SingletonMonoBehaviour<RexStayProc>.Instance.IsNewGame = true;
            GameDataHolder.Instance.SetupStandaloneShareData();
            yield return StartCoroutine(SingletonMonoBehaviour<RexStayProc>.Instance.SoundPlayerChangeCo(true));
            SingletonMonoBehaviour<RexStayProc>.Instance.ChangeScene( RexStayProc.SceneType.Prologue, 0, null );
        }
        else if (SingletonMonoBehaviour<RexStayProc>.Instance.TutorialStep < 8) {
            yield return StartCoroutine(SingletonMonoBehaviour<RexStayProc>.Instance.LoadGameDataAsset());
            SingletonMonoBehaviour<RexStayProc>.Instance.IsNewGame = true;
            GameDataHolder.Instance.SetupStandaloneShareData();
            yield return StartCoroutine(SingletonMonoBehaviour<RexStayProc>.Instance.SoundPlayerChangeCo(true));
            GameDataHolder.Instance.SetupTutorialStatus();
            GameDataHolder.Instance.SetupNewGameData(false, SingletonMonoBehaviour<RexStayProc>.Instance.TutorialStep);
            SingletonMonoBehaviour<RexStayProc>.Instance.ChangeScene( RexStayProc.SceneType.City, 0, null );
        }
        else {
            // Step 8 is advanced to 9 here; steps already at 9 or more are left unchanged.
            if (SingletonMonoBehaviour<RexStayProc>.Instance.TutorialStep < 9) {
                SingletonMonoBehaviour<RexStayProc>.Instance.TutorialStep++;
            }
            SingletonMonoBehaviour<RexStayProc>.Instance.IsNewGame = false;
            // Not yielded, so Start finishes while ContinueGameStart loads data and changes scene.
            StartCoroutine(ContinueGameStart());
        }
    }

    /// <summary>
    /// Turns the download fraction into a 0–100 value by truncation; for example 0.456 becomes 45.
    /// </summary>
    void progDB( float b )
    {
        this.guiLoadB.updateProgress( (int)(b * 100) );
    }

    void dlstartCB( Share.SERVER_CODE code )
    {
        this.serverCode = code;
    }

    IEnumerator ContinueGameStart()
    {
        yield return StartCoroutine(SingletonMonoBehaviour<RexStayProc>.Instance.LoadGameDataAsset());
        yield return StartCoroutine(SingletonMonoBehaviour<RexStayProc>.Instance.SoundPlayerChangeCo(true));
        SingletonMonoBehaviour<RexStayProc>.Instance.ChangeScene(RexStayProc.SceneType.City, 0, null);
    }

    /// <summary>
    /// Only E_Finished completes a wait; any other status leaves flagParam unchanged.
    /// </summary>
    void TutorialCallback( ScenarioScene.ScenarioStat stat )
    {
        if (stat == ScenarioScene.ScenarioStat.E_Finished) {
            this.flagParam = true;
        }
    }

    void okCB()
    {
        this.flagParam = true;
    }

    /// <summary>
    /// Completes a wait like okCB and also stores push notifications as enabled; pushcancelCB below
    /// stores them as disabled.
    /// </summary>
    void pushacceptCB()
    {
        this.flagParam = true;
        OptionData.SetPushNotification(true);
    }

    void pushcancelCB()
    {
        this.flagParam = true;
        OptionData.SetPushNotification(false);
    }

    /// <summary>
    /// Stores the chosen area before setting the flag, so the waiting loop in Start always sees the
    /// new value.
    /// </summary>
    void areaCB( Share.AREA area )
    {
        this.birthLandAreaNo = area;
        this.flagParam = true;
    }

    /// <summary>
    /// Copies each tip's text in table order; an empty tips table gives an empty array.
    /// </summary>
    string[] GetTipsList()
    {
        TipsTextData.TipsTextParam[] tips = TipsTextData.GetTipsTextParam();
        List<string> list = new List<string>();
        for (int i = 0; i < tips.Length; i++) {
            list.Add(tips[i].text);
        }
        return list.ToArray();
    }
}
