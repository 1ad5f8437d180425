using System;
using UnityEngine;

namespace Share
{
	/// <summary>
	/// ガーディアン情報.
	/// </summary>
	[Serializable]
	public class GuardianData
	{

		/// <summary>
		/// ユニークNo.
		/// </summary>
		[SerializeField]
		private int unique_no;

		/// <summary>
		/// ガーディアンNo.
		/// </summary>
		[SerializeField]
		private int no;

		/// <summary>
		/// 固有情報.
		/// </summary>
		[SerializeField]
		private GuardianParameterInformation paramInfo;

		/// <summary>
		/// 返却日時.
		/// </summary>
		private System.DateTime date_returned;

		/// <summary>
		/// ロック(保護)状態.
		/// </summary>
		[SerializeField]
		private bool is_locked;

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		/// <param name="uniqNo">ユニークNo</param>
		/// <param name="no">ガーディアンNo</param>
		public GuardianData( int uniqNo, int no, GuardianParameterInformation info ) {
		
			this.unique_no = uniqNo;
			this.no        = no;
			this.paramInfo = info;
		
		}

		/// <summary>
		/// ユニークNo.
		/// </summary>
		public int UniqNo {
			get{ return this.unique_no; }
			set{ this.unique_no = value; }
		}

		/// <summary>
		/// ガーディアンNo.
		/// </summary>
		public int GuardianNo {
			get{ return this.no; }
		}
		
		/// <summary>
		/// ガーディアン固有情報.
		/// </summary>
		public GuardianParameterInformation ParamInfo {
			get{ return this.paramInfo; }
		}

		/// <summary>
		/// ガーディアン情報の参照.
		/// </summary>
		public GuardianInformation GuardianInfo {
			get{ 
				// Every read writes this instance into guardiaoData of the object returned by
				// GetGuardianInfoByNo, so the last GuardianData that read it is the one linked. A
				// null lookup is returned without that link.
				GuardianInformation info = ShareDefenseDB.ins.GetGuardianInfoByNo(this.no);
				if( info != null ){
					info.guardiaoData = this;
				}
				return info;
			}
		}

		/// <summary>
		/// 返却日時
		/// </summary>
		public System.DateTime DateReturned {
			// The field has no SerializeField, so Unity serialization does not store it; its value
			// exists only for the life of the object.
			get { return this.date_returned; }
			set { this.date_returned = value; }
		}

		/// <summary>
		/// ロック(保護)状態.
		/// </summary>
		public bool IsLocked {
			get { return this.is_locked; }
			set { this.is_locked = value; }
		}

	}

	/// <summary>
	/// ガーディアン固有情報.
	/// </summary>
	[Serializable]
	public class GuardianParameterInformation
	{

		/// <summary>
		/// スキルの数.
		/// </summary>
		public const int SKILL_NUM = 4;

		/// <summary>
		/// 属性.
		/// </summary>
		[SerializeField]
		private ELEMENT_TYPE element;

		/// <summary>
		/// HP.
		/// </summary>
		[SerializeField]
		private int hp;
		
		/// <summary>
		/// ATK.
		/// </summary>
		[SerializeField]
		private int atk;
		
		/// <summary>
		/// DEF.
		/// </summary>
		[SerializeField]
		private float def;
		
		/// <summary>
		/// 性格.
		/// </summary>
		[SerializeField]
		private PERSONALITY personality;
		
		/// <summary>
		/// 倉庫返却フラグ.
		/// </summary>
		[SerializeField]
		private bool is_returned;
		
		/// <summary>
		/// スキルNo.
		/// </summary>
		[SerializeField]
		private int[] skills;

		/// <summary>
		/// 補正情報.
		/// </summary>
		[SerializeField]
		private GuardianAdjustmentInformation adjustment;

