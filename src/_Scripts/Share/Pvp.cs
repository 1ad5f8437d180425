/*
 * Holds the PvP data records that SharePvp hands to callers: battle histories with their attack
 * and defense details, ranking season information, reward tables and ranking types with their
 * filter lists. Each record keeps Unity-serialized private fields behind properties. The fields
 * that no constructor sets keep their defaults unless filled by deserialization or by property
 * setters. PvpHistoryData turns its result enums into text through SharePvp.Instance and into
 * colors locally. PvpRankingInformation.ResetParameter resets every PvpRankingType, then restores
 * the default type's filter selection from the season's default filter id.
 */
using System;
using System.Linq;
using UnityEngine;
using evrovel.unity.linq;

namespace Share
{
	/// <summary>
	/// PVPガーディアン情報
	/// 履歴
	/// </summary>
	[Serializable]
	public class PvpHistoryData
	{
		/// <summary>
		/// Damage, ability and critical ranges for one defense line, plus a per-attack-type rate
		/// table.
		/// </summary>
		[Serializable]
		public class AttackRate
		{
			[SerializeField]
			private float m_attackDamageMin;
			[SerializeField]
			private float m_attackDamageMax;
			[SerializeField]
			private float m_attackCriticalDamageMin;
			[SerializeField]
			private float m_attackCriticalDamageMax;
			[SerializeField]
			private float m_attackAbilityMin;
			[SerializeField]
			private float m_attackAbilityMax;
			[SerializeField]
			private float m_attackCriticalProbability;
			/// <summary> 攻撃タイプ別の割合 (ATTACK_ICON_TYPE順) </summary>
			[SerializeField]
			private float[] m_typeRates = new float[7];

			/// <summary>
			/// The constructor fills only the ranges and the critical probability. m_typeRates
			/// keeps its seven zeros unless serialization replaces it or a caller writes into the
			/// array returned by typeRates.
			/// </summary>
			public AttackRate(float attackDamageMin, float attackDamageMax, float attackCriticalDamageMin, float attackCriticalDamageMax, float attackAbilityMin, float attackAbilityMax, float attackCriticalProbability)
			{
				m_attackDamageMin = attackDamageMin;
				m_attackDamageMax = attackDamageMax;
				m_attackCriticalDamageMin = attackCriticalDamageMin;
				m_attackCriticalDamageMax = attackCriticalDamageMax;
				m_attackAbilityMin = attackAbilityMin;
				m_attackAbilityMax = attackAbilityMax;
				m_attackCriticalProbability = attackCriticalProbability;
			}

			public float attackDamageMin
			{
				get
				{
					return m_attackDamageMin;
				}
			}
			public float attackDamageMax
			{
				get
				{
					return m_attackDamageMax;
				}
			}
			public float attackCriticalDamageMin
			{
				get
				{
					return m_attackCriticalDamageMin;
				}
			}
			public float attackCriticalDamageMax
			{
				get
				{
					return m_attackCriticalDamageMax;
				}
			}
			public float attackAbilityMin
			{
				get
				{
					return m_attackAbilityMin;
				}
			}
			public float attackAbilityMax
			{
				get
				{
					return m_attackAbilityMax;
				}
			}
			public float attackCriticalProbability
			{
				get
				{
					return m_attackCriticalProbability;
				}
			}
			/// <summary>
			/// Returns the stored array itself, so writes through it change this object.
			/// </summary>
			public float[] typeRates { get { return m_typeRates; } }
			/// <summary>
			/// Each named rate indexes m_typeRates by the ATTACK_ICON_TYPE value. An enum value at
			/// or beyond the array length throws IndexOutOfRangeException, for example with a
			/// deserialized array shorter than seven.
			/// </summary>
			public float sword { get { return m_typeRates[(int)ATTACK_ICON_TYPE.SWORD]; } }
			public float cavalry { get { return m_typeRates[(int)ATTACK_ICON_TYPE.CAVALRY]; } }
			public float bow { get { return m_typeRates[(int)ATTACK_ICON_TYPE.BOW]; } }
			public float gun { get { return m_typeRates[(int)ATTACK_ICON_TYPE.GUN]; } }
			public float magic { get { return m_typeRates[(int)ATTACK_ICON_TYPE.MAGIC]; } }
			public float bomb { get { return m_typeRates[(int)ATTACK_ICON_TYPE.BOMB]; } }
			public float arms { get { return m_typeRates[(int)ATTACK_ICON_TYPE.ARMS]; } }
		}

		/// <summary>
		/// One defense line of a battle: troops, optional exchanged guardian, formation and totals.
		/// </summary>
		[Serializable]
		public class DefenseData
		{
			[SerializeField]
			private TroopsData[] m_troopsData;
			[SerializeField]
			private GuardianData m_masterExchangeGuardian;
			[SerializeField]
			private int m_formationId;
			[SerializeField]
			private int m_displayRankingPoint;
			[SerializeField]
			private int m_totalAbility;
			[SerializeField]
			private int m_totalDefenseRate;
			[SerializeField]
			private AttackRate m_attackRate;
			[SerializeField]
			private int m_divisionBonusPow;
			[SerializeField]
			private int m_obliterationTime;
			[SerializeField]
			private int m_spGuardCount;

