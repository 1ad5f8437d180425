using UnityEngine;
using System;
using System.Linq;

namespace Share
{
	/// <summary>
	/// 兵士パラメータ
	/// </summary>
	[Serializable]
	public class TroopsInformation
	{	
		/// <summary>
		/// TroopsData
		/// Troopsを使いたいときはこれを使う
		/// </summary>
		[SerializeField]
		private TroopsData	m_trpData;
		
		/// <summary>
		/// TroopsParamaeter
		/// </summary>
		[SerializeField]
		private TroopsParameterInformation		m_paramInfo;
			
		/// <summary>
		/// TroopsDetailParamaeter
		/// </summary>
		[SerializeField]
		private TroopsDetailParameterInformation		m_detailInfo;	
		
		/// <summary>
		/// 獲得順序
		/// </summary>
		public int AcquisitionOrder;
		
		/// <summary>
		/// Both parameter objects are created up front, so the skill getters can read m_detailInfo.
		/// This holds unless DetailInfo is later set to null.
		/// </summary>
		public TroopsInformation()
		{
			m_paramInfo = new TroopsParameterInformation();
			m_detailInfo = new TroopsDetailParameterInformation();
		}
		
		/// <summary>
		/// TroopsData
		/// Troopsを使いたいときはこれを使う
		/// </summary>
		public TroopsData TroopsData	{
			get { return m_trpData;		}
			set { m_trpData = value;	}
			}
		
		/// <summary>
		/// 兵士の各種パラメータ
		/// </summary>
		public TroopsParameterInformation ParamInfo	{
			get { return m_paramInfo;		}
			private set { m_paramInfo = value;	}
			}
		
		
		/// <summary>
		/// 兵士の詳細パラメータ
		/// </summary>
		public TroopsDetailParameterInformation DetailInfo	{
			get { return m_detailInfo;		}
			
			set { m_detailInfo = value;		}
		}

		/// <summary>
		/// 必殺技No
		/// </summary>
		public int SpecialAttackNo {
			get	{	return m_detailInfo.SpecialAttackNo;				}
		}
		
		/// <summary>
		/// 攻撃スキルNo
		/// </summary>
		public int OffenseSkillNo {
			get	{	return m_detailInfo.OffenseSkillNo;				}
		}
		
		/// <summary>
		/// 防御スキルNo
		/// </summary>
		public int DefenseSkillNo {
			get	{	return m_detailInfo.DefenseSkillNo;				}
		}
		
		/// <summary>
		/// 必殺技
		/// </summary>
		public SpecialAttackParameterInfomation SpecialAttack {
			get	{
				// Looked up in the skill DB on every read and not cached.
				return ShareSkillDB.Instance.GetSpecialParamInfoByNo(m_detailInfo.SpecialAttackNo);	
				}
			set{
				// The setters store only the number. A null value throws.
				m_detailInfo.SpecialAttackNo = value.No;					
			}
		}
		
		/// <summary>
		/// 攻撃スキル
		/// </summary>
		public OffenseSkillParameterInfomation OffenseSkill {
 			get {
				return ShareSkillDB.Instance.GetOffenseParamInfoByNo(m_detailInfo.OffenseSkillNo);	
				}
			set {
				// This setter reads OffenseSkillNo, while the other two read No.
				m_detailInfo.OffenseSkillNo = value.OffenseSkillNo;					
				}
			}
		
		/// <summary>
		/// 守備スキル
		/// </summary>
		public DefenseSkillParameterInfomation DefenseSkill {
			get	{
				return ShareSkillDB.Instance.GetDefenseParamInfoByNo(m_detailInfo.DefenseSkillNo);	
				}
			set	{
				m_detailInfo.DefenseSkillNo = value.No;					
				}
			}
		
		/// <summary>
		/// この兵士の進化に必要な素材
		/// </summary>
		public ItemMaterialParameterInformation[] GetEvolutionMaterials()
		{
			int[] evolutionMaterialNos = m_detailInfo.EvolutionMaterialNo;
			// Null or empty gives an empty array, never null.
			if ( evolutionMaterialNos == null || evolutionMaterialNos.Length == 0 )
			{
				return new ItemMaterialParameterInformation[0];	
			}
			ShareItemDB itemDB = ShareItemDB.Instance;
			// The numbers are sorted ascending before lookup and duplicates are kept. Example:
			// [30,10,20] yields materials 10, 20, 30. Numbers with no DB entry are dropped, so the
			// result can be shorter than the input.
			return 
				(from materialNo in evolutionMaterialNos
				 orderby materialNo
				 select materialNo).Select(x=>itemDB.GetEvolutionMaterialInfoByNo(x)).Where(x=>x != null).ToArray();
		}

