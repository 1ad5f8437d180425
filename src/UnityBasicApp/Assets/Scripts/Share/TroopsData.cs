/*
 * Holds the state of one owned soldier (number, level, skill level, limit-exceed count, equipped
 * weapon) and derives its stats by joining that state with master records from ShareTroopsDB,
 * ShareItemDB and GameDataHolder. Lookups are cached in non-serialized fields in a chain:
 * TroopsInfo feeds TroopsParam, and TroopsParam with Level selects LevelInfo. The town values add
 * the master base, the level-row bonus and then the equipped weapon through the Get*WithWeapon
 * helpers. Those helpers also take any other weapon, so a value can be computed for a weapon that
 * is not equipped.
 */
using UnityEngine;
using System;

namespace Share
{
	/// <summary>
	/// 兵士データ
	/// </summary>
	[Serializable]
	public class TroopsData
	{	
		/// <summary>
		/// Troopsのキーとして使われる内部ID。指揮部隊の構成などに使われる
		/// </summary>
		[SerializeField]
		private int		m_uid = 0;
		
		/// <summary>
		/// 兵士固有のID
		/// </summary>
		[SerializeField]
		private int		m_no;
		
		/// <summary>
		/// ロック
		/// </summary>
		[SerializeField]
		private bool	m_isLocked = false;
		
		[SerializeField]
		private int		m_exp = 0;
		
		/// <summary>
		/// レベル
		/// </summary>
		[SerializeField]
		private	int		m_level;
		
		/// <summary>
		/// スキルレベル
		/// </summary>
		[SerializeField]
		private	int		m_skillLevel = 0;
		
		/// <summary>
		/// リミット突破回数
		/// </summary>
		[SerializeField]
		private	int		m_limitExceedCount = 0;
		
		/// <summary>
		/// 武器固有のID
		/// </summary>
		[SerializeField]
		private	int		m_weaponNo = 0;
		
		/// <summary>
		/// 獲得日
		/// </summary>
		private	System.DateTime		m_acquisitionDate;
		
		/// <summary>
		/// The level table row cached for the current Level. The Level setter clears it when the
		/// level changes, and LevelInfo fills it again on the next read.
		/// </summary>
		[System.NonSerialized]
		private TroopsLevelParameterInformation			m_levelInfo;
		
		/// <summary>
		/// Filled by EquipWeapon, or lazily from m_weaponNo by TownWeaponParam. It is not
		/// serialized, so after deserialization it is looked up again from the stored number.
		/// </summary>
		[System.NonSerialized]
		private WeaponParameterInformation				m_weaponParam;
		
		[System.NonSerialized]
		private TroopsInformation						m_trpInfo;		
		
		[System.NonSerialized]
		private TroopsParameterInformation				m_paramInfo;
		
		/// <summary>
		/// 対戦相手の兵士のHP割合(%)
		/// </summary>
		public int fixedHpRate { get; set; }
		
		/// <summary>
		/// 対戦相手の兵士の攻撃力設定
		/// </summary>
		public int fixedAtkRate { get; set; }
		
		public static Color			        NewColor			{ get { return Color.cyan; } }
		public static Color			        PvpColor			{ get { return new Color32(  0, 102, 255, 255 ); } }
		public static Color			        INCREASE_ATK_COLOR	{ get { return new Color32(  0, 102, 255, 255 ); } }
		public static Color			        SPECIAL_COLOR		{ get { return new Color32(  0, 102, 255, 255 ); } }
		public TroopsData(int no)
		{
			m_no = no;
			m_level = 1;
		}	
		/// <summary>
		/// Stores the given info and its ParamInfo directly, so TroopsInfo and TroopsParam need no
		/// database lookup. trpInfo and its ParamInfo must be non-null because both are
		/// dereferenced here.
		/// </summary>
		public TroopsData(TroopsInformation trpInfo)
		{
			m_no = trpInfo.ParamInfo.No;
			m_level = 1;
			m_trpInfo = trpInfo;
			m_paramInfo = trpInfo.ParamInfo;
		}
		/// <summary>
		/// 兵士の識別UID
		/// </summary>
		public int Uid	{
			get	{	return m_uid;		}
			set	{	m_uid = value;		}
		}
		