			/// <summary>
			/// divisionBonusPow, obliterationTime and spGuardCount are not constructor arguments.
			/// They stay 0 until deserialized or, for the last two, set through their setters.
			/// </summary>
			public DefenseData(TroopsData[] troopsData, GuardianData masterExchangeGuardian, int formationId, int displayRankingPoint, int totalAbility, int totalDefenseRate, AttackRate attackRate)
			{
				m_troopsData = troopsData;
				m_masterExchangeGuardian = masterExchangeGuardian;
				m_formationId = formationId;
				m_displayRankingPoint = displayRankingPoint;
				m_totalAbility = totalAbility;
				m_totalDefenseRate = totalDefenseRate;
				m_attackRate = attackRate;
			}

			public TroopsData[] troopsData
			{
				get
				{
					return m_troopsData;
				}
			}

			public GuardianData masterExchangeGuardian
			{
				get
				{
					return m_masterExchangeGuardian;
				}
			}

			public int formationId
			{
				get
				{
					return m_formationId;
				}
			}

			public int displayRankingPoint
			{
				get
				{
					return m_displayRankingPoint;
				}
			}

			public int totalAbility
			{
				get
				{
					return m_totalAbility;
				}
			}

			public int totalDefenseRate
			{
				get
				{
					return m_totalDefenseRate;
				}
			}

			public AttackRate attackRate
			{
				get
				{
					return m_attackRate;
				}
			}

			public bool isExchanged
			{
				get
				{
					// A guardian counts as exchanged only if it exists and its UniqNo is non-zero.
					// A null guardian or UniqNo 0 both give false.
					return m_masterExchangeGuardian != null && m_masterExchangeGuardian.UniqNo != 0;
				}
			}

			/// <summary> 部隊ボーナス戦力 </summary>
			public int divisionBonusPow { get { return m_divisionBonusPow; } }
			/// <summary> 全滅までの時間 (ミリ秒) </summary>
			public int obliterationTime { get { return m_obliterationTime; } set { m_obliterationTime = value; } }
			/// <summary> SPガード回数 </summary>
			public int spGuardCount { get { return m_spGuardCount; } set { m_spGuardCount = value; } }
		}

		[SerializeField]
		private PVP_TYPE m_pvpType;
		[SerializeField]
		private bool m_isRead;
		[SerializeField]
		private bool m_isWin;
		[SerializeField]
		private string m_name;
		[SerializeField]
		private PVP_DEFENSE_RESULT m_defenseResult;
		[SerializeField]
		private PVP_ATTACK_RESULT m_attackResult;
		[SerializeField]
		private int m_rankingPoint;
		/// <summary>
		/// Kept as ShareTime. The constructor wraps the DateTime and the time property converts it
		/// back on every read.
		/// </summary>
		[SerializeField]
		private ShareTime m_time;
		[SerializeField]
		private int m_totalAbilityAtDamageTime;
		[SerializeField]
		private int m_totalAbilityAtDefenseTime;
		[SerializeField]
		private int m_totalAbilityAtBaseTime;
		[SerializeField]
		private int m_baseRankingPoint;
		[SerializeField]
		private bool m_isExchangeMaster;
		[SerializeField]
		private bool m_isReverse;
		[SerializeField]
		private bool m_isFullPowerMode;
		[SerializeField]
		private int m_exchangeMasterRankingPoint;
		[SerializeField]
		private int m_useTicketNum;
		[SerializeField]
		private int m_hasTicketNum;
		[SerializeField]
		private TroopsData[] m_attackTroopsDataList;
		[SerializeField]
		private int m_attackFormationId;
		[SerializeField]
		private DefenseData[] m_defenseDataList;
		[SerializeField]
		private bool m_isBackAttack;
		[SerializeField]
		private bool m_attacking;
		[SerializeField]
		private int m_breakthroughCount;
		[SerializeField]
		private int m_attackRank;
		[SerializeField]
		private int m_defenseRank;
		[SerializeField]
		private int m_attackRanking;
		[SerializeField]
		private int m_defenseRanking;
		[SerializeField]
		private int m_battleTime;
		[SerializeField]
		private int m_destroyRate;
		[SerializeField]
		private int m_hpRate;

