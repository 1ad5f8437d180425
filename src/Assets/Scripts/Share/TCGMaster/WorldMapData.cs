/*
 * Models quest map data in three layers: WorldMapData holds one QuestData array per quest type,
 * and each QuestData holds its StageData. Lookups walk from quest type to questIndex to
 * stageIndex, and return null at the first level that is missing. QuestInformation,
 * StageInformation, OpenCondition and StageClearReward carry per-quest and per-stage records keyed
 * by number. QuestData.GetFirstEventQuestNo and StageData.StageInformation join the two sides by
 * passing a stageNo to ShareQuestDB.Instance.GetStageInfoByNo. QuestData also tracks an optional
 * free pass expiry and turns its remaining time into display text.
 */
using System.Linq;
using UnityEngine;

namespace Share
{
    [System.Serializable]
    public class WorldMapData
    {
        public QuestData[] normalQuests;
        public QuestData[] technicalQuests;
        public QuestData[] specialQuests;

        public WorldMapData(QuestData[] normalQuests, QuestData[] technicalQuests, QuestData[] specialQuests)
        {
            this.normalQuests = normalQuests;
            this.technicalQuests = technicalQuests;
            this.specialQuests = specialQuests;
        }

        /// <summary>
        /// Picks one of the three arrays by quest type. Any other QUEST_TYPE value gives null, and
        /// a field left null is returned as null as well.
        /// </summary>
        public QuestData[] GetQuests(QUEST_TYPE q_type)
        {
            switch (q_type)
            {
            case QUEST_TYPE.NORMAL:
                return normalQuests;

            case QUEST_TYPE.TECHNICAL:
                return technicalQuests;

            case QUEST_TYPE.SPECIAL:
                return specialQuests;

            default:
                return null;
            }
        }

        /// <summary>
        /// Returns the first quest in the chosen array whose questIndex equals quest_index, so an
        /// entry with a duplicate index is never found. An unknown type or an index with no match
        /// gives null.
        /// </summary>
        public QuestData GetQuestData(QUEST_TYPE q_type, int quest_index)
        {
            int findIndex = quest_index;
            QuestData[] quests = GetQuests(q_type);
            return null != quests? quests.FirstOrDefault(q => q.questIndex == findIndex) : null;
        }

        /// <summary>
        /// Gives null when the quest is not found; otherwise it gives the quest's stages array,
        /// which may itself be null.
        /// </summary>
        public StageData[] GetStages(QUEST_TYPE q_type, int quest_index)
        {
            QuestData quest = GetQuestData(q_type, quest_index);
            return null != quest? quest.stages : null;
        }

        /// <summary>
        /// Matches on stageIndex, not on array position or stageNo, so stageIndex 2 may sit in any
        /// slot. A null from GetStages passes straight through, and no match also gives null.
        /// </summary>
        public StageData GetStageData(QUEST_TYPE q_type, int quest_index, int stage_index)
        {
            int findIndex = stage_index;
            StageData[] stages = GetStages(q_type, quest_index);
            return null != stages? stages.FirstOrDefault(s => s.stageIndex == findIndex) : null;
        }
    }

    [System.Serializable]
    public class QuestData
    {
        public int status;
        public StageData[] stages;

        public int questIndex;
        public string name;
        public WORLD_TYPE worldType;

        /// <summary>
        /// Is read and written only through the QuestBonusData property; the constructor leaves it
        /// null.
        /// </summary>
        private QuestBonusData m_QuestBonusData;

        /// <summary>
        /// Holds the map number plus one, so that 0, the default for an unset or freshly
        /// deserialized field, means no map number is set. Read it through MapNo rather than
        /// directly.
        /// </summary>
        public int mapPointNo;

        /// <summary>
        /// Null means the quest has no free pass; hasFreePass and FreePassSpan both test this
        /// field.
        /// </summary>
        private ShareTime m_FreePassExpiration;

        public QuestData(int index = default(int), string name = "noname", int mapNo = -1, WORLD_TYPE worldType = WORLD_TYPE.JAPAN)
        {
            this.questIndex = index;
            this.name = name;

            // A negative mapNo, including the default -1, falls back to the quest index: index 5
            // gives mapPointNo 6 and MapNo 5.
            if (mapNo < 0) mapNo = this.questIndex;
            MapNo = mapNo;

            this.worldType = worldType;

            m_FreePassExpiration = null;
        }

        public QuestBonusData QuestBonusData
        {
            get { return m_QuestBonusData; }
            set { m_QuestBonusData = value; }
        }