		/// <summary>
		/// 兵士固有のID
		/// </summary>
		public int No	{
			get	{	return m_no;		}
		}
		
		/// <summary>
		/// ロック（編成、メインメニューから出撃に遷移した時、消える
		/// </summary>
		public bool IsLocked	{
			get	{	return m_isLocked;		}
			set	{	m_isLocked = value;		}
		}
		
		public int Exp	{
			get	{	return m_exp;		}
			set	{	m_exp = value;		}
		}
		
		/// <summary>
		/// 次のレベルまでの残り経験値 (累計経験値から)
		/// </summary>
		public int onceExp {
			get	{
				// Both values are cumulative totals. For example, with 1200 needed for the next
				// level and Exp 1000 the result is 200; with Exp 1300 it is floored at 0.
				int nextExp = ShareTroopsDB.inst.GetTotalExpRequireNextLevelUp(Level, No, LimitExceedCount);
				return ( nextExp > Exp ) ? ( nextExp - Exp ) : 0;
			}
		}
		
		/// <summary>
		/// 兵士のスキルレベル。各兵士の必殺攻撃に用いる
		/// </summary>
		public int	SkillLevel	{
			get	{	return m_skillLevel;				}
			set { m_skillLevel = value;					}
		}
		
		public int SpecialAttackRecastComboCount {
			get	{	return GetSpecialAttackRecastComboCountByLevel(SkillLevel);		}
		}
				
		/// <summary>
		/// 兵士のレベル。パラーメータのデフォルト値などに影響
		/// </summary>
		public int Level {
			get	
			{
				// A level of 0 (the value of an unset field) reads as 1, and that 1 is written
				// back to the field.
				if ( m_level == 0 )
				{
					m_level = 1;
				}
				return m_level;	
			}	
			set	
			{			
				// The cache is cleared only on a real change, so assigning the same level keeps
				// the cached row.
				if ( value != m_level )
				{
					m_levelInfo = null;
				}
						
				m_level = value;		
			}			
		}
		
		public TroopsLevelParameterInformation	LevelInfo {
			get {
				if ( m_levelInfo == null )
				{
					// The row depends on both TroopsParam.LevelType and Level. If this lookup
					// gives null, callers such as BaseSortieGauge use the bare master value.
					m_levelInfo = ShareTroopsDB.inst.GetLevelParameterInfo(TroopsParam.LevelType , Level);
				}
				return m_levelInfo;
			}
		}
		
		/// <summary>
		/// 兵士のリミット解除回数。パラーメータのデフォルト値などに影響
		/// </summary>
		public int LimitExceedCount {
			get	{	return m_limitExceedCount;		}
			
			set	{	m_limitExceedCount = value;		}
			}
		
		public int LimitExceedMaxLevel {
			get {
				if ( TroopsParam == null )
				{
					return 0;
				}
				
				// The cap is LevelMax plus 2 for each exceed, with the count clamped to
				// LimitExceedCountMax. For example, LevelMax 50 with count 2 and max 4 gives 54;
				// when LimitExceedCountMax is 0 the cap stays at LevelMax.
				if ( LimitExceedCount > 0 )
				{
					return TroopsParam.GetMaxLevelByLimitExceedCount(LimitExceedCount);
				}
				
				return TroopsParam.LevelMax;	
			}
		}
		
		public bool IsLevelMax {
			get {	return ( LimitExceedMaxLevel <= Level );	}
		}
		
		public bool CanExceedLimit {
			get {	return ( 0 < LimitExceedCount );	}
		}

		public int LimitExceedCountMax {
			get {	
				int limitExceedCountMax;
				if ( TroopsParam != null )
				{
					limitExceedCountMax = TroopsParam.LimitExceedCountMax;
				}
				else
				{
					limitExceedCountMax = 0;
				}
				
				return limitExceedCountMax;
			}
		}
		
		public bool IsLimitExceedCountMax {
			// A troop whose master maximum is 0 counts as already at its limit-exceed maximum.
			get { return ( LimitExceedCountMax <= LimitExceedCount ); }
		}
		
		public bool IsPowerUpMax {
			get	{
				return ( IsLevelMax && IsLimitExceedCountMax );
			}
		}
		
