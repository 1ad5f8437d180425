/*
 * Holds one bonus brought by an NPC. Each constructor fills the fields of one NPC type (normal,
 * fairy or peddler) and leaves the rest at their defaults. StartBonusEffect marks the bonus as
 * running and moves Period to the effect's end. Value1 and Value2 are shared slots whose meaning
 * depends on the bonus, and MagRate and CutOffTime read them.
 */
using System;

namespace Share
{
    /// <summary>
    /// ボーナスNPC（住人、妖精、行商人）が持ってくるボーナスの情報
    /// </summary>
    public class BonusNpcData
    {
        public BONUS_NPC_TYPE bonusType;     // ボーナスNPCの種類
        /// <summary>
        /// Set only by the status constructor and StartBonusEffect; otherwise it stays at the
        /// enum's default.
        /// </summary>
        public BONUS_STATUS BonusStatus;     // 受け取り状態
        public BONUS_TYPE KindOfBonus;       // ボーナスの種類（住人）
        public int Value1;                   // ゴールド、ジュエル、短縮時間
        public double Value2;                // 生産グレード率
        public DateTime Period;              // 終わる時刻（効果中は効果の終わる時刻）
        /// <summary>
        /// No constructor sets these two flags, so they start false.
        /// </summary>
        public bool IsSet;                   // 現れているか
        public bool IsShowInfo;              // 効果の情報を出すか

        // 行商人
        public int paramItemNo;              // 素材の番号
        public int num;                      // 個数
        public int jewel;                    // 値段（ジュエル）

        /// <summary>
        /// 生産グレード率
        /// </summary>
        public double MagRate
        {
            get { return Value2; }
        }

        /// <summary>
        /// 研究所の短縮時間
        /// </summary>
        public int CutOffTime
        {
            get { return Value1; }
        }

        /// <summary>
        /// 住人のボーナス（ゴールド、研究所時間短縮）
        /// </summary>
        public BonusNpcData(BONUS_TYPE kindOfBonus, int value1, double value2, DateTime startTime, DateTime period)
        {
            bonusType = BONUS_NPC_TYPE.NORMAL;
            KindOfBonus = kindOfBonus;
            Value1 = value1;
            Value2 = value2;
            // Until StartBonusEffect is called, Period is the end given at creation.
            Period = period;
        }

        /// <summary>
        /// 住人のボーナス（生産グレード率アップ）
        /// </summary>
        public BonusNpcData(BONUS_STATUS status, BONUS_TYPE kindOfBonus, double rate, DateTime startTime, DateTime period)
            : this(kindOfBonus, 0, rate, startTime, period)
        {
            // Set after the chained constructor, which fixes the type as NORMAL and Value1 as 0;
            // for example, a rate of 1.5 ends up in Value2 and MagRate.
            BonusStatus = status;
        }

        /// <summary>
        /// 妖精のボーナス（ジュエル）
        /// </summary>
        public BonusNpcData(int jewelValue, DateTime startTime, DateTime period)
        {
            bonusType = BONUS_NPC_TYPE.FAIRY;
            // KindOfBonus keeps its default for a fairy bonus.
            Value1 = jewelValue;
            Period = period;
        }

        /// <summary>
        /// 行商人の品（素材をジュエルで売る）
        /// </summary>
        public BonusNpcData(int itemNo, int itemNum, int price, DateTime startTime, DateTime period)
        {
            // Value1 and Value2 stay 0, so MagRate and CutOffTime read 0 for a peddler's item.
            bonusType = BONUS_NPC_TYPE.PEDDLER;
            paramItemNo = itemNo;
            num = itemNum;
            jewel = price;
            Period = period;
        }

        /// <summary>
        /// ボーナスの効果を始める
        /// </summary>
        /// <param name="endDate">効果の終わる時刻</param>
        public void StartBonusEffect(DateTime endDate)
        {
            BonusStatus = BONUS_STATUS.DOING;
            // Period now holds the effect's end and replaces the end given at construction.
            Period = endDate;
        }
    }
}