        /// <summary>
        /// Decodes mapPointNo: a positive value minus one, otherwise questIndex. Setting MapNo = 3
        /// stores 4 and reads back 3. Setting -1 stores 0, so later reads return questIndex.
        /// </summary>
        public int MapNo
        {
            get
            {
                if (0 < mapPointNo)
                    return mapPointNo - 1;
                return questIndex;
            }
            set { mapPointNo = value + 1; }
        }

        /// <summary>
        /// Resolves the first stage's stageNo through ShareQuestDB and returns that stage's
        /// QuestNo. It returns 0 when there are no stages or the lookup gives null, and it looks up
        /// again on every call.
        /// </summary>
        public int GetFirstEventQuestNo
        {
            get
            {
                if (stages != null && 0 < stages.Length)
                {
                    StageInformation stageInfo = ShareQuestDB.Instance.GetStageInfoByNo(stages[0].stageNo);
                    return null != stageInfo? stageInfo.QuestNo: 0;
                }
                return 0;
            }
        }

        /// <summary>
        /// True whenever an expiry is set, even one already past; IsTimeOver covers the expired
        /// case.
        /// </summary>
        public bool hasFreePass
        {
            get { return null != m_FreePassExpiration; }
        }

        public ShareTime FreePassExpiration
        {
            get { return m_FreePassExpiration; }
            set { m_FreePassExpiration = value; }
        }

        /// <summary>
        /// Subtracts ShareTime.UTC_BASE from the expiry and clamps the result so it never goes
        /// below zero. With no pass, the span is zero.
        /// </summary>
        public System.TimeSpan FreePassSpan
        {
            get
            {
                System.TimeSpan span = System.TimeSpan.Zero;
                if (null != m_FreePassExpiration)
                {
                    span = m_FreePassExpiration.ToDateTime() - ShareTime.UTC_BASE;
                    if (span < System.TimeSpan.Zero)
                        span = System.TimeSpan.Zero;
                }
                return span;
            }
        }

        /// <summary>
        /// A zero span, which includes having no pass, short-circuits to the fixed zero-minute
        /// text. Otherwise the four format strings go to ShareUtils.ToTimeString, and its result is
        /// prefixed.
        /// </summary>
        public string FreePassLimitText
        {
            get
            {
                if (FreePassSpan <= System.TimeSpan.Zero)
                    return "あと 0 分";

                string[] format = null;
                format = new string[]
                {
                    "{0} 日",
                    "{1} 時間 {2} 分",
                    "{2} 分",
                    "1 分",
                };

                return string.Format("あと {0}", ShareUtils.ToTimeString(FreePassSpan, format));
            }
        }

        /// <summary>
        /// Replaces any existing expiry with a new ShareTime built from endTime, which also makes
        /// hasFreePass true.
        /// </summary>
        public void SetEndData(System.DateTime endTime)
        {
            m_FreePassExpiration = new ShareTime(endTime);
        }

        /// <summary>
        /// True only when a pass exists and its clamped span has reached zero; with no pass it is
        /// false.
        /// </summary>
        public bool IsTimeOver()
        {
            return hasFreePass && (FreePassSpan <= System.TimeSpan.Zero);
        }
    }

    [System.Serializable]
    public class StageData
    {
        public int status;

        public int stageIndex;
        public int stageNo;
        public ELEMENT_TYPE elementType;
        public string name;
        public int battle;
        public long population;
        public bool isBoss;

        public bool isConditionTimeClear;
        public bool isConditionPopulationClear;

        public StageData(
            int status = default(int),
            int stageIndex = default(int),
            int stageNo = default(int),
            ELEMENT_TYPE elementType = ELEMENT_TYPE.FIRE,
            string name = "noname",
            int battle = default(int),
            long population = default(long),
            bool isBoss = default(bool))
        {
            this.status = status;
         
            this.stageIndex = stageIndex;
            this.stageNo = stageNo;
            this.elementType = elementType;
            this.name = name;
            this.battle = battle;
            this.population = population;
            this.isBoss = isBoss;
        }

        /// <summary>
        /// Looks the stage up in ShareQuestDB by stageNo on every access; the result is not cached.
        /// </summary>
        public StageInformation StageInformation
        {
            get { return ShareQuestDB.Instance.GetStageInfoByNo(stageNo); }
        }