		/// <summary>
		/// Fields from m_isBackAttack to m_hpRate are not constructor arguments. They keep their
		/// defaults until deserialized or, where a setter exists, assigned.
		/// </summary>
		public PvpHistoryData(PVP_TYPE pvpType, bool isRead, bool isWin, string name, PVP_DEFENSE_RESULT defenseResult, PVP_ATTACK_RESULT attackResult, int rankingPoint, DateTime time, int totalAbilityAtDamageTime, int totalAbilityAtDefenseTime, int totalAbilityAtBaseTime, int baseRankingPoint, bool isExchangeMaster, bool isReverse, bool isFullPowerMode, int exchangeMasterRankingPoint, int useTicketNum, int hasTicketNum, TroopsData[] attackTroopsDataList, int attackFormationId, DefenseData[] defenseDataList)
		{
			m_pvpType = pvpType;
			m_isRead = isRead;
			m_isWin = isWin;
			m_name = name;
			m_defenseResult = defenseResult;
			m_attackResult = attackResult;
			m_rankingPoint = rankingPoint;
			m_time = new ShareTime(time);
			m_totalAbilityAtDamageTime = totalAbilityAtDamageTime;
			m_totalAbilityAtDefenseTime = totalAbilityAtDefenseTime;
			m_totalAbilityAtBaseTime = totalAbilityAtBaseTime;
			m_baseRankingPoint = baseRankingPoint;
			m_isExchangeMaster = isExchangeMaster;
			m_isReverse = isReverse;
			m_isFullPowerMode = isFullPowerMode;
			m_exchangeMasterRankingPoint = exchangeMasterRankingPoint;
			m_useTicketNum = useTicketNum;
			m_hasTicketNum = hasTicketNum;
			m_attackTroopsDataList = attackTroopsDataList;
			m_attackFormationId = attackFormationId;
			m_defenseDataList = defenseDataList;
		}

		public PVP_TYPE pvpType
		{
			get
			{
				return m_pvpType;
			}
		}
		/// <summary>
		/// isRead is the only constructor-set flag with a setter.
		/// </summary>
		public bool isRead
		{
			set
			{
				m_isRead = value;
			}
			get
			{
				return m_isRead;
			}
		}
		public bool isWin
		{
			get
			{
				return m_isWin;
			}
		}
		/// <summary>
		/// 相手名
		/// </summary>
		public string name
		{
			get
			{
				return m_name;
			}
		}
		/// <summary>
		/// 防衛側リザルト
		/// </summary>
		public PVP_DEFENSE_RESULT defenseResult
		{
			get
			{
				return m_defenseResult;
			}
		}
		/// <summary>
		/// 攻撃側リザルト
		/// </summary>
		public PVP_ATTACK_RESULT attackResult
		{
			get
			{
				return m_attackResult;
			}
		}
		/// <summary>
		/// 変動ポイント
		/// </summary>
		public int rankingPoint
		{
			get
			{
				return m_rankingPoint;
			}
		}
		/// <summary>
		///戦闘日時
		/// </summary>
		public DateTime time
		{
			get
			{
				return m_time.ToDateTime();
			}
		}
		/// <summary> 与ダメ時戦力 </summary>
		public int totalAbilityAtDamageTime
		{
			get
			{
				return m_totalAbilityAtDamageTime;
			}
		}
		/// <summary> 被ダメ時戦力 </summary>
		public int totalAbilityAtDefenseTime
		{
			get
			{
				return m_totalAbilityAtDefenseTime;
			}
		}
		/// <summary> ガーディアン交換前 戦力 </summary>
		public int totalAbilityAtBaseTime
		{
			get
			{
				return m_totalAbilityAtBaseTime;
			}
		}
		/// <summary> ガーディアン交換前 変動ポイント</summary>
		public int baseRankingPoint
		{
			get
			{
				return m_baseRankingPoint;
			}
		}
		/// <summary> ガーディアン3体交換 </summary>
		public bool isExchangeMaster
		{
			get
			{
				return m_isExchangeMaster;
			}
		}
		/// <summary> 戦力逆転 </summary>
		public bool isReverse
		{
			get
			{
				return m_isReverse;
			}
		}
		/// <summary> 全力モード </summary>
		public bool isFullPowerMode
		{
			get
			{
				return m_isFullPowerMode;
			}
		}
		/// <summary> ガーディアン交換後 変動ポイント </summary>
		public int exchangeMasterRankingPoint
		{
			get
			{
				return m_exchangeMasterRankingPoint;
			}
		}
		/// <summary> チケット使用数 </summary>
		public int useTicketNum
		{
			get
			{
				return m_useTicketNum;
			}
		}
		/// <summary> 所持チケット数 </summary>
		public int hasTicketNum
		{
			get
			{
				return m_hasTicketNum;
			}
		}
		/// <summary> 攻撃データ </summary>
		public TroopsData[] attackTroopsDataList
		{
			get
			{
				return m_attackTroopsDataList;
			}
		}
		/// <summary> 攻撃フォーメーションID </summary>
		public int attackFormationId
		{
			get
			{
				return m_attackFormationId;
			}
		}
		/// <summary> 防御データ </summary>
		public DefenseData[] defenseDataList
		{
			get
			{
				return m_defenseDataList;
			}
		}
		/// <summary> 反撃 </summary>
		public bool isBackAttack { get { return m_isBackAttack; } }
		/// <summary> 攻撃中 </summary>
		public bool attacking { get { return m_attacking; } }
		/// <summary> 突破された防衛ライン数 </summary>
		public int breakthroughCount { get { return m_breakthroughCount; } set { m_breakthroughCount = value; } }
		/// <summary> 攻撃側ランク </summary>
		public int attackRank { get { return m_attackRank; } set { m_attackRank = value; } }
		/// <summary> 防衛側ランク </summary>
		public int defenseRank { get { return m_defenseRank; } set { m_defenseRank = value; } }
		/// <summary> 攻撃側順位 </summary>
		public int attackRanking { get { return m_attackRanking; } set { m_attackRanking = value; } }
		/// <summary> 防衛側順位 </summary>
		public int defenseRanking { get { return m_defenseRanking; } set { m_defenseRanking = value; } }
		/// <summary> 戦闘時間 (ミリ秒) </summary>
		public int battleTime { get { return m_battleTime; } set { m_battleTime = value; } }
		/// <summary> 破壊率 (%) </summary>
		public int destroyRate { get { return m_destroyRate; } set { m_destroyRate = value; } }
		/// <summary> 残りHP率 (%) </summary>
		public int hpRate { get { return m_hpRate; } set { m_hpRate = value; } }
		/// <summary>
		/// Picks which enum to describe from pvpType and the requested side. With pvpType DEFENSE
		/// and isAttackResult true it reads defenseResult. With any other type it reads
		/// attackResult, and the choice swaps when isAttackResult is false. The text itself comes
		/// from SharePvp's ToString overloads.
		/// </summary>
		public string GetResultString(bool isAttackResult)
		{
			if (isAttackResult)
			{
				if (pvpType == PVP_TYPE.DEFENSE)
				{
					return SharePvp.Instance.ToString(defenseResult);
				}
				else
				{
					return SharePvp.Instance.ToString(attackResult);
				}
			}
			else
			{
				if (pvpType == PVP_TYPE.DEFENSE)
				{
					return SharePvp.Instance.ToString(attackResult);
				}
				else
				{
					return SharePvp.Instance.ToString(defenseResult);
				}
			}
		}