		/// <summary>
		/// 必殺技が同じか
		/// </summary>
		public bool IsSameSpecialAttack( TroopsInformation trpInfo )
		{
			// 0 means no special attack. It never matches, even if the other troop also has 0.
			if ( 0 == SpecialAttackNo )
			{
				return false;
			}
			
			if ( SpecialAttackNo == trpInfo.SpecialAttackNo )
			{
				return true;
			}
			
			// Different numbers still match when both attacks share a non-zero SpecialType. A
			// missing attack counts as type 0.
			int specialType =  SpecialAttack != null ? SpecialAttack.SpecialType : 0;
			if ( specialType == 0 )
			{
				return false;
			}
			
			int specialType2 = trpInfo.SpecialAttack != null ? trpInfo.SpecialAttack.SpecialType : 0;
			
			return specialType == specialType2;
		}
		
	}
	
	/// <summary>
	/// 兵士の各種パラメータデータ
	/// 
	/// -------------------------------
	/// テーブルデータと一致した型
	/// 数値データを下記の型で保存
	/// int
	/// float
	/// string
	/// -------------------------------
	/// </summary>
	[Serializable]
	public class TroopsParameterInformation
	{
		/// <summary>
		/// 兵ID
		/// - 兵固有のID
		/// - 翻訳テーブルのKEY名として利用もする
		/// </summary>
		[SerializeField]
		private	int				m_no;
		
		/// <summary>
		/// レベル１兵士ID
		/// </summary>
		[SerializeField]
		private	int				m_level1No = 0;
		
		/// <summary>
		/// レア度
		/// </summary>
		[SerializeField]
		private	RARITY			m_rarity;
		
		/// <summary>
		/// 出撃ゲージ
		/// </summary>
		[SerializeField]
		private	int				m_sortieGauge;
		
		/// <summary>
		/// 兵役
		/// </summary>
		[SerializeField]
		private	int				m_populationLost;
		
		/// <summary>
		/// 軍隊の攻撃力
		/// </summary>
		[SerializeField]
		private	int				m_attackForMaster;
		
		/// <summary>
		/// 攻撃力
		/// </summary>
		[SerializeField]
		private	int				m_attack;
		
		/// <summary>
		/// 属性
		/// </summary>
		[SerializeField]
		private	ELEMENT_TYPE	m_elementType;
		
		/// <summary>
		/// 攻撃タイプ
		/// </summary>
		[SerializeField]
		private	ATTACK_ICON_TYPE	m_attackIconType;
		
		/// <summary>
		/// 兵士分類
		/// </summary>
		[SerializeField]
		private	UNIT_TYPE		m_unitType;
		
		/// <summary>
		/// 指揮官ポイント
		/// </summary>
		[SerializeField]
		private	int				m_leaderPoint;
		
		/// <summary>
		/// 最大レベル
		/// </summary>
		[SerializeField]
		private	int				m_levelMax;
		
		/// <summary>
		/// この兵士のレベル一覧はどのテーブルにあるか
		/// 兵士ごとに、 1 - 50 、21 - 80、 などの範囲をもつため、このやり方が最適
		/// </summary>
		[SerializeField]
		private LEVEL_TYPE	m_levelType;
		
		/// <summary>
		/// リミットブレイク回数
		/// </summary>
		[SerializeField]
		private	int				m_limitExceedCountMax;
		
		/// <summary>
		/// タッチ領域番号
		/// </summary>
		[SerializeField]
		private	int				m_assistRegionNo;


		public TroopsParameterInformation()
		{
		}
		/// <summary>
		/// 兵ID
		/// - 兵固有のID
		/// - 翻訳テーブルのKEY名として利用もする
		/// </summary>
		public int	No	{
			get	{	return m_no;				}
			set	{	m_no = value;				}
		}
		