        /// <summary>
        /// Copies each field, including the two clear-condition flags that the constructor does not
        /// take. The name string is shared rather than copied, which is harmless because strings
        /// are immutable.
        /// </summary>
        public StageData Clone()
        {
            return new StageData()
            {
                status = this.status,

                stageIndex = this.stageIndex,
                stageNo = this.stageNo,
                elementType = this.elementType,
                name = this.name,
                battle = this.battle,
                population = this.population,
                isBoss = this.isBoss,

                isConditionTimeClear = this.isConditionTimeClear,
                isConditionPopulationClear = this.isConditionPopulationClear,
            };
        }
    }

    // クエスト情報
    [System.Serializable]
    public class QuestInformation
    {
        [SerializeField]
        private string mName;
        [SerializeField]
        private QUEST_TYPE mQuestType;
        [SerializeField]
        private int mNoOnList;
        [SerializeField]
        private int mNoOnDB;
        [SerializeField]
        private int[] mStageNo;
        [SerializeField]
        private CLEAR_BONUS_TYPE mClearBonus;
        [SerializeField]
        private int mPreQuestNo;
        [SerializeField]
        private WORLD_TYPE mWorldType;
        [SerializeField]
        private int mMapNo;

        [SerializeField]
        private int mConditionDayOfWeek;

        public QuestInformation(
            string name_, QUEST_TYPE questType_, int noOnList_, int noOnDB_, int[] stageNo_,
            CLEAR_BONUS_TYPE clearBonus_, int preQuestNo_, WORLD_TYPE worldType_ = WORLD_TYPE.TUTORIAL, int mapNo_ = -1)
        {
            mName = name_;
            mQuestType = questType_;
            mNoOnList = noOnList_;
            mNoOnDB = noOnDB_;
            mStageNo = stageNo_;
            mClearBonus = clearBonus_;
            mPreQuestNo = preQuestNo_;
            mWorldType = worldType_;
            mMapNo = mapNo_;
        }

        public string Name
        {
            get { return mName; }
        }

        public QUEST_TYPE QuestType
        {
            get { return mQuestType; }
        }

        public int NoOnList
        {
            get { return mNoOnList; }
        }

        public int NoOnDB
        {
            get { return mNoOnDB; }
        }

        /// <summary>
        /// Reads through StageNo, so a null array counts as 0 stages instead of throwing.
        /// </summary>
        public int StageNumber
        {
            get { return StageNo.Length; }
        }

        /// <summary>
        /// Lazily replaces a null array with an empty one, so the getter never returns null. The
        /// setter may still store null, and the next read replaces it.
        /// </summary>
        public int[] StageNo
        {
            get
            {
                if (null == mStageNo)
                    mStageNo = new int[0];
                return mStageNo;
            }
            set { mStageNo = value; }
        }

        public CLEAR_BONUS_TYPE ClearBonus
        {
            get { return mClearBonus; }
        }

        public int PreQuestNo
        {
            get { return mPreQuestNo; }
        }

        public WORLD_TYPE WorldType
        {
            get { return mWorldType; }
        }

        public int MapNo
        {
            get { return mMapNo; }
            set { mMapNo = value; }
        }

        /// <summary>
        /// Holds a weekday code: 0 means no condition, and CheckConditionDayOfWeek reads values 1
        /// to 8.
        /// </summary>
        public int conditionDayOfWeek
        {
            get { return mConditionDayOfWeek; }
            set { mConditionDayOfWeek = value; }
        }

        public bool hasConditionDayOfWeek
        {
            get { return 0 != mConditionDayOfWeek; }
        }

        /// <summary>
        /// Uses its own numbering, not System.DayOfWeek's, in which Sunday is 0: 1 to 7 run Monday
        /// to Sunday, and 8 means Saturday or Sunday. So 7 with today Sunday gives true, and 8 with
        /// Saturday gives true. A value of 0, any value above 8 and a mismatch all give false, so
        /// check hasConditionDayOfWeek to tell no condition apart from not today.
        /// </summary>
        public bool CheckConditionDayOfWeek(System.DayOfWeek today)
        {
            if (0 != mConditionDayOfWeek)
            {
                switch (mConditionDayOfWeek)
                {
                case 1:	return System.DayOfWeek.Monday == today;
                case 2:	return System.DayOfWeek.Tuesday == today;
                case 3:	return System.DayOfWeek.Wednesday == today;
                case 4:	return System.DayOfWeek.Thursday == today;
                case 5:	return System.DayOfWeek.Friday == today;
                case 6:	return System.DayOfWeek.Saturday == today;
                case 7:	return System.DayOfWeek.Sunday == today;
                case 8:	return System.DayOfWeek.Saturday == today || System.DayOfWeek.Sunday == today;
                }
            }
            return false;
        }
    }