		public Color32 GetResultColor(bool isAttackResult)
		{
			// Uses the same enum selection as GetResultString, then switches on the enum's integer
			// value.
			switch ((isAttackResult) ? ((pvpType == PVP_TYPE.DEFENSE) ? ((int)defenseResult) : ((int)attackResult)) : ((pvpType == PVP_TYPE.DEFENSE) ? ((int)attackResult) : ((int)defenseResult)))
			{
			// Values 1 to 6 each map to a distinct opaque color.
			case 1:
				return new Color32(255, 0, 0, 255);
			case 2:
				return new Color32(255, 128, 0, 255);
			case 3:
				return new Color32(255, 255, 0, 255);
			case 4:
				return new Color32(128, 255, 0, 255);
			case 5:
				return new Color32(0, 224, 255, 255);
			case 6:
				return new Color32(255, 128, 255, 255);
			// Any other value, including 0, gets the same color as value 1.
			default:
				return new Color32(255, 0, 0, 255);
			}
		}
	}

	/// <summary>
	/// PVPランキング情報
	/// </summary>
	[Serializable]
	public class PvpRankingInformation
	{
		/// <summary>
		/// Season-level ranking state. The stored ranking types also carry the UI selection that
		/// ResetParameter restores.
		/// </summary>
		[SerializeField]
		private int m_seasonId;
		[SerializeField]
		private bool m_isActive;
		[SerializeField]
		private ShareTime m_rankingStartTime;
		[SerializeField]
		private ShareTime m_rankingEndTime;
		[SerializeField]
		private int m_dailyApLimit;
		[SerializeField]
		private string m_dailyApLimitResetSerializedTime;
		[SerializeField]
		private int m_attackPickUpId;
		[SerializeField]
		private PvpRewardInformation m_rewardInformation;
		[SerializeField]
		private PvpRankingType[] m_rankingType;
		[SerializeField]
		private int m_rankingPoint;
		[SerializeField]
		private int m_flagRate;
		[SerializeField]
		private int m_defaultFilterId;
		[SerializeField]
		private string m_lastResultUrl;
		[SerializeField]
		private int m_rank;