		/// <summary>ガーディアンの種別.</summary>
		[SerializeField]
		private GUARDIAN_TYPE guardianType;

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		/// <param name="element">属性</param>
		/// <param name="hp">HP(base)</param>
		/// <param name="atk">ATK(base)</param>
		/// <param name="def">DEF(base)</param>
		/// <param name="personality">性格</param>
		/// <param name="is_returned">倉庫返却フラグ</param>
		/// <param name="skills">スキルNo配列</param>
		/// <param name="adj">補正情報</param>
		public GuardianParameterInformation(ELEMENT_TYPE element, int hp, int atk, float def, 
		                                    PERSONALITY personality, bool is_returned, int[] skills, 
		                                    GuardianAdjustmentInformation adj, GUARDIAN_TYPE gType = GUARDIAN_TYPE.GP) {
			
			// The skill numbers are copied into a new array of SKILL_NUM slots, so later changes
			// to the caller's array do not reach this object. The adjustment is kept by reference
			// and must be non-null before any Fixed or ParamFixed value is read.
			this.element 		= element;
			this.hp 			= hp;
			this.atk 			= atk;
			this.def 			= def;
			this.personality 	= personality;
			this.is_returned 	= is_returned;
			
			//スキル数分Noをコピーする.
			this.skills = new int[SKILL_NUM];
			// At most SKILL_NUM entries are copied. Extra entries are dropped and missing ones
			// stay 0, e.g. {12, 7} becomes {12, 7, 0, 0}. A null skills array throws here.
			for( int i=0; i<skills.Length && i<SKILL_NUM; i++ ){
				this.skills[i] = skills[i];
			}
			
			this.adjustment = adj;

			this.guardianType = gType;
			
		}

		/// <summary>
		/// 属性.
		/// </summary>
		public ELEMENT_TYPE Element {
			get{ return this.element; }
		}
		
		/// <summary>
		/// HP(base).
		/// </summary>
		public int BaseHp {
			get{ return this.hp; }
		}
		
		/// <summary>
		/// ATK(base).
		/// </summary>
		public int BaseAtk {
			get{ return this.atk; }
		}
		
		/// <summary>
		/// DEF(base).
		/// </summary>
		public float BaseDef {
			get{ return this.def; }
		}
		
		/// <summary>
		/// 性格.
		/// </summary>
		public PERSONALITY Personality {
			get{ return this.personality; }
		}
		
		/// <summary>
		/// 倉庫返却フラグ.
		/// </summary>
		public bool IsReturned {
			get{ return this.is_returned; }
			set{ this.is_returned = value; }
		}

		/// <summary>
		/// 補正情報.
		/// </summary>
		public GuardianAdjustmentInformation Adjustment {
			get{ return this.adjustment; }
		}

		/// <summary>
		/// ガーディアンの種別.
		/// </summary>
		public GUARDIAN_TYPE GuardianType {
			get { return this.guardianType; }
		}

		/// <summary>
		/// HP(補正後).
		/// </summary>
		public int FixedHp {
			// hp and the percentage are multiplied as int before the float division, so their
			// product must fit in int. The fraction is truncated: hp 1000 with Hp 37 gives 370.
			get{ return (int)( this.hp * this.adjustment.Hp / 100.0f ); }
		}

		/// <summary>
		/// HP(パラメータ補正後).
		/// </summary>
		public int ParamFixedHp {
			// The adjusted value is added on top of the base, not substituted for it: hp 1000 with
			// Hp 37 gives 1370.
			get{ return this.BaseHp + this.FixedHp; }
		}
		
		/// <summary>
		/// ATK(補正後).
		/// </summary>
		public int FixedAtk {
			// Unlike FixedHp, the percentage becomes a float factor first, so no int product is
			// formed. The result is truncated toward zero: atk 250 with Atk 12 gives 30.
			get{ return (int)( this.atk * ( this.adjustment.Atk / 100.0f ) ); }
		}
		
		/// <summary>
		/// ATK(パラメータ補正後).
		/// </summary>
		public int ParamFixedAtk {
			get{ return this.BaseAtk + this.FixedAtk; }
		}
		
		/// <summary>
		/// DEF(補正後).
		/// </summary>
		public float FixedDef {
			get{ 
				//DEFの特別処理（DEFが０以下になれば０）.
				float adj = ( this.def * this.adjustment.Def / 100.0f );
				// Only a lower bound is applied, and the result stays a float with no truncation:
				// def 1.5 with Def 40 gives 0.6, so ParamFixedDef is 2.1.
				if( adj <= 0.0f ){
					adj = 0.0f;
				}
				return adj;
			}
		}
		