    // ステージ情報
    [System.Serializable]
    public class StageInformation
    {
        public string StageName;
        public int StageNo;
        public QUEST_TYPE QuestType;
        public int QuestNo;
        public int InitialFlag;
        public bool UseBossIcon;
        public ELEMENT_TYPE ElementType;
        public int NextStageNo;
        /// <summary>
        /// The constructor does not set this, so it stays null until it is assigned or
        /// SetOpenCondition runs.
        /// </summary>
        public OpenCondition Condition;
        public int StageDataNo;
        public int BattleCount;
        public long Population;
        public int LimitTime;
        public long LimitPopulation;
        public int TargetTime;
        public StageClearReward ClearReward;

        public StageInformation(int stageNo_, QUEST_TYPE questType_, int questNo_,
                                int initialFlag_, bool useBossIcon_, ELEMENT_TYPE elementType_,
                                string stageName_, int nextStageNo_, int stageDataNo_,
                                int battleCount_, long population_,
                                int limitTime_, long limitPopulation_,
                                int targetTime_, StageClearReward clearReward_)
        {
            StageName = stageName_;
            StageNo = stageNo_;
            QuestType = questType_;
            QuestNo = questNo_;
            InitialFlag = initialFlag_;
            UseBossIcon = useBossIcon_;
            ElementType = elementType_;
            NextStageNo = nextStageNo_;
            StageDataNo = stageDataNo_;
            BattleCount = battleCount_;
            Population = population_;
            LimitTime = limitTime_;
            LimitPopulation = limitPopulation_;
            TargetTime = targetTime_;
            ClearReward = clearReward_;
        }

        /// <summary>
        /// Each Condition accessor returns 0 when Condition is null, so callers need not check for
        /// null first.
        /// </summary>
        public int ConditionQuestPreNo
        {
            get { return Condition != null ? Condition.NormalQuestNo : 0; }
        }

        public int ConditionStagePreNo
        {
            get { return Condition != null ? Condition.ClearStageNo : 0; }
        }

        public long ConditionClearPopulation
        {
            get { return Condition != null ? Condition.ClearPopulation : 0; }
        }

        public int ConditionClearTime
        {
            get { return Condition != null ? Condition.ClearTime : 0; }
        }

        // 開放条件の差し替えに使うメソッド
        public void SetOpenCondition(OpenCondition condition)
        {
            // Turns a null argument into an all-zero condition, so Condition is never null after
            // this call.
            if (condition == null) condition = new OpenCondition(0, 0, 0, 0);
            Condition = condition;
        }
    }

    // ステージ開放条件情報
    [System.Serializable]
    public class OpenCondition
    {
        public int NormalQuestNo;
        public int ClearStageNo;
        public int ClearTime;
        public long ClearPopulation;

        public OpenCondition(int no,
                             int stageNo,
                             int clearTime,
                             long clearPopulation)
        {
            NormalQuestNo = no;
            ClearStageNo = stageNo;
            ClearTime = clearTime;
            ClearPopulation = clearPopulation;
        }
    }

    // ステージクリア報酬
    [System.Serializable]
    public class StageClearReward
    {
        [SerializeField]
        private int mRewardZeny;
        [SerializeField]
        private int mRewardSos;
        [SerializeField]
        private int mRewardPet;
        [SerializeField]
        private int mRewardVP;
        [SerializeField]
        private int mRewardMasterLevel;
        [SerializeField]
        private int mRewardCatfoodCommon;

        public StageClearReward(int zeny, int sos, int pet, int vp, int masterLevel, int catfoodCommon)
        {
            mRewardZeny = zeny;
            mRewardSos = sos;
            mRewardPet = pet;
            mRewardVP = vp;
            mRewardMasterLevel = masterLevel;
            mRewardCatfoodCommon = catfoodCommon;
        }

        public int RewardZeny
        {
            get { return mRewardZeny; }
        }

        public int RewardSos
        {
            get { return mRewardSos; }
        }

        public int RewardPet
        {
            get { return mRewardPet; }
        }

        public int RewardVP
        {
            get { return mRewardVP; }
        }

        public int RewardMasterLevel
        {
            get { return mRewardMasterLevel; }
        }

        public int RewardCatfoodCommon
        {
            get { return mRewardCatfoodCommon; }
        }
    }
}