		/// <summary>
		/// レベル１兵士ids
		/// </summary>
		public int Level1No	{
			get	{
					int level1No;
					// 0 means this troop is itself the level-1 form, so its own No is used.
					if ( m_level1No != 0 )
					{
						level1No = m_level1No;
					}
					else
					{
						level1No = No;
					}
					
					return level1No;
				}
			set	{	m_level1No = value;				}
			}
		/// <summary>
		/// ? レア度
		/// </summary>
		public RARITY	Rarity	{
			get	{	return m_rarity;			}
			set	{	m_rarity = value;			}
		}
		/// <summary>
		/// ? 出撃コスト
		/// </summary>
		public int	SortieGauge	{
			get	{	return m_sortieGauge;		}
			set	{	m_sortieGauge = value;		}
		}
		/// <summary>
		/// ? 人口消費
		/// </summary>
		public int	PopulationLost	{
			get	{	return m_populationLost;	}
			set	{	m_populationLost = value;	}
		}
		/// <summary>
		/// ? 軍隊の攻撃力
		/// </summary>
		public int	AttackForMaster	{
			// The getters are private. Attack values are read only through GetAttackWithLevel.
			private get	{	return m_attackForMaster;	}
			set	{	m_attackForMaster = value;	}
		}
		/// <summary>
		/// ? 攻撃力
		/// </summary>
		public int	Attack	{
			private get	{	return m_attack;			}
			set	{	m_attack = value;			}
		}
		
		/// <summary>
		/// ? 属性
		/// </summary>
		public ELEMENT_TYPE Element	{
			get	{	return m_elementType;	}
			set	{	m_elementType = value;	}
		}
		
		/// <summary>
		/// ? 攻撃タイプ
		/// </summary>
		public ATTACK_ICON_TYPE AttackIcon	{
			get	{	return m_attackIconType;	}
			set	{	m_attackIconType = value;	}
		}
		
		/// <summary>
		/// ? 兵種類
		/// </summary>
		public UNIT_TYPE UnitType	{
			get	{	return m_unitType;		}
			set	{	m_unitType = value;		}
			}
			
		/// <summary>
		/// ? 指揮官ポイント
		/// </summary>
		public int LeaderPoint	{
			get	{	return m_leaderPoint;	}
			set	{	m_leaderPoint = value;	}
			}
		
		/// <summary>
		/// ? 最大レベルは,Levelテーブルのカラム数とは必ずしも一致しない。Levelテーブルは
		/// レベルに対して、補正が加算されていく持ち方だから。
		/// 一体によってMAXが異なるデータが存在する可能性も無くは無い
		/// </summary>
		public int LevelMax	{
			get	{	return m_levelMax;	}
			set	{	m_levelMax = value;	}
		}
				
		/// <summary>
		/// ? 指定したキーでレベルテーブルを指定
		/// </summary>
		public LEVEL_TYPE LevelType	{
			get	{	return m_levelType;		}
			set	{	m_levelType = value;	}
			}
		
		/// <summary>
		/// ? リミット解除可能な最大回数
		/// </summary>
		public int LimitExceedCountMax	{
			get	{	return m_limitExceedCountMax;	}
			set	{	m_limitExceedCountMax = value;	}
			}
		
		/// <summary>
		/// ? 必殺技の詠唱中効果を発揮する領域No
		/// </summary>
		public int	AssistRegionNo	{
			get	{	return m_assistRegionNo;	}
			set	{	m_assistRegionNo = value;	}
			
			}
		
		public TroopsData GetTroopsLevel1Data()
		{
			return 
				ShareTroopsDB.inst.GetTroopsLevel1DataByNo(No);
		}
		
		
		/// <summary>
		/// レベルによって変化するステータスを適応したステータスを返す
		/// </summary>
		/// <param name="levelInfo">
		/// Levelのパラメータ
		/// </param>
		/// <returns>
		/// The with level.
		/// </returns>
		public int GetAttackWithLevel( TroopsLevelParameterInformation levelInfo )
		{
			// A positive AttackForMaster switches both the base and the level bonus to the master
			// pair. Example: master 120 plus level bonus 15 gives 135. With master 0, attack 80
			// plus bonus 5 gives 85.
			int attack = (m_attackForMaster > 0 ? m_attackForMaster : m_attack);	
			if ( levelInfo != null )
			{
				attack = attack + (m_attackForMaster > 0 ? levelInfo.AttackForMaster : levelInfo.Attack);
			}
			return attack;
		}
		
