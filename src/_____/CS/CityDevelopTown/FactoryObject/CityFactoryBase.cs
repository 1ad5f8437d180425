/*
 * Drives a town facility's building button through a level-up: it preloads per-grade and level-up
 * prefabs, picks the starting level from game data, and runs a per-frame state machine in Update
 * (Start, then LeveUpping, then Complete, then None). StartLevelUp, or clearing isStandby, puts it
 * in Start; CheckCompleteLevelUp then waits for the end time and completes locally, through
 * ShareFactoryDB notifications, or through a server check. ChangeLevel applies the new grade by
 * activating the matching button and optionally playing the effect. FactoryType must be set before
 * FactoryInit, since prefab names, level data and end times are all chosen by it. Preview and
 * development modes replace data lookups with a local timer and cycling grades.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

public class CityFactoryBase : CityCharButton
{
    public const string LEVEL_UP_TARGET_NAME = "LevelUp";
    public const int FIRST_LEVEL = 0;
    #region Inspector変数
    [SerializeField]
    DebugSettingsProperties _debugSettings;

    [Serializable]
    public struct DebugSettingsProperties
    {
        public float DEBUG_LEVEL_UP_TEST_TIME;
    }
    #endregion

    #region クラス変数
    /// <summary>
    /// Local end time, used only in preview; set when LevelUppingTime gets a positive value.
    /// </summary>
    DateTime _levelUpEndTime;
    float _levelUpTime;
    Share.FACTORY_TYPE _factoryType;
    protected CityFactoryLevelUpEffect _levelUpEffectObject;
    /// <summary>
    /// Backs FactoryMaxlevel, the displayed grade; it stays 0 until first assigned, because the
    /// setter stores at least 1.
    /// </summary>
    int _factoryMaxLevel;
    /// <summary>
    /// Level-up state advanced by Update; ChangeLevel resets it to None.
    /// </summary>
    FactoryState _lastFactoryState;
    /// <summary>
    /// Target level stored by CompleteLevelUp and applied by ChangeLevel, possibly on a later
    /// frame.
    /// </summary>
    int _factoryLevelUppingLevel;
    /// <summary>
    /// Backs FactoryGrade, which keeps it within 1..FactoryMaxLevel.
    /// </summary>
    int currentLevel = 1;
    int _maxLevel = 1;
    /// <summary>
    /// Number of visual grades: GetPrefabPaths loads one prefab per grade and GetNewFactoryGrade
    /// wraps after it.
    /// </summary>
    int _factoryGradeCount = 3;
    #endregion

    /// <summary>
    /// Update turns Start into LeveUpping on the next frame, and in Complete it retries applying
    /// the level until touches are allowed.
    /// </summary>
    public enum FactoryState
    {
        None,
        Standby,
        Start,
        LeveUpping,
        Complete
    }

    #region プロパティ
    /// <summary>
    /// 開発モード中かを返す
    /// </summary>
    public bool isDevelopment
    {
        get
        {
            // Development mode needs preview plus any CharMode other than DEVELOP_TOWN_STANBY;
            // outside preview it is false.
            if (base.isPreview) { return (CharMode != CityMain.DEVELOP_TOWN_MODE.DEVELOP_TOWN_STANBY); }
            return false;
        }
    }

    /// <summary>
    /// レベルアップにかかる時間（秒）
    /// </summary>
    public float LevelUppingTime
    {
        get { return _levelUpTime; }
        set
        {
            // Negative times become 0. A positive time fixes the end at now plus the seconds, e.g.
            // 5 gives ShareTime.Now + 5 s; 0 keeps the old end time, which GetLevelUpEndTime then
            // ignores.
            if (value < 0) { value = 0; }
            _levelUpTime = value;
            if (_levelUpTime > 0) { _levelUpEndTime = Share.ShareTime.Now.AddSeconds(_levelUpTime); }
        }
    }
    /// <summary>
    /// ファクトリ種別の取得/設定
    /// </summary>
    public Share.FACTORY_TYPE FactoryType
    {
        get { return _factoryType; }
        set { _factoryType = value; }
    }

    /// <summary>
    /// ファクトリのレベルの取得/設定
    /// </summary>
    public int FactoryGrade
    {
        get { return currentLevel; }
        set
        {
            // With a maximum of 5, 7 becomes 5 and 0 becomes 1, so FactoryMaxLevel has to be set
            // first; ChildInit and CheckStartLevel do that.
            currentLevel = Mathf.Clamp(value, 1, FactoryMaxLevel);
        }
    }

    /// <summary>
    /// ファクトリの最大レベルを返す
    /// </summary>
    public int FactoryMaxLevel
    {
        get { return _maxLevel; }
        private set { _maxLevel = value; }
    }

    /// <summary>
    /// レベルアップ後のレベルを返す
    /// </summary>
    public int FactoryLevelUppingLevel
    {
        get { return _factoryLevelUppingLevel; }
        protected set { _factoryLevelUppingLevel = value; }
    }

    /// <summary>
    /// FactoryTypeからレベルを取得
    /// </summary>
    public int factoryBaseLevel
    {
        get
        {
            // Types not listed fall back to the castle rank.
            var gameData = GameDataHolder.Instance;
            switch (FactoryType)
            {
                case Share.FACTORY_TYPE.BARRACKS: return gameData.BarracksLevel;
                case Share.FACTORY_TYPE.PLANT: return gameData.FarmLevel;
                case Share.FACTORY_TYPE.DEFENSE: return gameData.GateLevel;
                case Share.FACTORY_TYPE.KING_CASTLE: default: return gameData.CastleRank;
            }
        }
    }

    /// <summary>
    /// 表示中のファクトリのグレード
    /// </summary>
    public int FactoryMaxlevel
    {
        get { return _factoryMaxLevel; }
        // Clamped to 1..FactoryGradeCount (1..3 by default), so it always names a grade button
        // above FIRST_LEVEL.
        protected set { _factoryMaxLevel = Mathf.Clamp(value, 1, FactoryGradeCount); }
    }

    /// <summary>
    /// ファクトリのグレード数
    /// </summary>
    public int FactoryGradeCount
    {
        get { return _factoryGradeCount; }
        private set { _factoryGradeCount = value; }
    }

    /// <summary>
    /// データ上のファクトリのグレードを返す
    /// </summary>
    public int factoryMaxLevel
    {
        get
        {
            // Grade read from ShareFactoryDB; KING_CASTLE and unknown types use the castle rank.
            // GetNewFactoryGrade returns it whenever it is not cycling grades in preview.
            ShareFactoryDB shareFactoryDB = ShareFactoryDB.Instance;
            switch (FactoryType)
            {
                case Share.FACTORY_TYPE.BARRACKS: return shareFactoryDB.GetBarracksData().Level;
                case Share.FACTORY_TYPE.PLANT: return shareFactoryDB.GetPlantData().Level;
                case Share.FACTORY_TYPE.DEFENSE: return shareFactoryDB.GetDefenseData().Level;
                case Share.FACTORY_TYPE.KING_CASTLE: default: return shareFactoryDB.GetCastleData().Rank;
            }
        }
    }

    /// <summary>
    /// 待機状態かの取得/設定
    /// </summary>
    public bool isStandby
    {
        get
        {
            return (FactoryState.Standby == _lastFactoryState);
        }
        protected set
        {
            // Only a real transition acts: true enters Standby and shows the level-upping buttons.
            // false acts only from Standby: it moves to Start, so the next Update begins checking
            // the end time, and hides them.
            if (value)
            {
                if (FactoryState.Standby != _lastFactoryState)
                {
                    _lastFactoryState = FactoryState.Standby;
                    ChangeLevelUpingVisible(true);
                }
            }
            else
            {
                if (_lastFactoryState == FactoryState.Standby)
                {
                    _lastFactoryState = FactoryState.Start;
                    ChangeLevelUpingVisible(false);
                }
            }
        }
    }

    /// <summary>
    /// ファクトリレベルアップ待ちフラグの取得
    /// </summary>
    public bool isLevelUpTimeWaiting
    {
        get
        {
            var shareFactoryDB = ShareFactoryDB.Instance;
            // Types not handled below report false.
            bool isTimeWaiting = false;

            switch (FactoryType)
            {
                case Share.FACTORY_TYPE.KING_CASTLE:           isTimeWaiting = GameDataHolder.Instance.isLevelUpWaiting;                      break;

                case Share.FACTORY_TYPE.BARRACKS: isTimeWaiting = shareFactoryDB.GetBarracksData().IsLevelUp; break;
                case Share.FACTORY_TYPE.PLANT:    isTimeWaiting = shareFactoryDB.GetPlantData().IsLevelUp;    break;
                case Share.FACTORY_TYPE.DEFENSE:  isTimeWaiting = shareFactoryDB.GetDefenseData().IsLevelUp;  break;
            }

            return isTimeWaiting;
        }
    }

    /// <summary>
    /// ボタン操作を止める状態か
    /// </summary>
    public bool isTouchConditions
    {
        get
        {
            // Blocks while GameDataHolder reports isRestoreLevelUping.
            if (GameDataHolder.Instance.isRestoreLevelUping) { return true; }
            // && binds before ||: a guide page blocks only if this button did not request it, and
            // an active novel blocks in every case.
            if (isExecutingGuidePage && !_isExecutingGuidePage || isPauseNovel) { return true; }

            return false;
        }
    }

    /// <summary>
    /// ガイドページ表示実行中
    /// </summary>
    public bool isExecutingGuidePage
    {
        get
        {
            return GUI_TownB_Properties.Instance.isGuidePageActive;
        }
    }

    /// <summary>
    /// ボタンを押した時のガイドを表示中？
    /// </summary>
    private bool _isExecutingGuidePage = false;

    /// <summary>
    /// ボタンを押した時のガイドページ表示を要求したか
    /// </summary>
    public bool isGuidePageRequested
    {
        get
        {
            return _isExecutingGuidePage;
        }
        set
        {
            _isExecutingGuidePage = value;
        }
    }

    /// <summary>
    /// ノベルが操作を一時停止したか
    /// </summary>
    public bool isPauseNovel
    {
        get
        {
            var novelObject = GUI_Novel_Properties.Instance;
            // Counts as paused whenever the novel GUI instance exists and its own GameObject is
            // active (activeSelf ignores the parents).
            if (novelObject != null)
            {
                if (novelObject.gameObject.activeSelf) { return true; }
            }
            return false;
        }
    }
    #endregion

    /// <summary>
    /// Subclasses hook into Awake and Start by overriding FactoryChildAwake and FactoryChildStart.
    /// </summary>
    void Awake()
    {
        FactoryChildAwake();
    }

    public virtual void FactoryChildAwake()
    {
    }

    void Start()
    {
        FactoryChildStart();
    }

    public virtual void FactoryChildStart()
    {
    }

    void Update()
    {
        // ガイドページ表示判定終了
        if (_isExecutingGuidePage)
        {
            // Drops the request flag once the guide page has closed, so later guide pages block
            // touches again.
            if (!isExecutingGuidePage)
            {
                _isExecutingGuidePage = false;
            }
        }

        switch (_lastFactoryState)
        {
            // Start lasts a single frame: it becomes LeveUpping and the end time is checked at
            // once.
            case FactoryState.Start:
                _lastFactoryState = FactoryState.LeveUpping;
                CheckCompleteLevelUp();
            break;
            case FactoryState.LeveUpping:
                CheckCompleteLevelUp();
            break;
            case FactoryState.Complete:
                // A finished level-up waits here frame by frame until isTouchConditions clears;
                // then ChangeLevel applies it and resets the state to None.
                if(!isTouchConditions ) { ChangeLevel(_factoryLevelUppingLevel, true); }
            break;
        }

        // Subclass per-frame work runs after the state step.
        FactoryChildUpdate();
    }

    public virtual void FactoryChildUpdate()
    {
    }

    /// <summary>
    /// 初期化処理を行う
    /// </summary>
    /// <param name="prefabNames">追加で読み込むプレハブ名</param>
    public virtual IEnumerator FactoryInit(string[] prefabNames = null)
    {
        var prefabObjs = new System.Collections.Generic.List<string>();

        // Level-up prefab names come first, then any extras; Init runs as a coroutine on
        // RexAssetBundle's instance, and this coroutine waits for it to finish.
        prefabObjs.AddRange(GetLevelUpPrefabNames().ToList());
        if (prefabNames != null) { prefabObjs.AddRange(prefabNames.ToList()); }
        yield return RexAssetBundle.Instance.StartCoroutine(Init(prefabObjs.ToArray()));
    }

    public override void ChildInit()
    {
        // The level limit is set first, so later FactoryGrade assignments clamp against it.
        FactoryMaxLevel = CheckMaxLevel();
        base.ChildInit();
        SpawnLevelUppingObject();
        SpawnLevelUpEffectObject();
    }

    public override string[] GetPrefabPaths()
    {
        // One prefab per grade, numbered 1..FactoryGradeCount; for DEFENSE with 3 grades this
        // gives Maps/TM/BG_TM_Dfns_001_01, _02 and _03. Number 0, the level-upping prefab, is
        // added by GetLevelUpPrefabNames.
        return Enumerable.Range(1, FactoryGradeCount)
            .Select(no => GetPrefabPathByNo(no))
            .ToArray();
    }

    /// <summary>
    /// レベルアップ中のオブジェクトを生成する
    /// </summary>
    private void SpawnLevelUppingObject()
    {
        // The castle has no level-upping object, matching GetLevelUpPrefabNames, which does not
        // load one for it.
        if (FactoryType == Share.FACTORY_TYPE.KING_CASTLE) { return; }

        int no = FIRST_LEVEL;
        string path = GetPrefabPathByNo(no);
        GameObject levelUppingObject = SpawnPrefabInstance(path, transform);
        if (levelUppingObject != null)
        {
            // Registered as button number FIRST_LEVEL (0): ChangeLevelUpingVisible toggles this
            // number, and ChangeGrade leaves it out.
            AddButtonList(levelUppingObject, no);
        }
    }

    /// <summary>
    /// レベルアップ演出オブジェクトを生成する
    /// </summary>
    private void SpawnLevelUpEffectObject()
    {
        GameObject effectObject = CreateObject(LEVEL_UP_TARGET_NAME, transform);
        if (effectObject != null)
        {
            // Uses level-up effect number 1 for this type; ChangeGrade plays it through
            // _levelUpEffectObject.
            _levelUpEffectObject = effectObject.AddComponent<CityFactoryLevelUpEffect>();
            _levelUpEffectObject.SetEffectPath(GetLevelUpEffectPath(1));
            _levelUpEffectObject.RequestEnd = true;
        }
    }

    /// <summary>
    /// レベルアップ関連のプレハブ名を返す
    /// </summary>
    public virtual string[] GetLevelUpPrefabNames()
    {
        var names = new System.Collections.Generic.List<string>();
        // Must match what SpawnLevelUppingObject and SpawnLevelUpEffectObject use, since
        // FactoryInit preloads exactly this list.
        if (FactoryType != Share.FACTORY_TYPE.KING_CASTLE)
        {
            names.Add(GetPrefabPathByNo(FIRST_LEVEL));
        }
        names.Add(GetLevelUpEffectPath(1));
        return names.ToArray();
    }

    /// <summary>
    /// 番号からプレハブのパスを返す
    /// </summary>
    public string GetPrefabPathByNo(int no)
    {
        string prefabName = GetPrefabNameByNo(no);
        if (!string.IsNullOrEmpty(prefabName))
        {
            return "Maps/TM/" + prefabName;
        }
        return string.Empty;
    }

    /// <summary>
    /// 番号からプレハブ名を返す
    /// </summary>
    public string GetPrefabNameByNo(int no)
    {
        string baseStr = GetFactoryBaseStr();
        if (!string.IsNullOrEmpty(baseStr))
        {
            // The number is padded to two digits: DEFENSE with 0 gives BG_TM_Dfns_001_00. An
            // unknown type gives an empty name, and GetPrefabPathByNo then returns an empty path.
            return string.Format("BG_TM_{0}_001_{1:D2}", baseStr, no);
        }
        return string.Empty;
    }

    /// <summary>
    /// ファクトリ種別ごとの名前の基本文字列を返す
    /// </summary>
    public string GetFactoryBaseStr()
    {
        string baseStr = string.Empty;
        // Types other than these four leave the string empty, which empties every prefab and
        // effect name built from it.
        switch (FactoryType)
        {
            case Share.FACTORY_TYPE.KING_CASTLE: baseStr = "Cstl"; break;
            case Share.FACTORY_TYPE.BARRACKS:    baseStr = "Brck"; break;
            case Share.FACTORY_TYPE.PLANT:       baseStr = "Fctr"; break;
            case Share.FACTORY_TYPE.DEFENSE:     baseStr = "Dfns"; break;
        }
        return baseStr;
    }

    /// <summary>
    /// レベルアップ演出のパスを返す
    /// </summary>
    public string GetLevelUpEffectPath(int no = 1)
    {
        return effectRootPath + GetLevelUpEffectName(no);
    }

    /// <summary>
    /// レベルアップ演出の名前を返す
    /// </summary>
    public string GetLevelUpEffectName(int no)
    {
        string baseStr = GetFactoryBaseStr();
        if (!string.IsNullOrEmpty(baseStr))
        {
            // e.g. DEFENSE with number 1 gives E_TM_Dfns_LvUp01.
            return string.Format("E_TM_{0}_LvUp{1:D2}", baseStr, no);
        }
        return baseStr;
    }

    /// <summary>
    /// オブジェクト指定番号から、レベルを変更し表示
    /// </summary>
    /// <param name="objectNo">1未満ならば開始レベルを読み込む</param>
    public void Setup(int objectNo = FIRST_LEVEL)
    {
        // The level is resolved and the buttons shown before the subclass hook runs. Then a
        // level-up still pending in the data resumes, unless the facility is in standby.
        SetupFactoryButtons(CheckStartLevel(objectNo));
        FactoryChildSetup();

        if (!isStandby && isLevelUpTimeWaiting) { StartLevelUp(); }
    }

    /// <summary>
    /// ファクトリ固有の初期化処理を行う
    /// </summary>
    public virtual void FactoryChildSetup()
    {
    }

    /// <summary>
    /// ボタンの表示を行う
    /// </summary>
    private void SetupFactoryButtons(int objectNo)
    {
        CheckButtonComponents();
        // false: the first display plays no level-up effect.
        ChangeLevel(objectNo, false);
    }

    /// <summary>
    /// 開始するレベルを確認する
    /// </summary>
    /// <param name="level">未指定（-1）はコードで読み込み分岐させる</param>
    private int CheckStartLevel(int level)
    {
        // Refreshes the limit before FactoryGrade is assigned below, so that assignment clamps
        // against it.
        FactoryMaxLevel = CheckMaxLevel();
        if (level < 1)
        {
            // The assignment expression yields GetStartLevel()'s raw value, not the clamped
            // FactoryGrade; the final Clamp corrects it. In development the display starts from
            // FIRST_LEVEL, which the Clamp turns into 1.
            level = FactoryGrade = GetStartLevel();
            if (isDevelopment) { level = FIRST_LEVEL; }
        }
        // Example: a start level of 7 with FactoryMaxLevel 5 returns 5; an explicit objectNo of 3
        // skips the data and returns 3 if the limit allows.
        return (level = Mathf.Clamp(level, 1, FactoryMaxLevel));
    }

    /// <summary>
    /// Subclasses can replace the data level used when Setup gets no explicit number.
    /// </summary>
    protected virtual int GetStartLevel()
    {
        return factoryBaseLevel;
    }

    /// <summary>
    /// 最大レベルを確認する
    /// </summary>
    private int CheckMaxLevel()
    {
        var shareFactoryDB = ShareFactoryDB.Instance;
        // Floor of FIRST_LEVEL + 1 = 2 for the non-castle types; it holds even when no level entry
        // qualifies.
        int maxLevel = FIRST_LEVEL + 1;
        int castleLevel = shareFactoryDB.GetMaxCastleRank();
        switch (FactoryType)
        {
            case Share.FACTORY_TYPE.BARRACKS:
                // Only levels not above the highest castle rank count, e.g. castle rank 4 with
                // defense levels 1..10 gives 4.
                foreach (Share.BarracksLevelInformation barracksLevelInformation in shareFactoryDB.GetBarracksLevelInfos().Where(_ => _.Level <= castleLevel))
                {
                    if (maxLevel < barracksLevelInformation.Level) { maxLevel = barracksLevelInformation.Level; }
                }
                break;

            case Share.FACTORY_TYPE.PLANT:
                foreach (Share.PlantLevelInformation plantLevelInformation in shareFactoryDB.GetPlantLevelInfos().Where(_ => _.Level <= castleLevel))
                {
                    if (maxLevel < plantLevelInformation.Level) { maxLevel = plantLevelInformation.Level; }
                }
                break;

            case Share.FACTORY_TYPE.DEFENSE:
                foreach (Share.DefenseLevelInformation defenseLevelInformation in shareFactoryDB.GetDefenseLevelInfos().Where(_ => _.Level <= castleLevel))
                {
                    if (maxLevel < defenseLevelInformation.Level) { maxLevel = defenseLevelInformation.Level; }
                }
                break;

            case Share.FACTORY_TYPE.KING_CASTLE: default:
                // The castle limit is the rank itself, without the floor of 2.
                maxLevel = castleLevel;
                break;
        }

        return maxLevel;
    }

    /// <summary>
    /// ボタンクリック時の追加処理
    /// </summary>
    public override void ButtonChildClick()
    {
        // In development a click steps the debug level cycle instead of notifying the town GUI.
        if (isDevelopment)
        {
            DevChangeLevel();
            return;
        }

        GUI_TownB_Properties controller = GUI_TownB_Properties.Instance;
        controller.OnClickBackground3D(FactoryType);

        // A click during a level-up marks the guide page as requested by this button, so
        // isTouchConditions lets the level-up finish while it is shown; Update clears the mark
        // when the page closes.
        switch (_lastFactoryState)
        {
            case FactoryState.Start:
            case FactoryState.LeveUpping:
                this._isExecutingGuidePage = true;
            break;
        }
    }

    /// <summary>
    /// 短押し時の処理
    /// </summary>
    public override bool ShortTouchedClick()
    {
        // Base behaviour: true only in preview.
        if (isPreview) { return true; }
        return false;
    }
    #region ファクトリレベル処理

    /// <summary>
    /// レベルアップ開始
    /// キャッスルの場合は即完了
    /// </summary>
    public void StartLevelUp()
    {
        // The castle skips timing and completes at once. Other types show the level-upping object,
        // enter Start, and mark the guide page as requested, as ButtonChildClick does.
        switch (FactoryType)
        {
            case Share.FACTORY_TYPE.KING_CASTLE:
                CompleteLevelUp();
                break;
            default:
                ChangeLevelUpingVisible(true);
                _lastFactoryState = FactoryState.Start;
                _isExecutingGuidePage = true;
                break;
        }
    }

    /// <summary>
    /// レベルアップ完了
    /// </summary>
    public void CompleteLevelUp()
    {
        // The target is the data level, or in preview the current grade plus one (grade 2 gives 3,
        // which FactoryGrade later clamps to FactoryMaxLevel). A target of 0 or less leaves the
        // state unchanged.
        int level = factoryBaseLevel;
        if (isPreview) { level = FactoryGrade + 1; }
        if (level > 0) {
            _lastFactoryState = FactoryState.Complete;
            FactoryLevelUppingLevel = level;

            // If touches are blocked, Update applies the stored level once they are allowed.
            if (!isTouchConditions) {
                ChangeLevel(FactoryLevelUppingLevel, true);
            }
        }
    }

    /// <summary>
    /// レベルアップ完了判定
    /// </summary>
    private void CheckCompleteLevelUp()
    {
        // Nothing happens until CheckLevelUpEndTime reports that the end has been reached.
        if (!CheckLevelUpEndTime()) { return; }
        // Development mode completes locally, without ShareFactoryDB or the server.
        if (isDevelopment)
        {
            CompleteLevelUp();
            return;
        }

        var shareFactoryDB = ShareFactoryDB.Instance;
        switch (FactoryType)
        {
            case Share.FACTORY_TYPE.KING_CASTLE:
                CompleteLevelUp();
            break;

            case Share.FACTORY_TYPE.BARRACKS:
                // Online, RexOnlineProc checks with the server and the callback notifies
                // ShareFactoryDB; offline, ShareFactoryDB is told the next grade (FactoryGrade +
                // 1) directly.
                if (RexOnlineProc.IsEnabled())
                {
                    RexOnlineProc.Instance.StartCoroutine(RexOnlineProc.CheckTownLevelUp(this.BarracksLevelUpCompleteCallback));
                }
                else
                {
                    shareFactoryDB.NotifyCompleteBarracksLevelUp(FactoryGrade + 1);
                }
            break;

            case Share.FACTORY_TYPE.PLANT:
                if (RexOnlineProc.IsEnabled())
                {
                    RexOnlineProc.Instance.StartCoroutine(RexOnlineProc.CheckTownLevelUp(this.PlantLevelUpCompleteCallback));
                }
                else
                {
                    shareFactoryDB.NotifyCompletePlantLevelUp(FactoryGrade + 1);
                }
            break;

            case Share.FACTORY_TYPE.DEFENSE:
                if (RexOnlineProc.IsEnabled())
                {
                    RexOnlineProc.Instance.StartCoroutine(RexOnlineProc.CheckTownLevelUp(this.DefenseLevelUpCompleteCallback));
                }
                else
                {
                    shareFactoryDB.NotifyCompleteDefenseLevelUp(FactoryGrade + 1);
                }
            break;
        }
    }

    /// <summary>
    /// バラックスのレベルアップ完了時のサーバ処理
    /// </summary>
    private void BarracksLevelUpCompleteCallback(Share.SERVER_CODE result)
    {
        // Notifies only on SERVER_CODE.OK with barracksFlg 0, passing the level that
        // RS.Generic.Basic reports; in any other case nothing is done.
        if (result == Share.SERVER_CODE.OK)
        {
            if (RS.Generic.Basic.barracksFlg == 0)
            {
                ShareFactoryDB.Instance.NotifyCompleteBarracksLevelUp(RS.Generic.Basic.Barracks);
            }
        }
    }

    /// <summary>
    /// プラントのレベルアップ完了時のサーバ処理
    /// </summary>
    private void PlantLevelUpCompleteCallback(Share.SERVER_CODE result)
    {
        // Same rule as the barracks callback, using plantFlg and Plant.
        if (result == Share.SERVER_CODE.OK)
        {
            if (RS.Generic.Basic.plantFlg == 0)
            {
                ShareFactoryDB.Instance.NotifyCompletePlantLevelUp(RS.Generic.Basic.Plant);
            }
        }
    }

    /// <summary>
    /// 防衛施設のレベルアップ完了時のサーバ処理
    /// </summary>
    private void DefenseLevelUpCompleteCallback(Share.SERVER_CODE result)
    {
        // Same rule as the barracks callback, using defenseFlg and Defense.
        if (result == Share.SERVER_CODE.OK)
        {
            if (RS.Generic.Basic.defenseFlg == 0)
            {
                ShareFactoryDB.Instance.NotifyCompleteDefenseLevelUp(RS.Generic.Basic.Defense);
            }
        }
    }

    /// <summary>
    /// レベルアップ終了時刻に到達しているか確認する
    /// </summary>
    private bool CheckLevelUpEndTime()
    {
        // Only Start and LeveUpping can finish; every other state reports false.
        if (_lastFactoryState == FactoryState.Start || _lastFactoryState == FactoryState.LeveUpping)
        {
            DateTime currentDateTime = Share.ShareTime.Now;
            DateTime endDateTime = currentDateTime;
            // With no end time (the castle outside preview) the level-up counts as finished at
            // once.
            if (GetLevelUpEndTime(out endDateTime))
            {
                // During the new-game tutorial a timed level-up never finishes here.
                if (ShareTutorial.NowInstance.GetNewGameTutorialData().modeTutorial) {
                    return false;
                }
                TimeSpan countdown = endDateTime - currentDateTime;
                // An end 3 s ahead reports false; an end now or in the past reports true.
                if (countdown > TimeSpan.Zero) { return false; }
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// レベルアップ終了時間を返す
    /// </summary>
    /// <param name="endlevelUpTime">レベルアップ終了時間</param>
    /// <returns>終了判定が出来るか</returns>
    private bool GetLevelUpEndTime(out DateTime endlevelUpTime)
    {
        // Preview uses the local timer: without a positive LevelUppingTime the end is now, so the
        // check finishes immediately.
        if (isPreview)
        {
            if (_levelUpTime > 0)
            {
                endlevelUpTime = _levelUpEndTime;
                return true;
            }
            endlevelUpTime = Share.ShareTime.Now;
            return true;
        }

        // レベルアップの完了時刻 (進行ボタンと同じく LevelUpStartTime が持つ)
        var shareFactoryDB = ShareFactoryDB.Instance;
        switch (FactoryType)
        {
            case Share.FACTORY_TYPE.BARRACKS: endlevelUpTime = shareFactoryDB.GetBarracksData().LevelUpStartTime; return true;
            case Share.FACTORY_TYPE.PLANT: endlevelUpTime = shareFactoryDB.GetPlantData().LevelUpStartTime; return true;
            case Share.FACTORY_TYPE.DEFENSE: endlevelUpTime = shareFactoryDB.GetDefenseData().LevelUpStartTime; return true;
            // KING_CASTLE and unknown types have no end time; false makes CheckLevelUpEndTime
            // treat them as due.
            default :
                endlevelUpTime = Share.ShareTime.Now;
                return false;
        }
    }

    /// <summary>
    /// レベルの切り替え
    /// </summary>
    /// <param name="no">ファクトリのレベル</param>
    /// <param name="isDirectLevelUp">演出を再生するか</param>
    private void ChangeLevel(int no, bool isDirectLevelUp)
    {
        // FactoryGrade clamps the number first; the grade to show is chosen after that, since
        // preview cycling reads the current displayed grade.
        FactoryGrade = no;
        int gradeNo = GetNewFactoryGrade();

        if (isDirectLevelUp)
        {
            switch (FactoryType)
            {
                case Share.FACTORY_TYPE.KING_CASTLE:
                    // The castle looks up rank info for FactoryGrade - 1, or for the cached normal
                    // level if it is positive. The cache and the waiting flag are cleared in both
                    // cases, before the preview-development exit.
                    var levelNo = FactoryGrade - 1;

                    if (GameDataHolder.Instance.normalLevelCache > 0) { levelNo = GameDataHolder.Instance.normalLevelCache; }
                    GameDataHolder.Instance.isLevelUpWaiting = false;
                    GameDataHolder.Instance.normalLevelCache = 0;

                    if (isPreview && isDevelopment) { break; }
                    var shareFactoryDB = ShareFactoryDB.Instance;
                    var castleInformation = shareFactoryDB.GetCastleRankInfoByRank(levelNo);
                    int storedOilMax = castleInformation != null ? castleInformation.storedOilMax : 0;
                    // No effect when storedOilMax is 0 (also when no rank info is found) or equals
                    // gradeNo.
                    if (storedOilMax == 0 || storedOilMax == gradeNo) { isDirectLevelUp = false; }
                    break;
            }
        }

        ChangeGrade(gradeNo, isDirectLevelUp);
        // Every level change ends the cycle: the state goes to None and the preview timer is reset
        // to 0.
        _lastFactoryState = FactoryState.None;
        LevelUppingTime = 0.0f;
    }

    /// <summary>
    /// グレード状態を切り替える
    /// </summary>
    private void ChangeGrade(int gradeNo, bool isEffect)
    {
        // The clamped display grade picks the single active button among numbers above 0: grade 2
        // activates button 2 and deactivates 1 and 3. The level-upping button 0 is hidden first.
        FactoryMaxlevel = gradeNo;
        ChangeLevelUpingVisible(false);
        foreach (CityCharButton.ButtonProperties properties in ButtonProperties.FindAll(_ => _.No > 0))
        {
            properties.isActive = (properties.No == FactoryMaxlevel);
        }

        // The effect plays only when requested and when ChildInit created the effect object.
        if (isEffect && _levelUpEffectObject != null)
        {
            _levelUpEffectObject.StartEffect();
        }
    }
    #endregion

    /// <summary>
    /// レベルアップ中のボタン表示のオンオフ
    /// </summary>
    public void ChangeLevelUpingVisible(bool isVisible)
    {
        // Only buttons numbered FIRST_LEVEL (0), the level-upping object, are touched; grade
        // buttons stay as they are.
        foreach (CityCharButton.ButtonProperties properties in ButtonProperties.FindAll(_ => _.No == FIRST_LEVEL))
        {
            properties.isActive = isVisible;
        }
    }

    /// <summary>
    /// 新しい工場のグレード取得
    /// </summary>
    private int GetNewFactoryGrade()
    {
        // Preview cycles the displayed grade by one and wraps past FactoryGradeCount to 1 (3
        // becomes 1 with 3 grades). Outside development, cycling starts only after the displayed
        // grade has first been set. Before that, and outside preview, the data grade
        // factoryMaxLevel is used.
        if (isPreview)
        {
            /// プレビュー中のみレベル切り替え
            if (isDevelopment || FactoryMaxlevel != FIRST_LEVEL)
            {
                var addNumber = FactoryMaxlevel + 1;
                if(addNumber > FactoryGradeCount) { addNumber = 1; }
                return addNumber;
            }
        }
        return factoryMaxLevel;
    }

    /// <summary>
    /// デバックによるレベル確認
    /// </summary>
    public void DevChangeLevel()
    {
        // Outside development mode this does nothing.
        if(!isDevelopment) { return; }
        switch (_lastFactoryState)
        {
            case FactoryState.None:
            case FactoryState.Standby:
                // Below the limit a debug level-up starts, timed by DEBUG_LEVEL_UP_TEST_TIME only
                // if it entered Start (the castle completes at once instead). At the limit the
                // level wraps to 1 without an effect.
                if (FactoryGrade < FactoryMaxLevel)
                {
                    StartLevelUp();
                    if (_lastFactoryState == FactoryState.Start) { LevelUppingTime = _debugSettings.DEBUG_LEVEL_UP_TEST_TIME; }
                }
                else
                {
                    ChangeLevel(1, false);
                }
                break;
            // A completed level-up waiting to be applied ignores further debug clicks.
            case FactoryState.Complete:
                return;

            default:
                // In Start or LeveUpping, the click finishes the level-up at once.
                CompleteLevelUp();
                break;
        }
    }

    /// <summary>
    /// デバック時のレベルアップのスピードを調整する
    /// </summary>
    /// <param name="upTime">レベルアップにかかる時間（秒）</param>
    public void SetDebugLevelUpTime(float upTime = 0)
    {
        // Negative times are stored as 0, which makes the next debug level-up finish on its first
        // check.
        _debugSettings.DEBUG_LEVEL_UP_TEST_TIME = Math.Max(upTime, 0);
    }
}