		/// <summary>
		/// 城でのステートによって変化する値。
		/// レベル補正込みの出撃ゲージ
		/// </summary>
		public int BaseSortieGauge {
			get { 
				
				// The master base plus the level-row bonus. For example, base 10 with a level
				// bonus of 3 gives 13, before any weapon is added.
				int sortieGauge = TroopsParam.SortieGauge;
				
				if ( LevelInfo != null )
				{
					sortieGauge = sortieGauge + LevelInfo.SortieGauge;
				}
				return sortieGauge;
				}
		}
		
		/// <summary>
		/// 城でのステートによって変化する値。
		/// 出撃ゲージ
		/// </summary>
		public int TownSortieGauge {
			get { return GetSortieGaugeWithWeapon(TownWeaponParam); }
		}
		
		/// <summary>
		/// 城でのステートによって変化する値。
		/// 兵役
		/// </summary>
		public int TownPopulationLost {
			get { 
					int populationLost = TroopsParam.PopulationLost;
					
					if ( LevelInfo != null )
					{
						populationLost = populationLost + LevelInfo.PopulationLost;
					}
					return populationLost;
				}
			}
		
		/// <summary>
		/// 城でのステートによって変化する値。
		/// 装備武器込みの兵役
		/// </summary>
		public int PopulationLostWithWeapon {
			get { return GetPopulationLostWithWeapon(TownWeaponParam); }
		}
		
		/// <summary>
		/// 城でのステートによって変化する値。
		/// 戦場でのステートによって変化する値。
		/// 攻撃力
		/// </summary>
		public int BattleAttack {
			get { 
					// GetAttackWithLevel uses the AttackForMaster pair (base and level bonus) when
					// the master AttackForMaster is above 0, and otherwise uses the plain Attack
					// pair.
					int attack = TroopsParam.GetAttackWithLevel(LevelInfo);
					return attack;
				}
		}
		
		/// <summary>
		/// 城でのステートによって変化する値。
		/// 戦場でのステートによって変化する値。
		/// 攻撃力
		/// </summary>
		public int AttackWithWeapon {
			get { 
					return GetAttackWithWeapon(TownWeaponParam);
				}
		}
		
		/// <summary>
		/// 装備武器ID。散布したい場合は装備武器パラメータを渡す
		/// </summary>
		public int TownWeaponNo	{
			get	{	return m_weaponNo;				}
		}
		
		public WeaponParameterInformation TownWeaponParam {
			get {
					if ( m_weaponParam != null )
					{
						return m_weaponParam;
					}
					
					// Number 0 is also looked up. A null result is stored as well, so the next
					// read queries the database again.
					m_weaponParam = ShareItemDB.Instance.GetWeaponParamInfoByNo(TownWeaponNo);
					
					return m_weaponParam;
				}
			
			set { 
					// Goes through EquipWeapon so that m_weaponNo and the cached parameter always
					// change together.
					EquipWeapon(value);
				}
			}

		public SUCCESS_GRADE MissileGrade {
			get { 
					SUCCESS_GRADE missileGrade = SUCCESS_GRADE.NORMAL;
					if ( TownWeaponParam != null )
					{
						// The TownWeaponParam read in the condition fills m_weaponParam, so the
						// field is non-null here.
						missileGrade = m_weaponParam.successGrade;
					}
					return missileGrade;
				}
		}
		
		
		/// <summary>
		/// 獲得日
		/// </summary>
		public System.DateTime AcquisitionDate
		{
			get	{
				return m_acquisitionDate;
			}
			set	{
				m_acquisitionDate = value;
			}
		}		
		
		/// <summary>
		/// 特別物資ID
		/// </summary>
		public int SpecialMaterialNo {
			get { 
				int specialMaterialNo;
				if ( TroopsInfo != null )
				{
					specialMaterialNo = TroopsInfo.DetailInfo.SpecialMaterialNo;
				}
				else
				{
					specialMaterialNo = 0;
				}
					
				return specialMaterialNo;
			}
		}
		

		
		/// <summary>
		/// 兵士のパラメータ
		/// </summary>
		public TroopsInformation TroopsInfo {
			get	{	
					if ( m_trpInfo == null )
					{
						// If the lookup by No fails, null is returned and nothing is cached, so
						// the next read tries again.
						m_trpInfo = ShareTroopsDB.inst.GetTroopsInfoByNo(No);
						
						if ( m_trpInfo == null )
						{
							return null;
						}
					}
					// Each read points the info's TroopsData back-reference at this instance.
					m_trpInfo.TroopsData = this;
					return m_trpInfo;	
				
					}
		}
		