		/// <summary>
		/// DEF(パラメータ補正後).
		/// </summary>
		public float ParamFixedDef {
			get{ return this.BaseDef + this.FixedDef; }
		}

		/// <summary>
		/// スキルNoの取得.
		/// </summary>
		/// <param name="idx">スキル配列のインデックス</param>
		public int GetSkillNo( int idx ){
			// An out-of-range index returns 0 instead of throwing. The constructor sizes the array
			// to SKILL_NUM, so indices 0 to 3 are valid.
			if( idx < 0 || this.skills.Length <= idx ){
				return 0;
			}
			return this.skills[idx];
		}
		
		/// <summary>
		/// スキルパラメータ情報を返す.
		/// </summary>
		/// <returns>スキルパラメータ情報</returns>
		/// <param name="idx">スキル配列のインデックス</param>
		public GuardianSkillParameterInformation GetSkillParameterInformation( int idx ){
			// An invalid idx looks up skill number 0, the same as an empty slot.
			return ShareSkillDB.Instance.GetGuardianParamInfoByNo( this.GetSkillNo(idx) );
		}

	}

	/// <summary>
	/// ガーディアン補正情報.
	/// </summary>
	[Serializable]
	public class GuardianAdjustmentInformation
	{

		/// <summary>
		/// HP補正値(0～100).
		/// </summary>
		[SerializeField]
		private int hp;

		/// <summary>
		/// ATK補正値(0～100).
		/// </summary>
		[SerializeField]
		private int atk;
		
		/// <summary>
		/// DEF補正値(0～100).
		/// </summary>
		[SerializeField]
		private int def;

		/// <summary>
		/// スキル効果１発動確率補正値(0～100).
		/// </summary>
		[SerializeField]
		private int skill_effect1;

		/// <summary>
		/// スキル効果１値補正値(0～100).
		/// </summary>
		[SerializeField]
		private int skill_value1;

		/// <summary>
		/// スキル効果２発動確率補正値(0～100).
		/// </summary>
		[SerializeField]
		private int skill_effect2;
		
		/// <summary>
		/// スキル効果２値補正値(0～100).
		/// </summary>
		[SerializeField]
		private int skill_value2;

		/// <summary>
		/// スキル効果３値発動確率補正値(0～100).
		/// </summary>
		[SerializeField]
		private int skill_effect3;
		
		/// <summary>
		/// スキル効果３値補正値(0～100).
		/// </summary>
		[SerializeField]
		private int skill_value3;

		/// <summary>
		/// スキル効果４値発動確率補正値(0～100).
		/// </summary>
		[SerializeField]
		private int skill_effect4;
		
		/// <summary>
		/// スキル効果４値補正値(0～100).
		/// </summary>
		[SerializeField]
		private int skill_value4;

		/// <summary>
		/// ガーディアン30個撃破報酬値.
		/// </summary>
		[SerializeField]
		private int battleRewardGuardianDefeat30;
		
		/// <summary>
		/// コンストラクタ.
		/// </summary>
		/// <param name="hp">ＨＰ補正値</param>
		/// <param name="atk">ＡＴＫ補正値</param>
		/// <param name="def">ＤＥＦ補正値</param>
		/// <param name="skill_effect1">スキル効果１発動確率補正値</param>
		/// <param name="skill_value1">スキル効果１値補正値</param>
		/// <param name="skill_effect2">スキル効果２発動確率補正値</param>
		/// <param name="skill_value2">スキル効果２値補正値</param>
		/// <param name="skill_effect3">スキル効果３発動確率補正値</param>
		/// <param name="skill_value3">スキル効果３値補正値</param>
		/// <param name="skill_effect4">スキル効果４発動確率補正値</param>
		/// <param name="skill_value4">スキル効果４値補正値</param>
		/// <param name="battleReward">ガーディアン撃破報酬補正値</param>
		public GuardianAdjustmentInformation( int hp , int atk      , int def, 
		                                      int skill_effect1,       int skill_value1, 
		                                      int skill_effect2,       int skill_value2, 
		                                      int skill_effect3,       int skill_value3,
		                                      int skill_effect4,       int skill_value4, 
		                                      int battleReward ){
		
			this.hp = hp;
			this.atk = atk;
			this.def = def;
			this.skill_effect1 = skill_effect1;
			this.skill_value1 = skill_value1;
			this.skill_effect2 = skill_effect2;
			this.skill_value2 = skill_value2;
			this.skill_effect3 = skill_effect3;
			this.skill_value3 = skill_value3;
			this.skill_effect4 = skill_effect4;
			this.skill_value4 = skill_value4;
			this.battleRewardGuardianDefeat30 = battleReward;
		
		}

