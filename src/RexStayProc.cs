/*
 * Runs the game's top-level flow as a persistent singleton: it keeps a current state, starts scene
 * changes, and waits for server work, scene loading and the new scene's own setup before it
 * removes the loading screen. ChangeScene records the target state, starts any server
 * communication and then pushes a wait state. Each frame, Update polls that wait state: it creates
 * a RexSceneLoader and a LoadProgress screen, then returns to the target state through a one-slot
 * push/pop buffer. Application pause and resume events go to the battle or city scene, local
 * notifications are scheduled on pause and cancelled on resume, and development fields sit beside
 * the runtime state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

//-----------------------------------------------------------------------------
/// <summary>
/// ゲーム全体の進行管理.
/// </summary>
//-----------------------------------------------------------------------------
public class RexStayProc : SingletonMonoBehaviour<RexStayProc>
{
    /// <summary>
    /// Chosen before a battle starts. ChangeScene and ServerCommProc branch on it: PvP and
    /// Quest_Boss force area selection 0, and only the two Quest modes can go through the server
    /// battle-start call.
    /// </summary>
    public enum RexBattleMode
    {
        Quest,
        Quest_Boss,
        PvP
    }

    //-------------------------------------------------------------------------
    /// <summary>
    /// ゲーム状態.
    /// </summary>
    //-------------------------------------------------------------------------
    private enum RexStat
    {
        None,       // 未定義
        Title,      // タイトル画面
        City,       // 街画面
        Battle,      // 戦闘
        /// <summary>
        /// Update pops straight back to the buffered state on the next frame, so this wait lasts a
        /// single frame.
        /// </summary>
        WaitFade,
        /// <summary>
        /// Held until both m_bServerCommDone and m_bAtlasDone are true; then Update starts the
        /// loading screen and the scene load.
        /// </summary>
        WaitLoadCoroutine,
        /// <summary>
        /// Held until the RexSceneLoader reports that it is no longer loading.
        /// </summary>
        WaitLoad,
        /// <summary>
        /// After a battle or city load, held until that scene's own component reports it is ready,
        /// so the loading screen stays up during the scene's setup.
        /// </summary>
        WaitLoadBattle,
        WaitLoadCity,
        Prologue,
        Download,
        DevTitle,   // 開発タイトル画面
    }

    //-------------------------------------------------------------------------
    /// <summary>
    /// ゲームシーン種類.
    /// </summary>
    //-------------------------------------------------------------------------
    public enum SceneType
    {
        City,
        Battle,
        Prologue,
        Download,
        Title
    }

    private RexStat m_rexStat;
    /// <summary>
    /// One-slot return buffer for PushStat and PopStat. Each push overwrites it, so only one
    /// earlier state can be restored; it is not a stack.
    /// </summary>
    private RexStat m_nexStatBuffer = RexStat.None;

    public static bool s_bPause = false;
    private bool m_bDevCamMenu = false;
    /// <summary>
    /// Works with m_bIsSystemPause to form the three-call cycle in SetSysPause.
    /// </summary>
    private bool m_bIsPauseLock = false;
    private bool m_bIsSystemPause = false;

    //---------------------------------------------------------
    // バトルモード
    //---------------------------------------------------------
    private RexBattleMode m_eBattleMode = RexBattleMode.Quest;

    //---------------------------------------------------------
    // TrueRexStay 開発メニュー
    //---------------------------------------------------------
    private bool m_bDevelopment = false;        // 開発オプション
    private bool m_bDevelopmentMenu = false;    // TrueRexStayメニュー
    private bool m_bNewViewMode = false;        // RexStay ネオビューモード

    //---------------------------------------------------------
    // TrueRexStay 状態管理
    //---------------------------------------------------------
    private bool m_bPrologueWasWatched = false;
    private bool m_bIsRetryFromBattle = false;
    private bool m_bIsConditionBattleDL = false;
    private bool m_bIsNewGame = false;
    private bool m_bIsTutorial = false;
    public bool b_isGotoReload = false;                 // タイトルから進行途中の画面へ戻る
    public static bool gb_isGoToTitleOnce = false;      // タイトル画面を一度表示した
    public bool isFreeSeason = false;                   // フリーシーズン中

    //---------------------------------------------------------
    // TrueRexStay データホルダー
    //---------------------------------------------------------
    public RexDataHolder data_holder;   // データホルダー
    /// <summary>
    /// A fresh component is added to this object for each load, and Update destroys it once loading
    /// ends; it is null between loads.
    /// </summary>
    RexSceneLoader m_sceneLoader;   // シーンローダー

    public GameObject LoadGUI = null;   // ロード画面画像.

    public UIAtlas m_multiTroopsIconAtlas;  // モンスターアイコンアトラス.

    //---------------------------------------------------------
    // シーン遷移
    //---------------------------------------------------------
    private SceneType m_sceneType;
    /// <summary>
    /// ChangeScene clears it, and it is set once server work for the change ends, on success or
    /// failure; it is one of the two gates checked in WaitLoadCoroutine.
    /// </summary>
    private bool m_bServerCommDone;
    /// <summary>
    /// The second gate; ChangeScene sets it to true at once.
    /// </summary>
    private bool m_bAtlasDone;
    private string m_strNextSceneName;
    /// <summary>
    /// Controls whether the loading screen shows its note. ChangeScene resets it to true, and each
    /// scene type may turn it off before StartLoadingProgress reads it.
    /// </summary>
    private bool m_bDispNote = true;
    /// <summary>
    /// ChangeScene indexes this with optionalInfo for City. With one entry only 0 works; any other
    /// value throws IndexOutOfRangeException.
    /// </summary>
    private string[] m_strCityScenes = new string[] { "City_RS" };

    public GameObject m_loadProgress;
    private LoadProgress m_loadProgressPrefab;

    /// <summary>
    /// The battle area selection. City changes also read it: a value of 0 hides the loading note.
    /// </summary>
    public int m_nSelectNo;

    public string m_strAssemblyInfo;
    public bool m_bInited;

    //---------------------------------------------------------
    // 開発用設定
    //---------------------------------------------------------
    public string DevelopBoss;
    private int m_nDevMenuPage;
    private int m_nDevMenuItem;
    private int m_nDevMenuSub;
    private float m_fDevMenuScroll;
    private int m_nDevBossNo;
    public int m_nDevQuestNo;
    public SwipeBattle.ButtonParameter[] m_devButtonParameters;
    private int m_nDevWork0;
    private int m_nDevWork1;
    private bool m_bDevWork;
    private Share.GuardianData[] m_devGuardians;
    public int m_nDevParam0;
    public int m_nDevParam1;
    public int m_nDevParam2;
    private int m_nDevWork2;
    public int m_nDevParam3;
    public DebugCommands m_debugCommands;
    public int m_nDevParam4;
    public int m_nDevParam5;
    public int m_nDevParam6;
    public int m_nDevParam7;
    public int m_nDevParam8;
    private GUIStyle m_devGuiStyle;
    private int m_nDevSelectIndex = -1;
    private string[] m_strDevBossNames = new string[] { "Wyvern" };
    private int[] m_nDevBossValues = new int[] { 3000 };
    /// <summary>
    /// Lookup table for GetDevDefenseSetting; entries of m_nDevAR are indices into these 16 values.
    /// </summary>
    private int[] AREA_NODE_DEVELOPMENT_SETTING = new int[] { 0, 2, 4, 6, 18, 19, 21, 23, 24, 25, 26, 27, 28, 29, 30, 31 };
    /// <summary>
    /// One slot for each area index 0 to 4; -1 means that area has no development setting.
    /// </summary>
    private int[] m_nDevAR = new int[] { -1, -1, -1, -1, -1 };
    public int m_nDevPvPSelect = -1;
    public List<SwipeBattle.PvPDefenseParameter> m_devPvPDefenseParameters = new List<SwipeBattle.PvPDefenseParameter>();
    public int m_nDevParam9 = -1;
    private int m_nDevWork3 = -1;
    private int m_nDevWork4 = -1;
    private string m_strDevInput0 = "99999999";
    private string m_strDevInput1 = "1000000";
    private string m_strDevInput2 = "60";
    private string m_strDevInput3 = "1000";
    private string m_strDevInput4 = "10000";
    private Color m_devTextColor = Color.black;

    /// <summary>
    /// Read through GameDataHolder on every access, so it always reflects the holder's current
    /// data.
    /// </summary>
    private BossData boss_data
    {
        get { return GameDataHolder.Instance.BossData; }
    }

    private GameData game_data
    {
        get { return GameDataHolder.Instance.GameData; }
    }
    /// <summary>
    /// Returns the same object as game_data; both read GameDataHolder.Instance.
    /// </summary>
    private GameData myGameData
    {
        get { return game_data; }
    }
    
    public RexBattleMode GetBattleMode()
    {
        return m_eBattleMode;
    }
    public void SetBattleMode(RexBattleMode battleMode)
    {
        m_eBattleMode = battleMode;
    }

    //---------------------------------------------------------
    // TrueRexStay プロパティ
    //---------------------------------------------------------
    /// <summary>
    /// Checks if is rex stay dev cam menu.
    /// </summary>
    /// <returns><c>true</c>, if rex stay dev cam menu was ised, <c>false</c> otherwise.</returns>
    public bool IsDevCamMenu() { return m_bDevCamMenu; }

    /// <summary>
    /// Ises the new view mode.
    /// </summary>
    /// <returns><c>true</c>, if new view mode was ised, <c>false</c> otherwise.</returns>
    public bool IsNewViewMode() { return m_bNewViewMode; }

    public bool IsDevelopmentMode()     { return m_bDevelopment; }      // 開発オプション
    public bool IsDevelopmentMenu()     { return m_bDevelopmentMenu; }  // TrueRexStay メニュー.

    /// <summary>
    /// バトルをリタイアした.
    /// </summary>
    public bool IsRetryFromBattle
    {
        get { return m_bIsRetryFromBattle; }
        set { m_bIsRetryFromBattle = value; }
    }

    /// <summary>
    /// 今回移行でプロローグを見たか
    /// </summary>
    public bool PrologueWasWatched
    {
        get { return m_bPrologueWasWatched; }
        set { m_bPrologueWasWatched = value; }
    }

    /// <summary>
    /// チュートリアルのステップを返す
    /// </summary>
    public int TutorialStep
    {
        get
        {
            // PlayerPrefs.GetInt returns 0 for a key that was never set, so a fresh install starts
            // at step 0.
            return PlayerPrefs.GetInt("TutorialStep");
        }
        set
        {
            PlayerPrefs.SetInt("TutorialStep", value);
            // Writes to disk at once instead of waiting for Unity's save on quit, so the step
            // survives the app being killed.
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// 防衛テストのバトルを設定したか
    /// </summary>
    public bool _IsSetDefenseTest { get; set; }

    public bool IsConditionBattleDL
    {
        get { return m_bIsConditionBattleDL; }
        set { m_bIsConditionBattleDL = value; }
    }

    /// <summary>
    /// 新規ゲーム開始からのチュートリアル中か
    /// </summary>
    public bool IsNewGame
    {
        get { return m_bIsNewGame; }
        set { m_bIsNewGame = value; }
    }

    /// <summary>
    /// チュートリアルモード中か
    /// </summary>
    public bool IsTutorial
    {
        get { return m_bIsTutorial; }
        set { m_bIsTutorial = value; }
    }

    /// <summary>
    /// アセットバンドルを全て解除して、ゲームを開始します.
    /// </summary>
    public void Restart()
    {
        // Releases every bundle object and then loads "Default" through a new scene loader.
        // m_rexStat is not changed here.
        RexAssetBundle.Instance.RemoveObjAll();
        StartLoadScene("Default");
    }

    // core method =======================================================

    /// <summary>
    /// 初期化.
    /// </summary>
    protected override void ChildAwake()
    {
        // If the instance returned by Instance is already initialized, this object is a second
        // copy: it destroys its own GameObject and skips all setup.
        if (Instance.m_bInited)
        {
            Destroy(gameObject);
            return;
        }

        m_bInited = true;
        // Caps the whole app at 30 frames per second.
        Application.targetFrameRate = 30;

        // アセットローダー生成.
        GameObject go_asl = new GameObject("AssetBundleLoader");
        // The bundle loader and the online proc each get their own persistent GameObject, so they
        // survive every scene change, like this controller.
        go_asl.AddComponent<RexAssetBundle>();
        DontDestroyOnLoad(go_asl);

        go_asl = new GameObject("RexOnlineProc");
        go_asl.AddComponent<RexOnlineProc>();
        DontDestroyOnLoad(go_asl);
    }

    /// <summary>
    /// 更新前準備.
    /// </summary>
    void Start()
    {
        // Only single-touch input is delivered.
        Input.multiTouchEnabled = false;

        //--------------------
        // 画面初期化

        // タイトル画面呼び出し
        Camera.main.GetComponent<Fade>().Standby();
        // The title sound player is instantiated before OptionData.Init; its volumes are applied
        // further down.
        Instantiate(RexAssetBundle.Load("Sound/SoundPlayerPrefabTitle"));
        OptionData.Init();

        // Builds the assembly version string once and keeps it in a public field.
        m_strAssemblyInfo = DispAssembly();

        DontDestroyOnLoad(this);

        // Starts with system pause set, so the first SetSysPause call clears both pause flags.
        m_bIsSystemPause = true;
        IsRetryFromBattle = false;
        PrologueWasWatched = false;

        // The first state is DevTitle. Update does nothing in this state until ChangeScene is
        // called.
        m_rexStat = RexStat.DevTitle;

        // フェードインする
        Camera.main.GetComponent<Fade>().Standby();
        // Standby resets the fade object before the two-second FadeOut.
        Camera.main.GetComponent<Fade>().FadeOut(2f);

        data_holder = GetComponent<RexDataHolder>();

		// Volumes come from the saved options before the title volume type is applied.
		SoundPlayer.Instance.SetBGMMasterVolume (OptionData.GetBGMVol());
		SoundPlayer.Instance.SetSEMasterVolume (OptionData.GetSEVol());
		SoundPlayer.Instance.Init(SoundPlayer.VOLUME_TYPE.TITLE);

		// If a title GUI exists in the scene, this tells it that the controller has started.
		GUI_Title_Properties gui_prop = FindObjectOfType<GUI_Title_Properties>();
		if (gui_prop != null)
		{
			gui_prop.bStarted = true;
		}
	}

	/// <summary>
	/// 更新処理.
	/// </summary>
	void Update()
    {
        // Only the wait states do work here. None, DevTitle, City, Battle, Prologue, Download and
        // Title are idle, because their scenes run their own logic.
        switch (m_rexStat)
        {
            // ゲームが何もない.
            case RexStat.None:
                // do nothing.
                break;
            // 開発タイトル画面.
            case RexStat.DevTitle:
                // do nothing.
                break;
            case RexStat.City:
                // do nothing.
                break;
            case RexStat.Battle:
                // do nothing.
                break;

            case RexStat.WaitFade:
                PopStat();
                break;
            case RexStat.WaitLoadCoroutine:
                // Both flags must be true. Server completion can arrive several frames later from
                // a coroutine.
                if (m_bServerCommDone && m_bAtlasDone)
                {
                    StartLoadingProgress();
                    StartLoadScene(m_strNextSceneName);
                    // The state is set directly instead of pushed, so the buffer still holds the
                    // target state that ChangeScene chose.
                    m_rexStat = RexStat.WaitLoad;
                }
                break;
            case RexStat.WaitLoad:
                // The implicit bool check on a Unity component is false when it is null or
                // destroyed.
                if (m_sceneLoader && !m_sceneLoader.IsLoading())
                {
                    // Removes the loader component so the next StartLoadScene adds a new one.
                    Destroy(m_sceneLoader);
                    m_sceneLoader = null;
                    // Restores the target state. For battle and city, the next push saves the
                    // target in the buffer again and waits for the scene; other scenes close the
                    // loading screen at once.
                    PopStat();

                    if(m_rexStat == RexStat.Battle)
                    {
                        PushStat(RexStat.WaitLoadBattle);
                    }
                    else if(m_rexStat == RexStat.City)
                    {
                        PushStat(RexStat.WaitLoadCity);
                    }
                    else
                    {
                        EndLoadingProgress();
                    }
                }
                break;
            case RexStat.WaitLoadBattle:
                // Polled by object name every frame until SwipeBattle exists and reports
                // LoadFinished.
                GameObject go = GameObject.Find("SwipeBattle");
                if (go != null)
                {
                    SwipeBattle sp = go.GetComponent<SwipeBattle>();
                    if (sp != null)
                    {
                        if (sp.LoadFinished)
                        {
                            PopStat();
                            EndLoadingProgress();
                        }
                    }
                }
                break;
            case RexStat.WaitLoadCity:
                // Same check for the city, using CityMain.SetupCompleteFlag. It also disables user
                // action on the loading screen before finishing it.
                GameObject cgo = GameObject.Find("CityMain");
                if (cgo != null)
                {
                    CityMain cp = cgo.GetComponent<CityMain>();
                    if (cp != null)
                    {
                        if (cp.SetupCompleteFlag)
                        {
                            PopStat();
                            m_loadProgressPrefab.DisableUserAction();
                            EndLoadingProgress();
                        }
                    }
                }
                break;

            // プロローグ.
            case RexStat.Prologue:
                // do nothing.
                break;

            // ダウンロード.
            case RexStat.Download:
                // do nothing.
                break;

            // タイトル画面.
            case RexStat.Title:
                // do nothing.
                break;
        }
    }

    //-------------------------------------------------------------------------
    /// <summary>
    /// バトルの停止.
    /// </summary>
    /// <param name="bPause">停止フラグ.</param>
    //-------------------------------------------------------------------------
    public void BattlePause(bool bPause)
    {
        // Finds the battle by object name; does nothing when no battle scene is loaded.
        GameObject go = GameObject.Find("SwipeBattle");
        if (go != null)
        {
            SwipeBattle sp = go.GetComponent<SwipeBattle>();
            if (sp != null)
            {
                sp.SetPause(bPause);
            }
        }
    }

    //-------------------------------------------------------------------------
    /// <summary>
    /// システムによるポーズ処理.
    /// </summary>
    //-------------------------------------------------------------------------
    private void SetSysPause()
    {
        // Three-call cycle: with both flags clear, the first call sets only the lock, the second
        // sets system pause and the third clears both.
        if (!m_bIsSystemPause)
        {
            if (!m_bIsPauseLock)
            {
                m_bIsPauseLock = true;
            }
            else
            {
                m_bIsSystemPause = true;
            }
        }
        else
        {
            m_bIsPauseLock = false;
            m_bIsSystemPause = false;
        }
    }

    //-------------------------------------------------------------------------
    /// <summary>
    /// オンラインプレイモードに設定する.
    /// </summary>
    //-------------------------------------------------------------------------
    public void SetOnlineMode()
    {
        // Turns development mode and the development menu off before enabling online processing.
        m_bDevelopment = false;
        m_bDevelopmentMenu = false;

        RexOnlineProc.EnableOnlineProc();
    }

    /// <summary>
    /// 状態遷移する
    /// </summary>
    /// <param name="stat">変更する状態</param>
    private void ChangeStat(RexStat stat)
    {
        // Sets the state directly and leaves the buffer alone; does nothing if already in that
        // state.
        if (m_rexStat != stat)
        {
            m_rexStat = stat;
        }
    }

    private void PushStat(RexStat stat)
    {
        // If already in stat, neither the buffer nor the state changes, so a later PopStat returns
        // to whatever the buffer held before.
        if (m_rexStat != stat)
        {
            m_nexStatBuffer = m_rexStat;
            m_rexStat = stat;
        }
    }
    private void PopStat()
    {
        // Copies the buffer back without clearing it, so a second pop with no push in between
        // lands on the same state.
        m_rexStat = m_nexStatBuffer;
    }

    /// <summary>
    /// 非同期ロード開始.
    /// </summary>
    /// <param name="sceneName">シーン名</param>
    private void StartLoadScene(string sceneName)
    {
        m_sceneLoader = this.gameObject.AddComponent<RexSceneLoader>();
        m_sceneLoader.SetLoadSceneName(sceneName);
    }

    private void AddLoadScene(string sceneName)
    {
        // Adds the name only while a loader exists; with no load under way the name is dropped.
        if (m_sceneLoader)
        {
            m_sceneLoader.AddLoadSceneName(sceneName);
        }
    }

    /// <summary>
    /// シーン切り替え.
    /// </summary>
    /// <param name="type">シーン種類</param>
    /// <param name="optionalInfo">付加的な情報</param>
    public void ChangeScene(SceneType type, int optionalInfo, Action<Share.SERVER_BATTLE_CODE, Share.SERVER_CODE> callback = null)
    {
        // m_sceneType still holds the previous scene here, so the battle GUI is disposed only when
        // leaving a battle.
        if(m_sceneType == SceneType.Battle && GUI_BattleB_Properties.Instance != null)
        {
            GUI_BattleB_Properties.Instance.Dispose();
        }
        // Assigned before ServerCommProc, because that method branches on it.
        m_sceneType = type;

        RexAssetBundle.Instance.RemoveObjAll();
        m_bServerCommDone = false;
        
        // Can finish synchronously: in the paths with no server call it sets comm done and runs
        // the callback before the switch below picks the next scene.
        ServerCommProc(callback);
        
        m_bAtlasDone = true;
        m_bDispNote = true;
        switch (type)
        {
            // 街シーンを呼び出し
            case SceneType.City:
                ChangeStat(RexStat.City);
                // For example, optionalInfo 0 loads "City_RS".
                m_strNextSceneName = m_strCityScenes[optionalInfo];
                // The loading note is hidden after a retry from battle, or when area 0 is
                // selected.
                if (m_bIsRetryFromBattle || m_nSelectNo == 0)
                {
                    m_bDispNote = false;
                }
                break;

            // バトルシーンを呼び出し
            case SceneType.Battle:
                ChangeStat(RexStat.Battle);
                m_strNextSceneName = "BattleBase";
                // For PvP and boss quests the area is always 0, whatever optionalInfo holds; a
                // normal quest uses optionalInfo as the area.
                if (m_eBattleMode == RexBattleMode.PvP || m_eBattleMode == RexBattleMode.Quest_Boss)
                {   // 対人戦だったら、エリア選択は常に0番目.
                    m_nSelectNo = 0;
                }
                else
                {
                    m_nSelectNo = optionalInfo;
                }
                m_bDispNote = false;
                break;

            // プロローグ呼び出し
            case SceneType.Prologue:
                m_bDispNote = false;
                // Entering the prologue adds one to the saved tutorial step, which is written to
                // PlayerPrefs at once.
                TutorialStep++;
                ChangeStat(RexStat.Prologue);
                m_strNextSceneName = "Prologue";
                break;

            // ダウンロード呼び出し.
            case SceneType.Download:
                m_bDispNote = false;
                ChangeStat(RexStat.Download);
                m_strNextSceneName = "DataDownload";

                // optionalInfo 1 marks the download as one for a condition battle; any other value
                // clears the flag.
                if (optionalInfo == 1)
                {
                    m_bIsConditionBattleDL = true;
                }
                else
                {
                    m_bIsConditionBattleDL = false;
                }
                break;

            // タイトル画面呼び出し.
            case SceneType.Title:
                m_bDispNote = false;
                ChangeStat(RexStat.Title);
                m_strNextSceneName = "Title";
                break;
        }

        // Saves the target state set above into the buffer and enters the wait; Update returns to
        // the target once loading ends.
        PushStat(RexStat.WaitLoadCoroutine);
    }

    private void ServerCommProc(Action<Share.SERVER_BATTLE_CODE, Share.SERVER_CODE> callback)
    {
        // These defaults go to the callback when no server call is made.
        Share.SERVER_BATTLE_CODE battleRetCode = Share.SERVER_BATTLE_CODE.OK;
        Share.SERVER_CODE commonRetCode = Share.SERVER_CODE.OK;
        
        // A server call happens only online, for a battle in a Quest mode or for the city, and
        // only while m_bPrologueWasWatched is false. Every other case finishes at once with OK
        // codes.
        if (RexOnlineProc.IsEnabled() && m_sceneType == SceneType.Battle)
        {
            if (m_eBattleMode == RexBattleMode.Quest || m_eBattleMode == RexBattleMode.Quest_Boss)
            {
                if (!m_bPrologueWasWatched)
                {
                    if (GUI_ServerCommunicate.Instance != null)
                    {
                        GUI_ServerCommunicate.Instance.communicating = true;
                    }
                    // The battle start runs as a coroutine on RexOnlineProc. The caller's callback
                    // goes along with it and comes back to ServerCommProcResult together with the
                    // result codes.
                    RexOnlineProc.Instance.StartCoroutine(RexOnlineProc.Battle_StartBattle((Share.SERVER_BATTLE_CODE code, Share.SERVER_CODE ret, Action<Share.SERVER_BATTLE_CODE, Share.SERVER_CODE> calbak) =>
                    {
                        ServerCommProcResult(code, ret, calbak);
                    },
                    callback));
                }
                else
                {
                    m_bServerCommDone = true;
                    if (callback != null)
                    {
                        callback(battleRetCode, commonRetCode);
                    }
                }
            }
            else if(m_eBattleMode == RexStayProc.RexBattleMode.PvP)
            {
                m_bServerCommDone = true;
                if (callback != null)
                {
                    callback(battleRetCode, commonRetCode);
                }
            }
        }
        else if(RexOnlineProc.IsEnabled() && m_sceneType == RexStayProc.SceneType.City)
        {
            // 始めて街に入ってきたのだとしたら、コモンデータを一度入れなおす.
            if (!m_bPrologueWasWatched)
            {
                if (GUI_ServerCommunicate.Instance != null)
                {
                    GUI_ServerCommunicate.Instance.communicating = true;
                }

                // The city setup result goes to ServerCommProcResultGeneric, which does not call
                // the callback passed to ChangeScene.
                RexOnlineProc.Instance.StartCoroutine(RexOnlineProc.SetupPlayerProperties(result =>
                {
                    ServerCommProcResultGeneric(result);
                }));
            }
            else
            {
                m_bServerCommDone = true;
                if (callback != null)
                {
                    callback(battleRetCode, commonRetCode);
                }
            }
        }
        else
        {
            m_bServerCommDone = true;

            // コールバック呼び出し.
            if (callback != null)
            {
                callback(battleRetCode, commonRetCode);
            }
        }
    }
    
    private void ServerCommProcResult(Share.SERVER_BATTLE_CODE bCode, Share.SERVER_CODE code, Action<Share.SERVER_BATTLE_CODE, Share.SERVER_CODE> callback)
    {
        // Comm is marked done even on failure, so the gate opens either way.
        m_bServerCommDone = true;

        if (code != Share.SERVER_CODE.OK)
        {
            // On a common error, leaves the wait for the target state that ChangeScene saved.
            // Update then never starts the load for this change.
            PopStat();
        }

        // コールバック呼び出し.
        if (callback != null)
        {
            // The callback receives the server's codes, not the defaults.
            callback(bCode, code);
        }
    }
    private void ServerCommProcResultGeneric(Share.SERVER_CODE code)
    {
        if (GUI_ServerCommunicate.Instance != null)
        {
            // Clears the communicating indicator that was set before the call.
            GUI_ServerCommunicate.Instance.communicating = false;
        }
        if (code != Share.SERVER_CODE.OK)
        {
            Debug.Log("city chk generic err " + code);
            m_bServerCommDone = true;
            // On error, as in the battle path, pops out of the wait so the scene is not loaded. If
            // a GUI_BattleB_Properties is found, it shows an alert.
            PopStat();

            GUI_BattleB_Properties gbp = FindObjectOfType<GUI_BattleB_Properties>();
            if (gbp != null)
            {
                gbp.ShowAlertWindow("通信エラー", "通信エラーが発生したため\n実行できませんでした。\n通信環境の良いところで再度お試しください。",
                () => { OnPushErrDialogB(); });
                gbp.m_bFlg = true;
            }

            return;
        }
        else
        {
            // On success, comm is marked done and then the tutorial status is set up.
            m_bServerCommDone = true;

            // チュートリアルの進行状況をチェック
            GameDataHolder.Instance.SetupTutorialStatus();
        }
    }
    void OnPushErrDialogB()
    {
        GUI_BattleB_Properties gbp = FindObjectOfType<GUI_BattleB_Properties>();
        // Looks the GUI up again when the dialog button is pressed, and expects it to still exist.
        gbp.HideAlertWindow();
        gbp.m_bFlg = false;
    }

    private void AtlasOK()
    {
        m_bAtlasDone = true;
    }

    private void AtlasErr(string err)
    {
        Debug.Log("Icon Atlas Update Err : " + err);
    }

    public bool IsLoading()
    {
        // Returns false between loads, when no loader exists.
        if (m_sceneLoader)
        {
            return m_sceneLoader.IsLoading();
        }

        return false;
    }

    public void StartLoadingProgress()
    {
        // Finishes any earlier loading screen before creating a new one, so only one is tracked.
        if (m_loadProgress != null)
        {
            EndLoadingProgress();
        }
        m_loadProgress = new GameObject();
        m_loadProgressPrefab = m_loadProgress.AddComponent<LoadProgress>();
        m_loadProgressPrefab.LoadGUI = LoadGUI;
        // Note visibility comes from m_bDispNote, which ChangeScene sets.
        m_loadProgressPrefab.SetVisibleNote(m_bDispNote);
    }
    public void EndLoadingProgress()
    {
        // Needs an earlier StartLoadingProgress; if m_loadProgressPrefab is null, this throws.
        // This method only clears references and does not destroy the GameObject.
        m_loadProgressPrefab.Finish();
        m_loadProgressPrefab = null;
        m_loadProgress = null;
    }

    public int GetDevDefenseSetting(int ar)
    {
        // ar must be 0 to 4. Example: if m_nDevAR[2] is 4, the method returns
        // AREA_NODE_DEVELOPMENT_SETTING[4], which is 18; a slot holding -1 returns -1.
        if (m_nDevAR[ar] == -1)
        {
            return -1;
        }

        return AREA_NODE_DEVELOPMENT_SETTING[m_nDevAR[ar]];
    }

    string DispAssembly()
    {
        Assembly myassembly = Assembly.GetExecutingAssembly();
        var ver = myassembly.GetName().Version;
        
        // Build is added as days and twice Revision is added as seconds to the base day in code.
        // For example, Build 5 and Revision 100 give five days plus 200 seconds.
        var buildDay = ver.Build;
        var buildSec = ver.Revision * 2;
        var buildDate = new DateTime(2000, 1, 1);
        var date = buildDate.AddDays(buildDay);
        var dateTime = date.AddSeconds(buildSec);
        
        var string_time = "Assembly Ver. " + ver.ToString() + " [ " + dateTime.ToString("yyyy'-'MM'-'dd' 'HH':'mm':'ss ]");
        Debug.Log(string_time);

        return string_time;
    }

    /// <summary>
    /// 各種マスターデータのアセットバンドルをロードし設定します.
    /// </summary>
    /// <returns>処理中のIEnumerator</returns>
    public IEnumerator LoadGameDataAsset()
    {

        // Each load is awaited before the next starts, so they run one after another and Init
        // below runs only after all five finish.
        yield return ( StartCoroutine(RexAssetBundle.Instance.LoadAsset("GameData/GameDataPrefab", "GameData", null, null) ) );        // ゲームデータのプレハブ.
        yield return ( StartCoroutine(RexAssetBundle.Instance.LoadAsset("GameData/BossDataPrefab", "GameData", null, null) ) );        // ボスデータのプレハブ.
        yield return ( StartCoroutine(RexAssetBundle.Instance.LoadAsset("GameData/CommonDataAsset", "GameData", null, null) ) );        // コモンデータのアセット.
        yield return ( StartCoroutine(RexAssetBundle.Instance.LoadAsset("Information/AvailableLetters", "Information", null, null) ) );        // アルファベットアセット.
        yield return ( StartCoroutine(GUI_AssetBundle.instance.UpdateTroopsIconAtlas(m_multiTroopsIconAtlas, null, null, true) ) );         // モンスターアイコンアトラスを取得.


        // ゲームデータを初期化.
        GameDataHolder.Instance.Init();
    }

    public IEnumerator SoundPlayerChangeCo(bool bPlayBgm = true)
    {
        SoundPlayer sp = SoundPlayer.Instance;
        sp.FadeOutBGM(1f);
        // Waits 1.2 seconds, slightly longer than the one-second fade, before stopping all sound.
        yield return new WaitForSeconds(1.2f);
        sp.StopAllSE();
        sp.StopBGM();
        // Finds the current SoundPlayer and destroys its whole object at once. The new prefab is
        // loaded and instantiated, and later calls read SoundPlayer.Instance again.
        sp = FindObjectOfType<SoundPlayer>();
        DestroyImmediate(sp.gameObject, true);
        sp = null;

        yield return ( StartCoroutine(RexAssetBundle.Instance.LoadAsset("Sound/SoundPlayerPrefab", "Sound", null, null) ) );        // サウンドデータをロード.
        Instantiate(RexAssetBundle.Load("Sound/SoundPlayerPrefab", "Sound"));

        // Reapplies the saved option volumes to the new player.
        SoundPlayer.Instance.SetBGMMasterVolume(OptionData.GetBGMVol());
        SoundPlayer.Instance.SetSEMasterVolume(OptionData.GetSEVol());

        // When bPlayBgm is false, the new player gets its volumes but no volume type and no BGM.
        if (bPlayBgm)
        {
            SoundPlayer.Instance.Init(SoundPlayer.VOLUME_TYPE.CITY);
            SoundPlayer.Instance.PlayBGM("BGM_002");
        }
    }

    void OnApplicationPause(bool pause)
    {
        // In battle, this acts only on resume, and only when the battle has loaded, has its pause
        // window set and is in its Battle stat. Going into the pause is not forwarded.
        if(m_rexStat == RexStat.Battle)
        {
            if (!m_bPrologueWasWatched && !pause)
            {
                GameObject go = GameObject.Find("SwipeBattle");
                if (go != null)
                {
                    SwipeBattle sp = go.GetComponent<SwipeBattle>();
                    if (sp != null)
                    {
                        if (sp.LoadFinished && sp.IsSetPauseWindow && sp.GetGameStat() == SwipeBattle.GameStat.Battle)
                        {
                            sp.SetApplicationPaused(pause);
                        }
                    }
                }
            }
        }
        else if(m_rexStat == RexStat.City)
        {
            if (!m_bPrologueWasWatched)
            {
                GameObject go = GameObject.Find("CityMain");
                if (go != null)
                {
                    CityMain cp = go.GetComponent<CityMain>();
                    if (cp != null)
                    {
                        if (cp.GetStat() == CityMain.CityStat.PlayingStory || cp.GetStat() == CityMain.CityStat.Start)
                        {
                            // On pause, the city records its sleep point through CitySleep.
                            if (pause)
                            {
                                GameDataHolder.Instance.CitySleep();
                                Debug.Log("city pause");
                            }
                            else
                            {
                                DateTime curServerTime = Share.ShareTime.Now;
                                DateTime idleServerTime = GameDataHolder.Instance.sleepPointTime;

                                // On resume, the server time passed since sleepPointTime becomes
                                // seconds. A 90-second absence adds 90 seconds' worth of
                                // population; a zero or negative span adds nothing.
                                TimeSpan span = curServerTime - idleServerTime;

                                var idleTime = (float)span.TotalSeconds;
                                if (idleTime > 0f)
                                {
                                    long plus = cp.AddPopulationByTime((float)idleTime);
                                    Debug.Log("add population " + plus);
                                }
                            }
                        }
                    }
                }
            }
        }

        // The notification module is told about every pause and resume, in any state.
        RS.Notification.onApplicationPause(pause);

        // Notifications are scheduled and cancelled only outside title, download and prologue, and
        // only once the saved tutorial step is above 8.
        if( (m_rexStat != RexStat.Title) && (m_rexStat != RexStat.Download) && (m_rexStat != RexStat.Prologue) && (TutorialStep > 8) )
        {
            if(pause)
            {
                // 次の4日後ログインのプッシュ通知設定.
                long timeout = RS.Common.GetUnixTimeMSecNow() + (1000 * 60 * 60 * 24 * 4);
                string title = "無限∞ナイツ";
                string alertBody = "国民が王の帰還を心待ちにしています！";
                string id = RS.Notification.setLocalNotification(timeout, title, alertBody, alertBody);
                RS.Save.setKV("NotificationSpan", id);

                // The population and medal notifications are scheduled only when osg_rcode is 0;
                // otherwise the code only logs.
                if( (int)RexOnlineProc.osg_rcode == 0 )
                {
                    GameDataHolder gdh = GameDataHolder.Instance;
                    // スタミナ. PopulationMax + Populationの回復時間(5分前通知).
                    timeout = (long)SharePlayerDB.instance.GetMaxPoputaionRemainingTime().TotalMilliseconds - (1000 * 60 * 5);
                    if( timeout > (1000 * 60 * 10) )
                    {
                        timeout += RS.Common.GetUnixTimeMSecNow();
                        alertBody = "人口が回復してバトルの準備が整いました！";
                        id = RS.Notification.setLocalNotification(timeout, title, alertBody, alertBody);
                        RS.Save.setKV("NotificationPopulationMax", id);
                    }
                    Debug.Log("Population:" + gdh.PopulationNum + "(" + gdh.ReservePopulationNum + ")/" + gdh.TotalPopulationNum);
                    Debug.Log("PopulationMax:" + SharePlayerDB.instance.GetMaxPoputaionRemainingTime());

                    // メダル.
                    if( !SharePlayerDB.instance.GetPlayerData().vs_medals_over )
                    {
                        timeout = (long)gdh.GetMaxMedalNumRemainingTime().TotalMilliseconds - (1000 * 60 * 5);
                        if (timeout > (1000 * 60 * 10))
                        {
                            timeout += RS.Common.GetUnixTimeMSecNow();
                            alertBody = "VSメダルが回復して対戦の準備が整いました！";
                            id = RS.Notification.setLocalNotification(timeout, title, alertBody, alertBody);
                            RS.Save.setKV("NotificationVsMedalMax", id);
                        }
                        Debug.Log("VsMedalMax:" + gdh.GetMaxMedalNumRemainingTime());
                    }
                    else
                    {
                        Debug.Log("IsMaxVsMedal");
                    }
                }
                else
                {
                    Debug.Log("IsFirstChkGeneri=1");
                }
            }
            else
            {
                // On resume, each stored id is cancelled and its key removed, so the next pause
                // schedules new ones; keys that were never stored are skipped.
                if ( RS.Save.chkKV("NotificationSpan") )
                {
                    string id = RS.Save.getKV("NotificationSpan");
                    RS.Notification.cancelLocalNotification( id );
                    RS.Save.clrKV("NotificationSpan");
                }
                if ( RS.Save.chkKV("NotificationPopulationMax") )
                {
                    string id = RS.Save.getKV("NotificationPopulationMax");
                    RS.Notification.cancelLocalNotification( id );
                    RS.Save.clrKV("NotificationPopulationMax");
                }
                if ( RS.Save.chkKV("NotificationVsMedalMax") )
                {
                    string id = RS.Save.getKV("NotificationVsMedalMax");
                    RS.Notification.cancelLocalNotification(id);
                    RS.Save.clrKV("NotificationVsMedalMax");
                }
            }
        }
    }
}