		/// <summary>
		/// 兵士のステータスパラメータ
		/// </summary>
		public TroopsParameterInformation		TroopsParam {
			get		{
				if ( m_paramInfo != null )
				{
					return m_paramInfo;
				}
				
				if ( TroopsInfo == null )
				{
					return null;
				}
				
				m_paramInfo = TroopsInfo.ParamInfo;
				
				return m_paramInfo;
			}
			set {
				m_paramInfo = value;
				// Assigning the parameters also changes No, so later lookups by No (onceExp,
				// GeneralParam) follow the new troop.
				m_no = value.No;
			}
		}
		
		/// <summary>
		/// 必殺技のスキルレベルが最大か
		/// </summary>
		public bool IsSkillLevelMax {
			get {
				SpecialAttackParameterInfomation specialAttackInfo = TroopsInfo.SpecialAttack;
				if ( specialAttackInfo == null )
				{
					// A troop with no special attack counts as skill-maxed, so CanSkillLevelUp
					// returns false and CanPowerUp ignores skill for it.
					return true;
				}
				
				return ( specialAttackInfo.SkillLevelMax <= SkillLevel );
			}
		}
		
		/// <summary>
		/// 指定した兵種によるレベルアップが可能か
		/// </summary>
		public bool CanSkillLevelUp( TroopsInformation targetInfo )
		{
			if ( IsSkillLevelMax )
			{
				return false;
			}
			
			return TroopsInfo.IsSameSpecialAttack(targetInfo);
		}
		
		/// <summary>
		///  可能なレベルアップ（レベル、リミット解除、スキルレベルアップ）が
		///  残っているか
		/// </summary>
		public bool CanPowerUp() {
			
			// Returns true at the first kind of power-up that remains, checking level, then limit
			// exceed, then skill level.
			if ( IsLevelMax == false )
			{
				return true;
			}
			
			if ( CanLimitExceed() )
			{
				return true;
			}
			
			if ( IsSkillLevelMax == false )
			{
				return true;
			}
			
			return false;
		}
		
		/// <summary>
		/// 指定したNoの武器を装備する
		/// </summary>
		public void EquipWeapon( int eqWeaponNo )
		{
			WeaponParameterInformation weaponParam = ShareItemDB.Instance.GetWeaponParamInfoByNo(eqWeaponNo);
			
			EquipWeapon(weaponParam);
		}
		
		/// <summary>
		/// 指定した武器を装備する
		/// </summary>
		public void EquipWeapon( WeaponParameterInformation weaponParam )
		{
			if ( weaponParam == null )
			{
				// A null weapon leaves the soldier unarmed, with number 0 and no cached parameter.
				m_weaponNo = 0;
				m_weaponParam = null;
				return ;
			}
			
			m_weaponNo = weaponParam.id;
			m_weaponParam = weaponParam;
		}
		/// <summary>
		/// 指定した武器で足し算した攻撃力
		/// 編成時に武器を散布した時など、パーティーや着任官が変わらなければ、
		/// 兵士の装備品を変えて一時的に値を計算する場合に使う
		/// </summary>
		public int GetAttackWithWeapon( WeaponParameterInformation weaponParam )
		{
			if ( weaponParam == null )
			{
				return BattleAttack;
			}
			
			return (BattleAttack + weaponParam.Attack);
		}
		
		/// <summary>
		/// 指定した武器で足し算した出撃ゲージ
		/// 編成時に武器を散布した時など、パーティーや着任官が変わらなければ、
		/// 兵士の装備品を変えて一時的に値を計算する場合に使う
		/// </summary>
		public int GetSortieGaugeWithWeapon( WeaponParameterInformation weaponParam )
		{
			if ( weaponParam == null )
			{
				return BaseSortieGauge;
			}
			
			return (BaseSortieGauge + weaponParam.SortieGauge);
		}
		