		/// <summary>
		/// rankingType is normalised to an empty array when null, so later loops over it do not
		/// need a null check. lastResultUrl and rank are not set here; they start as null and 0
		/// until assigned through their setters.
		/// </summary>
		public PvpRankingInformation(int seasonId, bool isActive, DateTime rankingStartTime, DateTime rankingEndTime, int dailyApLimit, string dailyApLimitResetSerializedTime,
			PvpRewardInformation rewardInformation, PvpRankingType[] rankingType, int rankingPoint, int attackPickUpId, int flagRate = -1, int dailyApLimitRate = -1, int defaultFilterId = -1, int useStaminaNum = -1)
		{
			m_attackPickUpId = attackPickUpId;
			m_seasonId = seasonId;
			m_isActive = isActive;
			m_rankingStartTime = new ShareTime(rankingStartTime);
			m_rankingEndTime = new ShareTime(rankingEndTime);
			m_dailyApLimit = dailyApLimit;
			m_dailyApLimitResetSerializedTime = dailyApLimitResetSerializedTime;
			m_rewardInformation = rewardInformation;
			if (rankingType == null)
			{
				rankingType = new PvpRankingType[0];
			}
			m_rankingType = rankingType;
			m_rankingPoint = rankingPoint;
			// flagRate is also the rankingTypeId that GetDefaultRankingType and
			// GetDefaultRankingTypeIndex search for.
			this.m_flagRate = flagRate;
			m_defaultFilterId = defaultFilterId;
		}

		/// <summary>
		///シーズンID
		/// </summary>
		public int seasonId
		{
			get
			{
				return m_seasonId;
			}
		}
		/// <summary>
		/// 開催中フラグ
		/// </summary>
		public bool isActive
		{
			get
			{
				return m_isActive;
			}
		}
		/// <summary>
		/// ランキング開始時間
		/// </summary>
		public DateTime rankingStartTime
		{
			get
			{
				return m_rankingStartTime.ToDateTime();
			}
		}
		/// <summary>
		/// ランキング終了時間
		/// </summary>
		public DateTime rankingEndTime
		{
			get
			{
				return m_rankingEndTime.ToDateTime();
			}
		}
		/// <summary>
		/// 一日AP回復制限
		/// </summary>
		public int dailyApLimit
		{
			get
			{
				return m_dailyApLimit;
			}
		}
		/// <summary>
		/// 一日AP回復制限リセット時間
		/// </summary>
		public string dailyApLimitResetSerializedTime
		{
			get
			{
				return m_dailyApLimitResetSerializedTime;
			}
		}
		public int attackPickUpId
		{
			get
			{
				return m_attackPickUpId;
			}
		}
		/// <summary>
		/// 報酬情報
		/// </summary>
		public PvpRewardInformation rewardInformation
		{
			get
			{
				return m_rewardInformation;
			}
		}
		/// <summary>
		/// ランキング表示種別
		/// </summary>
		public PvpRankingType[] rankingType
		{
			get
			{
				return m_rankingType;
			}
		}
		/// <summary>
		/// 現在のポイント
		/// </summary>
		public int rankingPoint
		{
			get
			{
				return m_rankingPoint;
			}
			set
			{
				m_rankingPoint = value;
			}
		}
		/// <summary>
		/// 倍率
		/// </summary>
		public int flagRate
		{
			get
			{
				return m_flagRate;
			}
		}
		/// <summary>
		/// デフォルトフィルタ
		/// </summary>
		public int defaultFilterId
		{
			get
			{
				return m_defaultFilterId;
			}
		}

		/// <summary>
		/// 前回のランキング結果URL
		/// </summary>
		public string lastResultUrl
		{
			get
			{
				return m_lastResultUrl;
			}
			set
			{
				m_lastResultUrl = value;
			}
		}
		/// <summary>
		/// 自分の順位（未参加時：0）
		/// </summary>
		public int rank
		{
			get
			{
				return m_rank;
			}
			set
			{
				m_rank = value;
			}
		}

		/// <summary>
		/// 再取得を想定し状態リセット
		/// </summary>
		public void ResetParameter()
		{
			// An inactive season leaves all selection and scroll state untouched.
			if (m_isActive == false)
			{
				return;
			}

			// Every type is reset first, so the default type's filter choice below is not
			// overwritten by its own reset.
			for (int i = 0; i < m_rankingType.Length; i++)
			{
				m_rankingType[i].ResetParameter();
			}

			// ガーディアンを選択している場合デフォルトを変更する
			PvpRankingType rankingType = GetDefaultRankingType();
			rankingType.SetDefaultFilter();
			int filterIndex = kgLinq.kgIndexOf(rankingType.filters, (a) => a.filterId == m_defaultFilterId);
			if (filterIndex < 0)
			{
				filterIndex = 0;
			}
			rankingType.selectedFilterIndex = filterIndex;
		}

		/// <summary>
		/// デフォルトのランキング種別を取得
		/// </summary>
		public PvpRankingType GetDefaultRankingType()
		{
			// Returns null for an inactive season. Otherwise it returns the first type whose id
			// equals flagRate, or element 0 when none matches. Element 0 requires at least one
			// ranking type.
			if (m_isActive == false)
			{
				return null;
			}

			PvpRankingType rankingType = m_rankingType.FirstOrDefault((a) => a.rankingTypeId == m_flagRate);
			if (rankingType == null)
			{
				rankingType = m_rankingType[0];
			}
			return rankingType;
		}

		/// <summary>
		/// デフォルトのランキング種別のインデックスを取得
		/// </summary>
		public int GetDefaultRankingTypeIndex()
		{
			// Unlike GetDefaultRankingType, this does not check isActive. It returns -1 instead of
			// falling back to 0 when no type id equals flagRate.
			return kgLinq.kgIndexOf(m_rankingType, (a) => a.rankingTypeId == m_flagRate);
		}
	}