		/// <summary>
		/// ＨＰ補正値(0～100).
		/// </summary>
		public int Hp {
			get { return this.hp; }
		}
		
		/// <summary>
		/// ＡＴＫ補正値(0～100).
		/// </summary>
		public int Atk {
			get { return this.atk; }
		}
		
		/// <summary>
		/// ＤＥＦ補正値(0～100).
		/// </summary>
		public int Def {
			get { return this.def; }
		}
		
		/// <summary>
		/// スキル効果１発動確率補正値(0～100).
		/// </summary>
		public int SkillEffect1 {
			get { return this.skill_effect1; }
		}
		
		/// <summary>
		/// スキル効果１値補正値(0～100).
		/// </summary>
		public int SkillValue1 {
			get { return this.skill_value1; }
		}
		
		/// <summary>
		/// スキル効果２発動確率補正値(0～100).
		/// </summary>
		public int SkillEffect2 {
			get { return this.skill_effect2; }
		}
		
		/// <summary>
		/// スキル効果２値補正値(0～100).
		/// </summary>
		public int SkillValue2 {
			get { return this.skill_value2; }
		}
		
		/// <summary>
		/// スキル効果３値発動確率補正値(0～100).
		/// </summary>
		public int SkillEffect3 {
			get { return this.skill_effect3; }
		}
		
		/// <summary>
		/// スキル効果３値補正値(0～100).
		/// </summary>
		public int SkillValue3 {
			get { return this.skill_value3; }
		}
		
		/// <summary>
		/// スキル効果４値発動確率補正値(0～100).
		/// </summary>
		public int SkillEffect4 {
			get { return this.skill_effect4; }
		}
		
		/// <summary>
		/// スキル効果４値補正値(0～100).
		/// </summary>
		public int SkillValue4 {
			get { return this.skill_value4; }
		}
		
		/// <summary>
		/// ガーディアン撃破報酬値.
		/// </summary>
		public int BattleRewardGuardianDefeat30 {
			get { return this.battleRewardGuardianDefeat30; }
		}

		/// <summary>
		/// 補正値を新しく生成する.
		/// </summary>
		/// <returns>生成した補正値</returns>
		public static GuardianAdjustmentInformation NewRand(){
		
			// Random.Range with int arguments excludes its maximum, so each +1 makes the bound
			// inclusive. Arguments follow the constructor order: HP, ATK and DEF 5 to 50; skill 1
			// effect and value 5 to 50; skills 2 and 3 effect 2 to 5 and value 50 to 200; skill 4
			// effect 5 to 50 and value 5 to 30; battle reward 5000 to 50000.
			return new GuardianAdjustmentInformation(
				UnityEngine.Random.Range(  5, 50+1 ),
				UnityEngine.Random.Range(  5, 50+1 ),
				UnityEngine.Random.Range(  5, 50+1 ),
				UnityEngine.Random.Range(  5, 50+1 ),
				UnityEngine.Random.Range(  5, 50+1 ),
				UnityEngine.Random.Range(  2,  5+1 ),
				UnityEngine.Random.Range( 50,200+1 ),
				UnityEngine.Random.Range(  2,  5+1 ),
				UnityEngine.Random.Range( 50,200+1 ),
				UnityEngine.Random.Range(  5, 50+1 ),
				UnityEngine.Random.Range(  5, 30+1 ),
				UnityEngine.Random.Range(5000,50000+1)
			);
			
		}

	}
	
}