		/// <summary>
		/// 指定した武器で足し算した兵役（減っているので0以上にならなない
		/// 編成時に武器を散布した時など、パーティーや着任官が変わらなければ、
		/// 兵士の装備品を変えて一時的に値を計算する場合に使う
		/// </summary>
		public int GetPopulationLostWithWeapon( WeaponParameterInformation weaponParam )
		{
			if ( weaponParam == null )
			{
				return TownPopulationLost;
			}
			
			// The weapon reduces the population cost, and the result cannot go below 0. For
			// example, a cost of 5 with a reduction of 8 gives 0.
			int populationLost = TownPopulationLost - weaponParam.PopulationLostReduce; 
			if ( populationLost < 0 )
			{
				populationLost = 0;
			}
			
			return populationLost;
		}
		
		/// <summary>
		/// リミット解除が可能か
		/// </summary>
		public bool CanLimitExceed()
		{
			// Only UR troops can exceed their limit, and only while their count is below the
			// master maximum.
			return ( TroopsParam.Rarity == RARITY.UR && LimitExceedCount < LimitExceedCountMax );
		}
		
		/// <summary>
		/// リミット解除が可能か（UR限定
		/// </summary>
		public bool CanLimitExceed( int eqTroopsNo )
		{
			// Also requires the material troop number to equal this troop's own number.
			return ( CanLimitExceed() && TroopsParam.No == eqTroopsNo );
		}
		
		/// <summary>
		/// 指定したスキルレベルでの必殺技のリキャストコンボ数
		/// </summary>
		public int GetSpecialAttackRecastComboCountByLevel(int skilLlevel)
		{
			SpecialAttackParameterInfomation specialAttackInfo = TroopsInfo.SpecialAttack;
			if ( specialAttackInfo == null )
			{
				return 0;
			}
			
			return specialAttackInfo.GetRecastComboCountByLevel(skilLlevel);
		}
		
		/// <summary>
		/// 戦闘データ上の武将パラメータ
		/// </summary>
		private GameData.GeneralParameter GeneralParam {
			get {
				// Not cached; this reads the holder on every access and gives null when game data
				// is not loaded.
				GameData gameData = GameDataHolder.Instance.GameData;
				return ( gameData != null ) ? gameData.GetGeneralParameter(No) : null;
			}
		}
		
		/// <summary>
		/// 戦闘データ上の武将レベルパラメータ
		/// </summary>
		private GameData.GeneralLevelParameter GeneralLevelParam {
			get {
				GameData gameData = GameDataHolder.Instance.GameData;
				GameData.GeneralLevelParameter levelParam;
				if ( gameData == null || TroopsParam == null || !gameData.GetGeneralLevelParameter(TroopsParam.LevelType, Level, out levelParam, true) )
				{
					return null;
				}
				return levelParam;
			}
		}
		
		/// <summary>
		/// 武将名 (戦闘データ上の名前)
		/// </summary>
		public string Name {
			get {
				GameData.GeneralParameter general = GeneralParam;
				return ( general != null ) ? general.GeneralName : string.Empty;
			}
		}
		
		/// <summary>
		/// 体力 (武将の最大体力 + レベル補正)
		/// </summary>
		public int hp {
			get {
				GameData.GeneralParameter general = GeneralParam;
				if ( general == null )
				{
					return 0;
				}
				GameData.GeneralLevelParameter levelParam = GeneralLevelParam;
				// The level bonus is a float added to MaxVitality and the sum is truncated, so 120
				// plus 15.5 gives 135.
				return (int)( general.MaxVitality + ( ( levelParam != null ) ? levelParam.MaxVitalityAdd : 0f ) );
			}
		}
		
		/// <summary>
		/// 防衛 (防衛チームでの体力補正)
		/// </summary>
		public int defence {
			get {
				GameData.GeneralLevelParameter levelParam = GeneralLevelParam;
				return ( levelParam != null ) ? (int)levelParam.DefenseMaxVitalityAdd : 0;
			}
		}
		
		/// <summary>
		/// 素早さ (兵士の最大移動速度)
		/// </summary>
		public float speed {
			get {
				GameData.GeneralParameter general = GeneralParam;
				if ( general == null )
				{
					return 0f;
				}
				// The soldier row is chosen by the general's unit type and model type.
				GameData.SoldierParameter soldier = GameDataHolder.Instance.GameData.GetSoldierParameter(general.UnitType, 0, false, general.ModelType);
				return ( soldier != null ) ? soldier.MaxMoveSpeed : 0f;
			}
		}
	}
}