	/// <summary>
	/// PVP報酬情報
	/// </summary>
	[Serializable]
	public class PvpRewardInformation
	{
		[SerializeField]
		private string m_pvpReward;
		[SerializeField]
		private PvpRewardData[] m_pvpRewardData;

		/// <summary>
		/// Both values are stored as passed. A null pvpRewardData stays null.
		/// </summary>
		public PvpRewardInformation(string pvpReward, PvpRewardData[] pvpRewardData)
		{
			m_pvpReward = pvpReward;
			m_pvpRewardData = pvpRewardData;
		}

		/// <summary>
		/// ドロップ箇所有無
		/// </summary>
		public string pvpReward
		{
			get
			{
				return m_pvpReward;
			}
		}
		/// <summary>
		/// 報酬配布時間データ
		/// </summary>
		public PvpRewardData[] pvpRewardData
		{
			get
			{
				return m_pvpRewardData;
			}
		}
	}

	[Serializable]
	public class PvpRewardData
	{
		public const int REWARD_COUNT = 6;
		[SerializeField]
		private int m_dropTime;
		[SerializeField]
		private PvpRewardItem[] m_pvpRewardItem;

		/// <summary>
		/// The dropTimeData argument becomes the item array returned by pvpRewardItem.
		/// </summary>
		public PvpRewardData(int dropTime, PvpRewardItem[] dropTimeData)
		{
			m_dropTime = dropTime;
			m_pvpRewardItem = dropTimeData;
		}

		/// <summary>
		/// 時間
		/// </summary>
		public int dropTime
		{
			get
			{
				return m_dropTime;
			}
		}
		/// <summary>
		/// 報酬アイテムデータ
		/// </summary>
		public PvpRewardItem[] pvpRewardItem
		{
			get
			{
				return m_pvpRewardItem;
			}
		}
	}

	[Serializable]
	public class PvpRewardItem
	{
		[SerializeField]
		private PVP_REWARD_TYPE m_reqType;
		[SerializeField]
		private int m_dataId;
		[SerializeField]
		private int m_value;
		[SerializeField]
		private int m_order;
		[SerializeField]
		private int m_crystalLv;

		/// <summary>
		/// crystalLv is not a constructor argument. It starts at 0 until set through its setter or
		/// deserialized.
		/// </summary>
		public PvpRewardItem(PVP_REWARD_TYPE reqType, int dataId, int value, int order)
		{
			m_reqType = reqType;
			m_dataId = dataId;
			m_value = value;
			m_order = order;
		}

		/// <summary>
		/// リワードタイプ
		/// </summary>
		public PVP_REWARD_TYPE rewardType
		{
			get
			{
				return m_reqType;
			}
		}
		/// <summary>
		/// リワードデータID
		/// </summary>
		public int dataId
		{
			get
			{
				return m_dataId;
			}
		}
		/// <summary>
		/// リワード表示用数量
		/// </summary>
		public int value
		{
			get
			{
				return m_value;
			}
		}
		public int order
		{
			get
			{
				return m_order;
			}
		}
		/// <summary>
		/// 結晶レベル
		/// </summary>
		public int crystalLv
		{
			get
			{
				return m_crystalLv;
			}
			set
			{
				m_crystalLv = value;
			}
		}
	}

	/// <summary>
	/// PVPランキング
	/// </summary>
	[Serializable]
	public class PvpRankingType
	{
		public const int COLLECTION_COUNT = 3;

		[SerializeField]
		private int m_rankingTypeId;
		[SerializeField]
		private string m_rankingTypeName;
		[SerializeField]
		private int m_initialFilterType;
		[SerializeField]
		private PvpRankingFilter[] m_filters;
		[SerializeField]
		private PvpFilter[] m_characterFilters;
		[SerializeField]
		private PvpFilter[] m_elementFilters;
		[SerializeField]
		private PvpFilter[] m_skillTypeFilters;
		/// <summary>
		/// A value of -1 means no default filter category. GetFilters returns null for it, so the
		/// default-selection steps leave the filter indices unchanged.
		/// </summary>
		[SerializeField]
		private int m_defaultFilterCategory = -1;
		[SerializeField]
		private int m_defaultFilterId = -1;

		/// <summary>
		/// UI selection and scroll state. These fields lack SerializeField, so Unity does not
		/// serialize them, and they start at zero on every new instance.
		/// </summary>
		private int m_selectedFilterIndex = 0;
		private int m_selectedCharacterFilterIndex = 0;
		private int m_selectedElementFilterIndex = 0;
		private int m_selectedSkillTypeFilterIndex = 0;
		private float m_scrollValue = 0.0f;
		private float m_characterFilterScrollValue = 0.0f;
		private float m_elementFilterScrollValue = 0.0f;
		private float m_skillTypeFilterScrollValue = 0.0f;