		/// <summary>
		///  リミットを解除した数に合わせて、引き上がった上限レベルを返す
		/// </summary>
		/// <returns>
		/// The max level.
		/// </returns>
		public int GetMaxLevelByLimitExceedCount(int level)
		{
			// Example: LevelMax 50, count maximum 4, argument 3 gives 56. An argument of 9 is
			// clamped to 4 and gives 58.
			int addLevel = GetAddMaxLevelByLimitExceedCount(level);
			return addLevel > 0 ? (m_levelMax + addLevel) : m_levelMax;
		} 

		/// <summary>
		///  リミットを解除した数に合わせて、引き上がったレベル数を返す
		/// </summary>
		public int GetAddMaxLevelByLimitExceedCount( int level ) 
		{
			if ( m_limitExceedCountMax > 0 )
			{
				// The argument is treated as a limit-exceed count, and each exceed adds 2 levels.
				// A troop with a count maximum of 0 never gains levels.
				return ( Mathf.Clamp(level,0,m_limitExceedCountMax) * 2 );	
			}
			return 0;
		}
	}
	
	/// <summary>
	/// 兵士の各種パラメータデータ
	/// -------------------------------
	/// テーブルデータと一致した型
	/// 数値データを下記の型で保存
	/// int
	/// float
	/// string
	/// -------------------------------
	/// </summary>
	[Serializable]
	public class TroopsDetailParameterInformation
	{
		/// <summary>
		/// アシストキーNo
		/// </summary>
		[SerializeField]
		private int		m_assistKeyNo;
		
		/// <summary>
		/// アシスト説明
		/// </summary>
		[SerializeField]
		private string	m_assistDesc;
		
		/// <summary>
		/// 兵の種類、城塞系、精鋭部隊兵、エースを明確に
		/// </summary>
		[SerializeField]
		private TROOPS_TYPE	m_TroopsType;
		
		/// <summary>
		/// 兵士分類
		/// </summary>
		[SerializeField]
		private UNIT_TYPE	m_UnitType;
		
		/// <summary>
		/// 必殺技
		/// </summary>
		[SerializeField]
		private int		m_specialAttackNo;
		
		/// <summary>
		/// 攻撃スキルNo
		/// </summary>
		[SerializeField]
		private int		m_offenseSkillNo;
		
		/// <summary>
		/// 防御スキルNo
		/// </summary>
		[SerializeField]
		private int		m_defenseSkillNo;
		
		/// <summary>
		/// 進化に必要な素材の一覧
		/// </summary>
		[SerializeField]
		private int[]	m_evolutionMateirals;
		
		/// <summary>
		/// アシストVOICEデータNO
		/// </summary>
		[SerializeField]
		private int		m_VoiceDataNo;
		
		/// <summary>
		///  特別物資ID
		/// </summary>
		[SerializeField]
		private int		m_specialMaterialNo;
		
		/// <summary>
		/// VOICE ファイルのパス
		/// </summary>
		[SerializeField]
		private string	m_voicePath;
		
		public TroopsDetailParameterInformation()
		{
		}
		
		/// <summary>
		/// アシストキーNo
		/// </summary>
		public int AssistKeyNo	{
			get	{	return m_assistKeyNo;		}
			set	{	m_assistKeyNo = value;		}
		}
		
		/// <summary>
		/// アシスト説明
		/// </summary>
		public string AssistDesc {
			get	{	return m_assistDesc;		}
			set	{	m_assistDesc = value;		}
		}
		
		/// <summary>
		/// 兵の種類、城塞系、精鋭部隊兵、エースを明確に
		/// </summary>
		public TROOPS_TYPE TroopsType {
			get	{	return m_TroopsType;		}
			set	{	m_TroopsType = value;		}
		}
		
		/// <summary>
		/// 必殺技
		/// </summary>
		public int SpecialAttackNo {
			get	{	return m_specialAttackNo;				}
			set { m_specialAttackNo = value;					}
		}
		
		/// <summary>
		/// 攻撃スキルNo
		/// </summary>
		public int OffenseSkillNo {
			get	{	return m_offenseSkillNo;				}
			set { m_offenseSkillNo = value;					}
		}
		
		/// <summary>
		/// 防御スキルNo
		/// </summary>
		public int DefenseSkillNo {
			get	{	return m_defenseSkillNo;				}
			set	{	m_defenseSkillNo = value;				}
		}
		
		/// <summary>
		/// 進化に必要な素材の一覧
		/// </summary>
		public int[] EvolutionMaterialNo {
			get	{	return m_evolutionMateirals;	}
			// Stores a copy, so later edits to the caller's array have no effect. The value must
			// not be null.
			set { m_evolutionMateirals = value.ToArray();		}
			
		}
		
