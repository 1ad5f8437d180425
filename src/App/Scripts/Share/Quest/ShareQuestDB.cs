/*
 * Keeps one lazily created set of quest and stage tables and builds the world map from them. Quest
 * and stage information is loaded on first use and cached. Stage data is built per quest type from
 * the stage information, then overlaid with clear statuses from a dictionary passed in. The world
 * map groups that stage data into quests for the normal, technical and special types. Online paths
 * hand the work to RexOnlineProc coroutines, while offline paths rebuild the world map from the
 * cached stage data and answer the callback at once; caches are filled by the first getter that
 * needs them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 共有クエストデータベース
/// </summary>
public class ShareQuestDB
{
    /// <summary>インスタンス</summary>
    private static ShareQuestDB instance;
    /// <summary>クエストボーナスデータ</summary>
    private Share.QuestBonusData[] _questBonusDataSet;
    /// <summary>デバッグ用ダミーデータ</summary>
    private ShareDummyData _dummyData;
    /// <summary>クエスト情報配列</summary>
    private Share.QuestInformation[] _questInfos;
    /// <summary>ステージ情報配列</summary>
    private Share.StageInformation[] _stageInfos;
    /// <summary>ステージデータセット</summary>
    private Share.StageData[] _stageDataSet;
    /// <summary>ワールドマップデータ</summary>
    private Share.WorldMapData m_worldMapData;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    private ShareQuestDB()
    {
        // Awake is empty, so construction leaves every cache null and all loading happens later in
        // the getters.
        this.Awake();
    }

    /// <summary>インスタンス</summary>
    public static ShareQuestDB Instance
    {
        get
        {
            // Created on first access; after RemoveInstance the next read builds a fresh object
            // whose caches are all empty.
            if (instance == null)
            {
                instance = new ShareQuestDB();
            }
            return instance;
        }
    }

    /// <summary>
    /// インスタンス削除
    /// </summary>
    public static void RemoveInstance()
    {
        // Drops every cached table at once, since they all live on the instance; references
        // callers already hold keep pointing at the old object.
        instance = null;
    }

    /// <summary>
    /// 起動時処理
    /// </summary>
    private void Awake()
    {
    }

    /// <summary>デバッグ用ダミーデータ</summary>
    public ShareDummyData dummyData
    {
        get { return this._dummyData; }
        set { this._dummyData = value; }
    }

    /// <summary>クエスト情報配列</summary>
    public Share.QuestInformation[] questInfos
    {
        // Setting this to null makes the next GetQuestInfos reload from QuestParameterData, but
        // stageInfos, which were built with the previous quest list, stay as they are.
        get { return this._questInfos; }
        set { this._questInfos = value; }
    }

    /// <summary>ステージ情報配列</summary>
    public Share.StageInformation[] stageInfos
    {
        get { return this._stageInfos; }
        set { this._stageInfos = value; }
    }

    /// <summary>ステージデータセット</summary>
    private Share.StageData[] stageDataSet
    {
        get { return this._stageDataSet; }
        set { this._stageDataSet = value; }
    }

    /// <summary>ワールドマップデータ</summary>
    public Share.WorldMapData WorldMapData
    {
        // Assigned only inside this class by the UpdateWorldMapData overloads and stays null until
        // one of them runs.
        get { return this.m_worldMapData; }
        private set { this.m_worldMapData = value; }
    }

    #region [クエスト系]

    /// <summary>
    /// すべてのクエスト情報の取得
    /// </summary>
    /// <returns></returns>
    public Share.QuestInformation[] GetQuestInfos()
    {
        // The cache is a null check: an empty array from the loader is kept, while a null result
        // makes every call load again.
        if (this.questInfos != null)
        {
            return this.questInfos;
        }
        this.questInfos = QuestParameterData.LoadQuestInfos();
        return this.questInfos;
    }

    /// <summary>
    /// クエストタイプとクエスト番号を指定してクエスト情報の取得
    /// </summary>
    /// <param name="qType"></param>
    /// <param name="qNo"></param>
    /// <returns></returns>
    public Share.QuestInformation GetQuestInfo(Share.QUEST_TYPE qType, int qNo)
    {
        Share.QUEST_TYPE _qType = qType;
        int _qNo = qNo;
        // NoOnList is the quest number that stage information refers to through QuestNo; returns
        // null when no quest matches.
        return this.GetQuestInfos().FirstOrDefault(x => x.QuestType == _qType && x.NoOnList == _qNo);
    }

    /// <summary>
    /// ステージ番号を指定してそのステージが属するクエスト情報を取得
    /// </summary>
    /// <param name="stageNo"></param>
    /// <returns></returns>
    public Share.QuestInformation GetQuestInfoByStageNo(int stageNo)
    {
        Share.StageInformation stageInfo = this.GetStageInfoByNo(stageNo);
        // Returns null both when the stage number is unknown and when its quest number has no
        // matching quest information.
        return (stageInfo != null) ? this.GetQuestInfo(stageInfo.QuestType, stageInfo.QuestNo) : null;
    }

    /// <summary>
    /// すべてのステージ情報の取得
    /// </summary>
    /// <returns></returns>
    public Share.StageInformation[] GetStageInfos()
    {
        if (this.stageInfos != null)
        {
            return this.stageInfos;
        }
        // Loading stage information also forces the quest list to load first, since that list is
        // passed to LoadStageInfos.
        this.stageInfos = QuestParameterData.LoadStageInfos(this.GetQuestInfos());
        return this.stageInfos;
    }

    /// <summary>
    /// ステージ番号を指定してステージ情報の取得
    /// </summary>
    /// <param name="sNo"></param>
    /// <returns></returns>
    public Share.StageInformation GetStageInfoByNo(int sNo)
    {
        int _sNo = sNo;
        // If two entries share a stage number, the first one wins; returns null when none matches.
        return this.GetStageInfos().FirstOrDefault(x => x.StageNo == _sNo);
    }

    /// <summary>
    /// 指定した攻略済みとするステージ番号を元に次ステージを取得
    /// </summary>
    /// <param name="stageNo"></param>
    /// <returns></returns>
    public Share.StageInformation[] GetStageInfosByClearStageNo(int stageNo)
    {
        int _stageNo = stageNo;
        // Returns the stages whose ConditionStagePreNo names the given stage, or an empty array
        // when none do.
        return this.GetStageInfos().Where(x => x.ConditionStagePreNo == _stageNo).ToArray();
    }

    /// <summary>
    /// ステージデータセットを取得する
    /// </summary>
    /// <returns></returns>
    public Share.StageData[] GetStageDataSet()
    {
        if (this.stageDataSet != null)
        {
            return this.stageDataSet;
        }
        // With no dictionary given, the stage data is built from stage information alone and every
        // status is -1.
        this.UpdateStageDataSet();
        return this.stageDataSet;
    }

    /// <summary>
    /// ステージデータセットの更新
    /// </summary>
    /// <param name="stageDataSet"></param>
    private void UpdateStageDataSet(Share.StageData[] stageDataSet = null)
    {
        // Passing an array stores it as the cache; passing null rebuilds the cache with every
        // status at -1.
        if (stageDataSet != null)
        {
            this.stageDataSet = stageDataSet;
        }
        else
        {
            this.UpdateStageDataSetByQuestListResult(null);
        }
    }

    /// <summary>
    /// 受信したクエスト一覧結果を反映してステージデータセットを更新
    /// </summary>
    /// <param name="stageClearStatusDict"></param>
    public void UpdateStageDataSetByQuestListResult(Dictionary<int, int> stageClearStatusDict)
    {
        // Always rebuilds from stage information, so statuses set earlier through
        // SetStageDataStatus are discarded and stages missing from the dictionary go back to -1.
        Share.StageInformation[] stageInfos = this.GetStageInfos();
        Share.StageData[] stageDataSet = ShareQuestDB.CreateStageDataSetByInfos(stageInfos);
        if (stageClearStatusDict != null)
        {
            for (int i = 0; i < stageDataSet.Length; i++)
            {
                Share.StageData stageData = stageDataSet[i];
                // Stages missing from the dictionary keep the -1 status given by
                // CreateStageDataSetByInfos.
                if (!stageClearStatusDict.ContainsKey(stageData.stageNo))
                {
                    continue;
                }
                stageData.status = stageClearStatusDict[stageData.stageNo];
                // Status 2 is the value CreateQuestsByStagetData counts as cleared, and only
                // cleared stages get their condition flags checked.
                if (stageData.status == 2)
                {
                    // Looks at the stages that name this one as their preceding stage, but sets
                    // the flags on this cleared stage, not on those followers. Example: stage 5
                    // has status 2, and stage 6 has ConditionStagePreNo 5, Population 30 and
                    // dictionary status 0, so stage 5 gets isConditionPopulationClear true.
                    foreach (Share.StageInformation info in stageInfos.Where(x => x.ConditionStagePreNo == stageData.stageNo).ToArray())
                    {
                        int stageNoWthConditon = info.StageNo;
                        // A follower counts only if the dictionary lists it with a status of 0 or
                        // higher.
                        if (!stageClearStatusDict.ContainsKey(stageNoWthConditon) || stageClearStatusDict[stageNoWthConditon] < 0)
                        {
                            continue;
                        }
                        //クリア状態を更新
                        if (info.Population != -1)
                        {
                            // A population condition exists when Population is not -1.
                            stageData.isConditionPopulationClear = true;
                        }
                        // A clear-time condition exists when ConditionClearTime is not -1; these
                        // flags are only ever set to true here, never reset.
                        if (info.ConditionClearTime != -1)
                        {
                            stageData.isConditionTimeClear = true;
                        }
                    }
                }
            }
        }
        // Replaces the whole cache, so StageData objects obtained earlier through
        // GetStageDataByStageNo no longer belong to it.
        this.stageDataSet = stageDataSet;
    }

    /// <summary>
    /// ステージ情報配列からステージデータセットを作成
    /// </summary>
    /// <param name="stageInfos"></param>
    /// <param name="status"></param>
    /// <returns></returns>
    public static Share.StageData[] CreateStageDataSetByInfos(Share.StageInformation[] stageInfos, int status = -1)
    {
        //ステージ配列
        List<Share.StageData> stageDataList = new List<Share.StageData>();

        //クエストタイプ一覧
        Share.QUEST_TYPE[] questTypeSet = ShareUtils.GetEnumValues<Share.QUEST_TYPE>();

        //クエストタイプ毎にステージデータリストの作成
        foreach (Share.QUEST_TYPE questType in questTypeSet)
        {
            // The output is grouped by quest type in enum order, then by ascending quest number
            // within each type. Stages with quest number 0 are left out because CreateStages never
            // gets that number.
            Share.StageData[] stages = ShareQuestDB.CreateStages(questType, stageInfos, status);
            if (stages != null && stages.Length > 0)
            {
                stageDataList.AddRange(stages);
            }
        }

        //ステージ配列
        return stageDataList.ToArray();
    }

    /// <summary>
    /// ステージ番号を指定してステージデータの取得
    /// </summary>
    /// <param name="stageNo"></param>
    /// <returns></returns>
    public Share.StageData GetStageDataByStageNo(int stageNo)
    {
        int _stageNo = stageNo;
        // Builds the stage data set on first use; returns null when no stage has this number.
        return this.GetStageDataSet().FirstOrDefault(x => x.stageNo == _stageNo);
    }

    /// <summary>
    /// ステージ番号を指定してステージ状態の取得
    /// </summary>
    /// <param name="stageNo"></param>
    /// <returns></returns>
    public int GetStageDataStatus(int stageNo)
    {
        Share.StageData stageData = this.GetStageDataByStageNo(stageNo);
        // Returns -1 both for an unknown stage and for a stage with no status yet, so callers
        // cannot tell these apart.
        return (stageData != null) ? stageData.status : -1;
    }

    /// <summary>
    /// ステージ番号を指定してステージ状態を設定
    /// </summary>
    /// <param name="stageNo"></param>
    /// <param name="status"></param>
    public void SetStageDataStatus(int stageNo, int status)
    {
        Share.StageData stageData = this.GetStageDataByStageNo(stageNo);
        if (stageData != null)
        {
            // Changes the cached object in place. Quest statuses in the world map are computed
            // when it is built, so they do not follow this change until UpdateWorldMapData runs
            // again.
            stageData.status = status;
        }
    }

    /// <summary>
    /// 援軍データの取得（非同期）
    /// </summary>
    /// <param name="onResult"></param>
    public void GetHelperAsync(Action<Share.HelperTroopsData[], Share.SERVER_CODE> onResult)
    {
        // The online request is skipped during the tutorial even when online is enabled.
        if (!RexStayProc.Instance.IsTutorial && RexOnlineProc.IsEnabled())
        {
            // The result arrives later through onResult from the coroutine, which runs on
            // RexOnlineProc's instance.
            RexOnlineProc.Instance.StartCoroutine(RexOnlineProc.Quest_UpdateWorldMapInfoAndGetHelperInfo(onResult));
        }
        else
        {
            // Offline, the world map is rebuilt from the cached stage data, and onResult runs
            // before this method returns, always with SERVER_CODE.OK.
            this.UpdateWorldMapData(null);
            Share.HelperTroopsData[] helperTroopsDataSet = ShareTroopsDB.inst.GetAnyHelpers(10);
            onResult(helperTroopsDataSet, Share.SERVER_CODE.OK);
        }
    }

    /// <summary>
    /// ワールドマップデータを取得する
    /// </summary>
    /// <returns></returns>
    public Share.WorldMapData GetWorldMapData()
    {
        if (this.WorldMapData != null)
        {
            return this.WorldMapData;
        }
        // When no world map exists yet, it is filled from GEN_DUMMY_WORLD_MAP_DATA, which raises
        // negative stage statuses to 0 and gives quests random statuses.
        this.UpdateWorldMapData(this.GEN_DUMMY_WORLD_MAP_DATA());
        return this.WorldMapData;
    }

    /// <summary>
    /// ワールドマップデータを取得する（非同期）
    /// </summary>
    /// <param name="onResult"></param>
    public void GetWorldMapDataAsync(Action<Share.WorldMapData, Share.SERVER_CODE> onResult)
    {
        if (RexOnlineProc.IsEnabled())
        {
            // Online, the coroutine delivers the map later through onResult.
            RexOnlineProc.Instance.StartCoroutine(RexOnlineProc.Battle_GetQuestInfo(onResult));
        }
        else
        {
            // Rebuilding first means GetWorldMapData finds a map and never falls back to the
            // generated one on this path.
            this.UpdateWorldMapData(null);
            onResult(this.GetWorldMapData(), Share.SERVER_CODE.OK);
        }
    }

    /// <summary>
    /// ワールドマップ上のステージ情報を取得
    /// </summary>
    /// <param name="qType"></param>
    /// <param name="chapterNo"></param>
    /// <param name="stageNo"></param>
    /// <returns></returns>
    public Share.StageInformation GetStageInfoInWorldMap(Share.QUEST_TYPE qType, int chapterNo, int stageNo)
    {
        Share.StageData val = this.GetWorldMapData().GetStageData(qType, chapterNo, stageNo);
        // Returns null when the world map has no stage at that position.
        return (val != null) ? val.StageInformation : null;
    }

    /// <summary>
    /// ステージデータセットを元にワールドマップデータを更新
    /// </summary>
    public void UpdateWorldMapData()
    {
        //チュートリアルステージが０になっていない場合０にする仕様
        if (this.GetStageDataStatus(1) < 0)
        {
            // When stage 1 is missing, GetStageDataStatus returns -1 and SetStageDataStatus does
            // nothing, so the map is built without it.
            this.SetStageDataStatus(1, 0);
        }
        // Unlike GEN_DUMMY_WORLD_MAP_DATA, this passes the bonus data set, so bonuses and the
        // expiry filtering of special quests apply only on this path.
        this.WorldMapData = ShareQuestDB.CreateWorldMapDataByStageData(this.GetStageDataSet(), this.GetQuestInfos(), this.GetQuestBonusDataSet());
    }

    /// <summary>
    /// ワールドマップデータの更新
    /// </summary>
    /// <param name="worldMapData"></param>
    public void UpdateWorldMapData(Share.WorldMapData worldMapData)
    {
        if (worldMapData == null)
        {
            // A null argument means "rebuild from the local stage data", not "clear the map".
            this.UpdateWorldMapData();
        }
        else
        {
            this.WorldMapData = worldMapData;
        }
    }

    /// <summary>
    /// ステージデータ配列からワールドマップデータの作成
    /// </summary>
    /// <param name="stageDataSet"></param>
    /// <param name="questInfos"></param>
    /// <param name="questBonusDataSet"></param>
    /// <returns></returns>
    public static Share.WorldMapData CreateWorldMapDataByStageData(Share.StageData[] stageDataSet, Share.QuestInformation[] questInfos, Share.QuestBonusData[] questBonusDataSet = null)
    {
        // The three quest arrays are passed positionally in the order normal, technical, special.
        return new Share.WorldMapData(ShareQuestDB.CreateQuestsByStagetData(Share.QUEST_TYPE.NORMAL, stageDataSet, questInfos, questBonusDataSet),
                                    ShareQuestDB.CreateQuestsByStagetData(Share.QUEST_TYPE.TECHNICAL, stageDataSet, questInfos, questBonusDataSet),
                                    ShareQuestDB.CreateQuestsByStagetData(Share.QUEST_TYPE.SPECIAL, stageDataSet, questInfos, questBonusDataSet));
    }

    /// <summary>
    /// クエストタイプ毎のステージデータ配列からクエストデータ配列を作成
    /// </summary>
    /// <param name="questType"></param>
    /// <param name="stageDataSet"></param>
    /// <param name="questInfos"></param>
    /// <param name="questBonusDataSet"></param>
    /// <returns></returns>
    public static Share.QuestData[] CreateQuestsByStagetData(Share.QUEST_TYPE questType, Share.StageData[] stageDataSet, Share.QuestInformation[] questInfos, Share.QuestBonusData[] questBonusDataSet = null)
    {
        Share.QUEST_TYPE _questType = questType;
        // Null inputs give an empty quest array rather than an exception, and a null bonus set is
        // treated as empty below.
        if (stageDataSet == null || questInfos == null)
        {
            return new Share.QuestData[0];
        }
        //指定したクエストタイプのステージデータの取得
        Share.StageData[] questStageDataSet = stageDataSet.Where(a => (a.StageInformation != null && a.StageInformation.QuestType == _questType)).ToArray();
        //指定したクエストタイプのクエスト情報の取得
        Share.QuestInformation[] questTypeInfos = questInfos.Where(a => a.QuestType == _questType).ToArray();
        //指定したクエストタイプのクエストボーナスデータ
        if (questBonusDataSet == null)
        {
            questBonusDataSet = new Share.QuestBonusData[0];
        }
        Share.QuestBonusData[] questTypeBonusDataSet = questBonusDataSet.Where(a => a.questType == _questType).ToArray();
        //ボーナスデータが存在するか
        bool enableBonusDataSet = (questTypeBonusDataSet != null) && questTypeBonusDataSet.Length > 0;
        //指定したクエストタイプのクエスト番号配列の作成・ソート
        List<int> questNoList = new List<int>();
        // Quest numbers come only from stages with status 0 or higher, so a quest appears only
        // once at least one of its stages is open. Quest number 0 is skipped and duplicates are
        // dropped; for example, visible stages with quest numbers 3, 1, 3 give [1, 3].
        foreach (Share.StageData stageData in questStageDataSet.Where(x => x.status >= 0).ToArray())
        {
            int questNo = stageData.StageInformation.QuestNo;
            if (questNo == 0 || questNoList.Any(add => add == questNo))
            {
                continue;
            }
            questNoList.Add(questNo);
        }
        if (questNoList.Count > 1)
        {
            //昇順ソートする
            questNoList.Sort();
        }
        //クエストデータ配列の作成
        List<Share.QuestData> questDataList = new List<Share.QuestData>();
        foreach (int questNo in questNoList)
        {
            //クエスト情報を探す
            Share.QuestInformation questInfo = questTypeInfos.FirstOrDefault(a => a.NoOnList == questNo);
            //クエスト情報が存在しない場合は仮で作成
            string questTitle;
            int questIndex;
            Share.WORLD_TYPE worldType;
            if (questInfo != null)
            {
                questTitle = questInfo.Name;
                questIndex = questInfo.MapNo;
                worldType = questInfo.WorldType;
            }
            else
            {
                // Without matching quest information, the title is the type name followed by the
                // position this quest will take, counting from 1, with index -1 and world type
                // TUTORIAL.
                questTitle = ShareQuestDB.GetQuestTypeName(questType) + "クエスト " + (questDataList.Count + 1);
                questIndex = -1;
                worldType = Share.WORLD_TYPE.TUTORIAL;
            }
            //クエストデータ
            Share.QuestData questData = new Share.QuestData(questDataList.Count, questTitle, questIndex, worldType);
            // The constructor index is questDataList.Count, so it counts only quests actually
            // added, and special quests skipped below do not use up an index. This initial status
            // is replaced once the stages are counted.
            questData.status = 0;
            questData.QuestBonusData = null;
            //クエスト番号でクエストボーナスデータ検索
            if (enableBonusDataSet)
            {
                // The bonus is matched by quest number within this quest type; without a match the
                // quest keeps no bonus and is still listed.
                Share.QuestBonusData questBonusData = questTypeBonusDataSet.FirstOrDefault(
                    (Share.QuestBonusData _x) => _x.no == questNo);
                if (questBonusData != null)
                {
                    if (questType != Share.QUEST_TYPE.SPECIAL)
                    {
                        //ボーナスが無いノーマル・テクニカルは見つかったデータを適用
                        if (questBonusData.bonusType != Share.QUEST_BONUS_TYPE.NONE)
                        {
                            // For normal and technical quests, an entry whose bonusType is NONE
                            // leaves QuestBonusData null.
                            questData.QuestBonusData = questBonusData;
                        }
                    }
                    else
                    {
                        //スペシャルクエストは残り時間が有る物のみを表示・適用
                        if (questBonusData.span <= TimeSpan.Zero)
                        {
                            // A special quest whose bonus span is zero or negative is left out of
                            // the map entirely, while a special quest with no bonus entry at all
                            // is still listed.
                            continue;
                        }
                        questData.QuestBonusData = questBonusData;
                        // SetEndData receives the bonus expiration.
                        questData.SetEndData(questBonusData.expiration);
                    }
                }
            }
            //クエスト番号と一致するステージ配列の抽出
            Share.StageData[] questStages = questStageDataSet.Where(
                (Share.StageData x) => x.StageInformation.QuestNo == questNo).ToArray();
            //ステージクリア数・ステージ総数
            int questStageClearCount = 0;
            // The total counts every stage of the quest, including those with negative status that
            // are hidden from stages below.
            int questStageTotalCount = questStages.Length;
            int stageIndex = 0;
            // Only stages with status 0 or higher are kept, and they are renumbered from 0. The
            // Select lambda also counts status-2 stages, which works because ToArray runs it
            // before the status checks below. The new stageIndex is written to the object Clone
            // returns, not to the entry in stageDataSet.
            questData.stages = questStages.Where(a => a.status >= 0)
            .Select(
                (Share.StageData val) =>
            {
                Share.StageData stageData = val.Clone();
                stageData.stageIndex = stageIndex;
                if (stageData.status == 2)
                {
                    questStageClearCount++;
                }
                stageIndex++;
                return stageData;
            }).ToArray();
            //クエストの状態を取得
            if (questStageClearCount >= questStageTotalCount)
            {
                // All stages are cleared, hidden ones included. Example: statuses [2, 2, 2] give 3
                // cleared of 3 in total, so the status is 2.
                questData.status = 2;
            }
            else if (questStageClearCount >= questData.stages.Length)
            {
                // Every visible stage is cleared, but hidden ones remain. Example: [2, 2, -1]
                // gives 2 visible, 2 cleared and 3 in total, so the status is 0.
                questData.status = 0;
            }
            else
            {
                // Some visible stage is not cleared yet. Example: [2, 0, -1] gives 1 cleared of 2
                // visible, so the status is 1; there is always at least one visible stage, because
                // the quest number came from one.
                questData.status = 1;
            }
            questDataList.Add(questData);
        }
        return questDataList.ToArray();
    }

    /// <summary>
    /// ステージ情報配列からステージデータ配列を作成
    /// </summary>
    /// <param name="questType"></param>
    /// <param name="stageInfos"></param>
    /// <param name="status"></param>
    /// <returns></returns>
    public static Share.StageData[] CreateStages(Share.QUEST_TYPE questType, Share.StageInformation[] stageInfos, int status = -1)
    {
        if (stageInfos == null)
        {
            return new Share.StageData[0];
        }
        //指定したクエストタイプのステージ情報配列の作成
        Share.QUEST_TYPE _questType = questType;
        Share.StageInformation[] stageInfoSet = stageInfos.Where(a => a.QuestType == _questType).ToArray();
        //指定したクエストタイプのクエスト番号配列の作成
        int[] questNoSet = ShareQuestDB.GetAllQuestNosByQuestType(_questType, stageInfos);
        if (questNoSet.Length == 0)
        {
            return new Share.StageData[0];
        }
        //ステージデータ配列の作成
        List<Share.StageData> stageDataList = new List<Share.StageData>();
        int questIndex = 0;
        int[] array = questNoSet;
        // Stages are emitted quest by quest in ascending quest number, and within a quest in the
        // order of stageInfos.
        for (int arrayIndex = 0; arrayIndex < array.Length; arrayIndex++)
        {
            int questNo = array[arrayIndex];
            // Reset for each quest so that stageIndex counts from 0 inside each quest. The
            // delegate increments this captured counter, which works because ToArray runs it
            // immediately.
            int stageIndex = 0;
            Share.StageData[] stages = stageInfoSet.Where(
                (Share.StageInformation a) => a.QuestNo == questNo).Select(
                delegate (Share.StageInformation stageInfo)
            {
                // The constructor arguments are placeholders; the fields taken from stage
                // information are assigned right after.
                Share.StageData stageData = new Share.StageData(0, 0, 0, Share.ELEMENT_TYPE.FIRE, "noname", 0, 0L, false);
                stageData.status = status;
                stageData.stageIndex = stageIndex;
                stageData.stageNo = stageInfo.StageNo;
                string stageName = stageInfo.StageName;
                if (string.IsNullOrEmpty(stageName))
                {
                    // A missing name becomes a default numbered by position within the quest,
                    // counting from 1, so the third stage gets 3.
                    stageName = "ステージ " + (stageIndex + 1);
                }
                stageData.name = stageName;
                stageData.elementType = stageInfo.ElementType;
                stageData.battle = stageInfo.BattleCount;
                stageData.population = stageInfo.Population;
                stageData.isBoss = stageInfo.UseBossIcon;
                stageIndex++;
                return stageData;
            }).ToArray();
            if (stages.Length > 0)
            {
                stageDataList.AddRange(stages);
                questIndex++;
            }
        }
        //ステージ配列
        return stageDataList.ToArray();
    }

    /// <summary>
    /// クエストタイプが一致する全クエスト番号の取得
    /// </summary>
    /// <param name="qType"></param>
    /// <param name="stageInfos"></param>
    /// <returns></returns>
    public static int[] GetAllQuestNosByQuestType(Share.QUEST_TYPE qType, Share.StageInformation[] stageInfos)
    {
        Share.QUEST_TYPE _qType = qType;
        if (stageInfos == null)
        {
            return new int[0];
        }
        List<int> qNoList = new List<int>();
        IEnumerable<Share.StageInformation> enumerable = from w in stageInfos
                                                         where w.QuestType == _qType
                                                         select w;
        foreach (Share.StageInformation x in enumerable)
        {
            int qNo = x.QuestNo;
            // Quest number 0 and duplicates are skipped and the rest sorted ascending; for
            // example, quest numbers 2, 0, 1, 2 for the type give [1, 2].
            if (qNo == 0 || qNoList.Any((int item) => item == qNo))
            {
                continue;
            }
            qNoList.Add(qNo);
        }
        if (qNoList.Count > 0)
        {
            //昇順ソートする
            qNoList.Sort();
        }
        return qNoList.ToArray();
    }

    /// <summary>
    /// クエストの文字列取得
    /// </summary>
    /// <param name="qType"></param>
    /// <returns></returns>
    public static string GetQuestTypeName(Share.QUEST_TYPE qType)
    {
        switch (qType)
        {
            case Share.QUEST_TYPE.NORMAL:
                return "ノーマル";
            case Share.QUEST_TYPE.TECHNICAL:
                return "テクニカル";
            case Share.QUEST_TYPE.SPECIAL:
                return "スペシャル";
            default:
                // Any other type yields an empty string.
                return string.Empty;
        }
    }
    #endregion

    #region [クエストボーナス系]

    /// <summary>
    /// クエストボーナスデータセットの更新
    /// </summary>
    /// <param name="questBonusDataSet"></param>
    public void UpdateQuestBonusDataSet(Share.QuestBonusData[] questBonusDataSet)
    {
        // Null is accepted, and GetQuestBonusDataSet then replaces it with an empty array. The
        // world map picks up the new set only when UpdateWorldMapData runs again.
        this._questBonusDataSet = questBonusDataSet;
    }

    /// <summary>
    /// クエストボーナスデータセットの取得
    /// </summary>
    /// <returns></returns>
    public Share.QuestBonusData[] GetQuestBonusDataSet()
    {
        if (this._questBonusDataSet == null)
        {
            // Never returns null, so callers can run LINQ on the result directly.
            this._questBonusDataSet = new Share.QuestBonusData[0];
        }
        return this._questBonusDataSet;
    }

    /// <summary>
    /// クエストをタイプとクエスト番号を指定してクエストボーナスの取得
    /// </summary>
    /// <param name="qType"></param>
    /// <param name="qNo"></param>
    /// <returns></returns>
    public Share.QuestBonusData GetQuestBonusData(Share.QUEST_TYPE qType, int qNo)
    {
        Share.QUEST_TYPE _qType = qType;
        int _qNo = qNo;
        // Returns the first match by type and quest number, or null when none matches.
        return this.GetQuestBonusDataSet().FirstOrDefault(
            (Share.QuestBonusData _x) => _x.questType == _qType && _x.no == _qNo);
    }

    /// <summary>
    /// Builds a world map that needs no server data. It raises every negative status in the cached
    /// stage data to 0; that change stays in the cache and makes all stages visible afterwards. It
    /// then builds the map without bonus data and gives each quest a random status of 0, 1 or 2,
    /// since the integer maximum of Random.Range is exclusive, so these quest statuses are not tied
    /// to stage clear counts.
    /// </summary>
    public Share.WorldMapData GEN_DUMMY_WORLD_MAP_DATA()
    {
        Share.StageData[] stageDataSet = this.GetStageDataSet();
        Share.QuestInformation[] questInfos = this.GetQuestInfos();
        foreach (Share.StageData stageData in stageDataSet)
        {
            if (stageData.status < 0)
            {
                stageData.status = 0;
            }
        }
        Share.WorldMapData worldMapData = ShareQuestDB.CreateWorldMapDataByStageData(stageDataSet, questInfos);
        Share.QUEST_TYPE[] enumValues = ShareUtils.GetEnumValues<Share.QUEST_TYPE>();
        foreach (Share.QUEST_TYPE type in enumValues)
        {
            Share.QuestData[] quests = worldMapData.GetQuests(type);
            if (quests == null || quests.Length <= 0)
            {
                continue;
            }
            for (int i = 0; i < quests.Length; i++)
            {
                quests[i].status = UnityEngine.Random.Range(0, 3);
            }
        }
        return worldMapData;
    }
    #endregion
}