		public PvpRankingType(int rankingTypeId, string rankingTypeName, int initialFilterType,
			PvpRankingFilter[] filters, PvpFilter[] characterFilters, PvpFilter[] elementFilters, PvpFilter[] skillTypeFilters,
			int defaultFilterCategory = -1, int defaultFilterId = -1)
		{
			m_rankingTypeId = rankingTypeId;
			m_rankingTypeName = rankingTypeName;
			m_initialFilterType = initialFilterType;
			// Null filter arrays become empty arrays, so the index lookups and the filter getters
			// never return a null array.
			if (filters == null)
			{
				filters = new PvpRankingFilter[0];
			}
			m_filters = filters;
			if (characterFilters == null)
			{
				characterFilters = new PvpFilter[0];
			}
			if (elementFilters == null)
			{
				elementFilters = new PvpFilter[0];
			}
			if (skillTypeFilters == null)
			{
				skillTypeFilters = new PvpFilter[0];
			}
			m_characterFilters = characterFilters;
			m_elementFilters = elementFilters;
			m_skillTypeFilters = skillTypeFilters;
			m_defaultFilterCategory = defaultFilterCategory;
			m_defaultFilterId = defaultFilterId;
		}

		/// <summary>
		/// ランキング種別
		/// </summary>
		public int rankingTypeId
		{
			get
			{
				return m_rankingTypeId;
			}
		}
		/// <summary>
		/// ランキング種別名
		/// </summary>
		public string rankingTypeName
		{
			get
			{
				return m_rankingTypeName;
			}
		}
		/// <summary>
		/// 初期表示検索
		/// </summary>
		public int initialFilterType
		{
			get
			{
				return m_initialFilterType;
			}
		}
		/// <summary>
		/// ランキング絞込み情報
		/// </summary>
		public PvpRankingFilter[] filters
		{
			get
			{
				return m_filters;
			}
		}
		/// <summary>
		///  キャラフィルター
		/// </summary>
		public PvpFilter[] characterFilters
		{
			get
			{
				return m_characterFilters;
			}
		}
		/// <summary>
		///  属性フィルター
		/// </summary>
		public PvpFilter[] elementFilters
		{
			get
			{
				return m_elementFilters;
			}
		}
		/// <summary>
		///  種類フィルター
		/// </summary>
		public PvpFilter[] skillTypeFilters
		{
			get
			{
				return m_skillTypeFilters;
			}
		}
		/// <summary>
		/// 選択した状態
		/// </summary>
		public int selectedFilterIndex
		{
			set
			{
				m_selectedFilterIndex = value;
			}
			get
			{
				return m_selectedFilterIndex;
			}
		}
		/// <summary>
		/// ガーディアンデフォルト選択カテゴリ
		/// </summary>
		public int defaultFilterCategory
		{
			get
			{
				return m_defaultFilterCategory;
			}
		}
		/// <summary>
		/// ガーディアンデフォルト選択ID
		/// </summary>
		public int defaultFilterId
		{
			get
			{
				return m_defaultFilterId;
			}
		}
		/// <summary>
		/// 選択したキャラフィルターの状態
		/// </summary>
		public int selectedCharacterFilterIndex
		{
			set
			{
				m_selectedCharacterFilterIndex = value;
			}
			get
			{
				return m_selectedCharacterFilterIndex;
			}
		}
		/// <summary>
		/// 選択した属性フィルターの状態
		/// </summary>
		public int selectedElementFilterIndex
		{
			set
			{
				m_selectedElementFilterIndex = value;
			}
			get
			{
				return m_selectedElementFilterIndex;
			}
		}
		/// <summary>
		/// 選択した種類フィルターの状態
		/// </summary>
		public int selectedSkillTypeFilterIndex
		{
			set
			{
				m_selectedSkillTypeFilterIndex = value;
			}
			get
			{
				return m_selectedSkillTypeFilterIndex;
			}
		}
		/// <summary>
		/// スクロール位置
		/// </summary>
		public float scrollValue
		{
			set
			{
				m_scrollValue = value;
			}
			get
			{
				return m_scrollValue;
			}
		}

		/// <summary>
		/// 選択したキャラフィルターのスクロール位置
		/// </summary>
		public float characterFilterScrollValue
		{
			set
			{
				m_characterFilterScrollValue = value;
			}
			get
			{
				return m_characterFilterScrollValue;
			}
		}
		/// <summary>
		/// 選択した属性フィルターのスクロール位置
		/// </summary>
		public float elementFilterScrollValue
		{
			set
			{
				m_elementFilterScrollValue = value;
			}
			get
			{
				return m_elementFilterScrollValue;
			}
		}
		/// <summary>
		/// 選択した種類フィルターのスクロール位置
		/// </summary>
		public float skillTypeFilterScrollValue
		{
			set
			{
				m_skillTypeFilterScrollValue = value;
			}
			get
			{
				return m_skillTypeFilterScrollValue;
			}
		}