		/// <summary>
		/// アシストVOICEデータNO
		/// </summary>
		public int VoiceDataNo {
			get	{	return m_VoiceDataNo;		}
			set	{	m_VoiceDataNo = value;		}
		}
		
		/// <summary>
		///  特別物資ID
		/// </summary>
		public int SpecialMaterialNo {
			get	{	return m_specialMaterialNo;		}
			set	{	m_specialMaterialNo = value;		}
		}
		
		/// <summary>
		/// VOICE ファイルのパス
		/// </summary>
		public string VoicePath {
			get	{	return m_voicePath;		}
			set	{	m_voicePath = value;		}
		}
		
		/// <summary>
		/// この兵士へ進化させるのに必要なゴールド
		/// </summary>
		[SerializeField]
		private int		m_evolutionGold;
		
		public int EvolutionGold {
			get	{	return m_evolutionGold;		}
			set	{	m_evolutionGold = value;		}
		}
	}
	
	/// <summary>
	/// One row of a level table. Its values are added on top of TroopsParameterInformation in
	/// TroopsData, for example BaseSortieGauge and TownPopulationLost.
	/// </summary>
	[Serializable]
	public class TroopsLevelParameterInformation
	{
		/// <summary>
		/// 現在何のレベルテーブルか
		/// </summary>
		[SerializeField]
		private LEVEL_TYPE	m_levelType;
		
		/// <summary>
		/// 指揮官ポイント補正値
		/// </summary>
		[SerializeField]
		private	int		m_leaderPointAdd;
		
		/// <summary>
		/// 軍隊ポイント補正値
		/// </summary>
		[SerializeField]
		private	int		m_supportPointAdd;
		
		/// <summary>
		/// 兵役の減少値
		/// </summary>
		[SerializeField]
		private	int		m_populationLostAdd;
		
		/// <summary>
		/// 出撃ゲージ補正値
		/// </summary>
		[SerializeField]
		private	int		m_sortieGaugeAdd;
		
		/// <summary>
		/// 軍隊の攻撃力補正値
		/// </summary>
		[SerializeField]
		private	int		m_attackAddForMaster;
		
		/// <summary>
		/// 攻撃力補正値
		/// </summary>
		[SerializeField]
		private int		m_attackAdd;
		
		[SerializeField]
		private	int		m_exp;
		
		/// <summary>
		/// レベル
		/// </summary>
		[SerializeField]
		private	int		m_level;
		
		public TroopsLevelParameterInformation()
		{
		}
		
		/// <summary>
		/// 現在何のレベルテーブルか
		/// </summary>
		public LEVEL_TYPE LevelType {
			get	{	return m_levelType;		}
			set	{	m_levelType = value;		}
		}
		
		/// <summary>
		/// 指揮官ポイント補正値
		/// </summary>
		public int LeaderPoint {
			get	{	return m_leaderPointAdd;	}
			set	{	m_leaderPointAdd = value;	}
		}

		/// <summary>
		/// 軍隊ポイント補正値
		/// </summary>
		public int SupportPoint {
			get	{	return m_supportPointAdd;		}
			set	{	m_supportPointAdd = value;		}
		}
		
		/// <summary>
		/// 兵役の減少値
		/// </summary>
		public int PopulationLost {
			// Added to the base PopulationLost in TroopsData.TownPopulationLost.
			get	{	return m_populationLostAdd;		}
			set	{	m_populationLostAdd = value;		}
		}
		
		/// <summary>
		/// 出撃ゲージ補正値
		/// </summary>
		public int SortieGauge {
			get	{	return m_sortieGaugeAdd;		}
			set	{	m_sortieGaugeAdd = value;		}
		}
		
		/// <summary>
		/// 軍隊の攻撃力補正値
		/// </summary>
		public int AttackForMaster {
			get	{	return m_attackAddForMaster;		}
			set	{	m_attackAddForMaster = value;		}
		}
		
		/// <summary>
		/// 攻撃力補正値
		/// </summary>
		public int Attack {
			get	{	return m_attackAdd;		}
			set	{	m_attackAdd = value;		}
		}
		
		public int Exp {
			get	{	return m_exp;		}
			set	{	m_exp = value;		}
		}
		
		/// <summary>
		/// レベル
		/// </summary>
		public int Level {
			get	{	return m_level;		}
			set	{	m_level = value;		}
		}
	}
}