		/// <summary>
		/// 再取得を想定し状態リセット
		/// </summary>
		public void ResetParameter()
		{
			this.m_selectedFilterIndex = 0;
			// Categories 1, 2 and 3 are the character, element and skill-type filters, matching
			// GetFilters. Only the category equal to m_defaultFilterCategory gets a looked-up
			// index; the other two reset to 0.
			this.m_selectedCharacterFilterIndex = (m_defaultFilterCategory == 1) ? GetFilterIndex(1, m_defaultFilterId) : 0;
			this.m_selectedElementFilterIndex = (m_defaultFilterCategory == 2) ? GetFilterIndex(2, m_defaultFilterId) : 0;
			this.m_selectedSkillTypeFilterIndex = (m_defaultFilterCategory == 3) ? GetFilterIndex(3, m_defaultFilterId) : 0;
			this.m_scrollValue = 0.0f;
			this.m_characterFilterScrollValue = 0.0f;
			this.m_elementFilterScrollValue = 0.0f;
			this.m_skillTypeFilterScrollValue = 0.0f;
		}

		/// <summary>
		/// デフォルトカテゴリからそのカテゴリのフィルター配列を取得
		/// </summary>
		public PvpFilter[] GetFilters(int type)
		{
			// Maps category codes 1 to 3 to their filter arrays. Any other code, including the -1
			// default, yields null.
			switch (type)
			{
				case 1:
					return this.characterFilters;
				case 2:
					return this.elementFilters;
				case 3:
					return this.skillTypeFilters;
			}
			return null;
		}

		/// <summary>
		/// フィルターとフィルタータイプからデフォルトのインデックスを取得
		/// </summary>
		public PvpFilter GetFilter(int filterType, int defaultIndex)
		{
			PvpFilter[] filters = GetFilters(filterType);
			// Returns null rather than throwing when the category is unknown or the index is at or
			// past the end.
			if(filters == null || filters.Length <= defaultIndex)
			{
				return null;
			}
			return filters[defaultIndex];
		}

		/// <summary>
		/// フィルター種別とフィルターIdからスクロールのインデックスを取得
		/// </summary>
		public int GetFilterIndex(int filterType, int filterId)
		{
			// The lookup uses the stored m_defaultFilterCategory and m_defaultFilterId. It returns
			// 0 when that category has no array or no filter carries the id.
			PvpFilter[] filters = GetFilters(m_defaultFilterCategory);
			if(filters == null)
			{
				return 0;
			}
			int index = kgLinq.kgIndexOf(filters, a => a.filterId == m_defaultFilterId);
			if(index < 0)
			{
				index = 0;
			}
			return index;
		}

		/// <summary> 指定されたフィルターの選択状態を返す</summary>
		public int GetSelectedFilterIndex(int filterType)
		{
			// Categories 1 to 3 return their stored index. Any other code returns -1.
			switch (filterType)
			{
				case 1:
					return selectedCharacterFilterIndex;
				case 2:
					return selectedElementFilterIndex;
				case 3:
					return selectedSkillTypeFilterIndex;
			}
			//ここには来ないはず
			return -1;
		}

		/// <summary>
		/// 初期表示設定
		/// </summary>
		public void SetDefaultFilter()
		{
			// With m_defaultFilterCategory at -1, SetSelectedFilterIndex matches no case and
			// nothing changes.
			int index = GetFilterIndex(m_defaultFilterCategory, m_defaultFilterId);
			SetSelectedFilterIndex(m_defaultFilterCategory, index);
		}

		/// <summary>
		/// 引数のフィルター設定
		/// </summary>
		public void SetSelectedFilterIndex(int filterType, int index)
		{
			// Unknown category codes are ignored without error.
			switch (filterType)
			{
				case 1:
					selectedCharacterFilterIndex = index;
					break;
				case 2:
					selectedElementFilterIndex = index;
					break;
				case 3:
					selectedSkillTypeFilterIndex = index;
					break;
			}
		}

		/// <summary> 指定されたフィルターのスクロール位置を返す</summary>
		public float GetFilterScrollValue(int filterType)
		{
			// Categories 1 to 3 return their stored scroll value. Any other code returns -1.0f,
			// which is outside the range that ResetParameter writes.
			switch (filterType)
			{
				case 1:
					return characterFilterScrollValue;
				case 2:
					return elementFilterScrollValue;
				case 3:
					return skillTypeFilterScrollValue;
			}
			//ここには来ないはず
			return -1.0f;
		}

		/// <summary>
		/// 引数のフィルター設定
		/// </summary>
		public void SetFilterScrollValue(int filterType, float value)
		{
			// Unknown category codes leave every scroll value unchanged.
			switch (filterType)
			{
				case 1:
					characterFilterScrollValue = value;
					break;
				case 2:
					elementFilterScrollValue = value;
					break;
				case 3:
					skillTypeFilterScrollValue = value;
					break;
			}
		}
	}
}
