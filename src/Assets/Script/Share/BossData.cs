/*
 * Holds tables of boss and guardian settings, edited as serialized arrays on a component, and
 * looks up entries by number. BossParam describes one boss, with nested types for attack timing,
 * action routines, burst attacks and guardian auto-attack. Its AttackParamID and RoutineID have
 * fields of the same name in AttackParamList and RoutineList, which GetAttacParam and GetRoutine
 * search. Each lookup scans its array in order and returns the first entry whose ID matches, or
 * null when none does. GetGuardianAdjustmentInfoFromSkills turns a list of skill numbers into
 * summed stat bonuses through GetGuardianSkillParametar.
 */
using UnityEngine;
using System;

public class BossData : MonoBehaviour {

	/// <summary>
	/// One boss entry; the field initializers give new entries their starting values, and values
	/// saved with the component replace them.
	/// </summary>
	[Serializable]
	public class BossParam{

		[Serializable]
		public enum BossRoutineType{
			HP_Percent     , // 残りHP % 0 <= n <= 1
			TimeLimitRemain  // 制限時間残り％
		}
		
		[Serializable]
		public enum BossActionType{
			None			,
			Move			,
			Standby			,
			JumpBack		,
			Attack01		,
			Attack02		,
			Attack03		,
			Attack04		,
			Attack05		,
			Attack06		,
			Attack07		,
			Attack08		,
			Attack09		,
			Attack10		,
			Attack11		,
			Attack12		,
			Attack13		,
			Attack14		,
			Attack15		,
			Attack16		,
		}
		
		[Serializable]
		public enum AttackCancelType{
			/// <summary>
			/// None is 0, so an AttackCancelData whose Type was never set has no cancel type.
			/// </summary>
			None			= 0,
			Damage			,
			Combo			,
		}

		//ガーディアンに割り当てる自動攻撃の性格
		[Serializable]
		public enum GuardianAttackCharacterType{
			/// <summary>
			/// None is 0, which is the value GuardianAttackCharacter holds in a BossParam where it
			/// was never set.
			/// </summary>
			None			= 0,
			Aggressive		,	//積極	自動操作機が一番近くにいる敵を優先的に狙って攻撃する
			Careful			,	//慎重	自動操作機が敵に対して10回に一回だけ攻撃（ターン制みたいな）
			Cowardice		,	//臆病	自動操作機が20%以下のダメージを与えられる敵は攻撃しない（一撃で倒すものを選んでくれるイメージ）
			Rough			,	//乱雑	画面内に自身から発射したオブジェクトがあると、それが消えるまでそれに向かって攻撃し続ける
		}
		
		[Serializable]
		public enum ESubActionType{
			None,
			Rotation,
			Move,
		}

		[Serializable]
		public enum GuardianSkillType{
		    /// <summary>
		    /// The skill summing below switches on Share.GUARDIAN_SKILL_TYPE, not on this enum.
		    /// </summary>
		    None            = 0,
		    VitalityUp      ,   //ヴァイタリティ増加　ガーディアンの最大HP数値を上げるスキル      上昇値　整数
		    AttackUp        ,   //アタック増加 ガーディアンの攻撃力数値を上げるスキル  　　　　　上昇値　整数
		    MoveSpeedUp     ,   //移動速度増加 ガーディアンの移動速度を増やすスキル    　　　　　上昇値　整数
		    Endurance       ,   //持久力増加 ガーディアンに属する兵士の持久力を増やすスキル   　　上昇値　整数
			DamageReduction ,	//被ダメージWN	被ダメージを一定数値削減するスキルです 軽減値（整数）
		    Recovery        ,   //回復リスタート 最大ＨＰの一定数値をチャージし回復を開始する状態で出撃できるスキルです チャージ値（整数）  　リスタート値（整数）
		    RangeDamage     ,   //範囲ダメージ ガーディアンの通用するフィールドにてダメージを与えることが出来るスキルです
		    RewardUp        ,   //報酬値増加 出撃終了時に入手出来る報酬の数値を増加させるスキルです 　　増加値(整数)   増加割合(整数)    出現率(整数)
		    SortieLimit     ,   //出撃制限　ガーディアン生存中は他のガーディアンを出撃禁止にするスキルです
			GateUp			,   //門増加　不合理に創兵数が増えるスキル
		}

		/// <summary>
		/// Key that GetBossParam matches; when two entries share an ID, the earlier one in the
		/// array is returned.
		/// </summary>
		public int						BossID;

		public string					BossName			= "グレートワイバーン";
		public string					Model;
		public int						Variation		    = 0;
		public Share.ELEMENT_TYPE		ElementType			= Share.ELEMENT_TYPE.NONE;
		public float					MaxVitality;
		public float					AttackRadius;
		public float					UnitRadius;
		public float					AttackPower			= 500.0f;
		public float					MoveVelocity		= 1f;	//初期値がないので	//W1設計書　Num.10
		public float					MaxMoveSpeed		= 3f;	//初期値がないので	//W1設計書　Num.13
		public float					RotationSpeed	 	= 2f;	//初期値がないので
		public float					MoveTime			= 3f;	//初期値がないので	//W1設計書　Num.20
		public float					MoveSpeedPenalty	= 0.0f;
		public float					JumpBackDist		= 5f;	//初期値がないので			
		public int						StunComboCount		= 2000;
		public int						AttackParamID;
		public float					ForbiddenRange		= 29f;	//門からどれくらいの距離を壁として通れないようにするか設定。
		public int						RoutineID;
		public float					ChanceTime			= 8f;	//W1設計書　Num.26
		public BurstAttackStruct		BurstAttack;
		public TargetAttackParam		TargetAttack;
		public GuardianAttackCharacterType	GuardianAttackCharacter;

		[Serializable]
		public class ActionSubParam{
			public bool			    WithAttack;			//攻撃時の移動修正フラグ
			public ESubActionType	SubActionType;		//MoveChengeコンポーネント型のenumに準拠させます
			public float			Delay;				//挙動発生までのディレイ
			public float			Time;				//挙動が継続する時間
			public float			Value0;				//補助１の定数値（速度・量）
			public float			Value1;				//補助２の定数値（速度・量）
		}
		
		[Serializable]
		public class AttackBaseParamStruct {
			public		ActionSubParam	SubParam;
			public		int				ActionIndex;

			public		float 			AttackTime		= 3.0f;
			public		bool			UseFire;
			public		float			FireShotTime;
			public		float			HitStartTime;
			public		float			HitEndTime		= 1.0f;
			public		float			Knockback		= 5.0f;
		}
		
		[Serializable]
		public class AttackParamStruct{
			public		bool							UseIntroAnimations	=true;
			public		int								IntroActionIndex;
			public		float							WaitIntroTime		=1f;
			public		AttackCancelData				Cancel;
			public		AttackBaseParamStruct[]			AttackBaseParam;
		}

		[Serializable]
		public class AttackCancelData {
			public AttackCancelType 	Type;
			public float				Value;
		}
		
		[Serializable]
		public class BossActionStruct{
			public BossData.BossParam.BossActionType	AttackType;
			public float	ActionTime;
		}
		
		[Serializable]
		public class BossJumpbackDamage{
			public float	Percent;
			public float	Damage;
		}
		
		[Serializable]
		public class BossRoutineStruct{
			public BossRoutineType					RoutineType;
			public float							TypeValue;
			public float							CycleTime;
			public BossActionStruct[]				ActionList;
			public BossJumpbackDamage[]				JumpbackDamageList;
		}

		[Serializable]
		public class BurstAttackStruct{
			/// <summary>
			/// The sixteen flags, one per name from Attack01 to Attack16, are all on by default.
			/// </summary>
			public float		BurstAttackHPPercent				= 5.0f;
			public float		BurstAttackWaitTime					= 0.5f;
			
			public bool			EnableAttack01						= true;
			public bool			EnableAttack02						= true;
			public bool			EnableAttack03						= true;
			public bool			EnableAttack04						= true;
			public bool			EnableAttack05						= true;
			public bool			EnableAttack06						= true;
			public bool			EnableAttack07						= true;
			public bool			EnableAttack08						= true;
			public bool			EnableAttack09						= true;
			public bool			EnableAttack10						= true;
			public bool			EnableAttack11						= true;
			public bool			EnableAttack12						= true;
			public bool			EnableAttack13						= true;
			public bool			EnableAttack14						= true;
			public bool			EnableAttack15						= true;
			public bool			EnableAttack16						= true;
		}

		//ガーディアンにつける自動攻撃の（暫定）パラメータ用構造体
		[Serializable]
		public class TargetAttackParam{
			public		float		Distance;		//攻撃間隔

			public		float		WaitMin;		//ターン最小値
			public		float		WaitMax;		//ターン最大値

			//攻撃パターンの配分、モンスターはmother攻撃固以外は4パターンずつ
			//索敵した敵によって攻撃の方法が変わるのですが、暫定で配置しています
			public		float		Attack01Rate;
			public		float		Attack02Rate;
			public		float		Attack03Rate;
			public		float		Attack04Rate;
			public		float		Attack05Rate;
			public		float		Attack06Rate;
			public		float		Attack07Rate;
			public		float		Attack08Rate;
			public		float		Attack09Rate;
			public		float		Attack10Rate;
			public		float		Attack11Rate;
			public		float		Attack12Rate;
			public		float		Attack13Rate;
			public		float		Attack14Rate;
			public		float		Attack15Rate;
			public		float		Attack16Rate;
		}
	}

	/// <summary>
	/// One row of the skill table; No is the key GetGuardianSkillParametar matches, and SkillValue1
	/// is read only for RECOVER and INTERCEPT skills.
	/// </summary>
	[Serializable]
	public class GuardianSkillParametar
	{
        public string       Name;               // ガーディアンスキル帳　画面の表示名
        public int          No;                 // スキルの管理番号（編集上の制限で数式を於くことが出来なかったので運定入力）
        public Share.GUARDIAN_SKILL_TYPE Type;  // ビットマスク増加必要
        public int          SkillValue0;        // 付与された後に変化する数値1
        public int          SkillValue1;        // 付与された後に変化する数値2
		public string	    SkillInformation;   // スキルの詳細説明
	}
	
	[Serializable]
	public class AttackParamList {
		public		int						AttackParamID;
		public		BossParam.AttackParamStruct			Attack01Param;
		public		BossParam.AttackParamStruct			Attack02Param;
		public		BossParam.AttackParamStruct			Attack03Param;
		public		BossParam.AttackParamStruct			Attack04Param;
		public		BossParam.AttackParamStruct			Attack05Param;
		public		BossParam.AttackParamStruct			Attack06Param;
		public		BossParam.AttackParamStruct			Attack07Param;
		public		BossParam.AttackParamStruct			Attack08Param;
		public		BossParam.AttackParamStruct			Attack09Param;
		public		BossParam.AttackParamStruct			Attack10Param;
		public		BossParam.AttackParamStruct			Attack11Param;
		public		BossParam.AttackParamStruct			Attack12Param;
		public		BossParam.AttackParamStruct			Attack13Param;
		public		BossParam.AttackParamStruct			Attack14Param;
		public		BossParam.AttackParamStruct			Attack15Param;
		public		BossParam.AttackParamStruct			Attack16Param;
	}
	
	[Serializable]
	public class RoutineList{
		public		int					RoutineID;
		public		BossParam.BossRoutineStruct[]		Routine;
	}
	
	/// <summary>
	/// Each array must be assigned before its lookup runs, because scanning a null array throws
	/// NullReferenceException.
	/// </summary>
	public		BossParam[] BossParamData;
	public		AttackParamList[] BossAttackParams;
	public		RoutineList[] RoutineParams;
	public		GuardianSkillParametar[] GuardianSkillParams;
	
	public BossParam GetBossParam(int bossId)
	{
		// Callers must handle the null that is returned for an unknown bossId.
		foreach(BossParam param in BossParamData){
			if(param.BossID == bossId)
			{
				return param;
			}
		}
		return null;
	}

	// アイテムのスキルNOのリストから、合算したパラメータを取得
	public Share.GuardianAdjustmentInformation GetGuardianAdjustmentInfoFromSkills(int[] _skillNoList)
	{
		int hp = 0;
		int atk = 0;
		int spd = 0;
		int bearing = 0;
		int dfs = 0;
		int recoverValue = 0;
		int restart = 0;
		int interceptRate = 0;
		int interruptDamage = 0;
		int luck = 0;
		int coercion = 0;
		int enhancement = 0;
		
		// A null or empty list skips the loop, so the result carries only zeros.
		if( _skillNoList != null && _skillNoList.Length > 0 )
		{
			foreach(int skillNo in _skillNoList)
			{
				if(skillNo == 0) { continue; }	// 0 はスキル無しを表す

				// ガーディアンスキルパラメータテーブルから情報を収集
				BossData.GuardianSkillParametar skillParam = GetGuardianSkillParametar(skillNo);
				// Skill numbers that have no row in GuardianSkillParams are skipped without
				// notice.
				if(skillParam == null) { continue; }
				
				// Each occurrence adds again, so duplicates stack: with skill numbers {3, 3, 0},
				// where skill 3 is ATTACK with SkillValue0 10, atk becomes 20. Types that have no
				// case add nothing.
				switch(skillParam.Type)
				{
				case Share.GUARDIAN_SKILL_TYPE.HP:
					hp += skillParam.SkillValue0;
					break;
				
				case Share.GUARDIAN_SKILL_TYPE.ATTACK:
					atk += skillParam.SkillValue0;
					break;
	
				case Share.GUARDIAN_SKILL_TYPE.SPEED:
					spd += skillParam.SkillValue0;
					break;
				
				case Share.GUARDIAN_SKILL_TYPE.BEARING:
					bearing += skillParam.SkillValue0;
					break;
					
				case Share.GUARDIAN_SKILL_TYPE.GUARD:
					dfs += skillParam.SkillValue0;
					break;
					
				case Share.GUARDIAN_SKILL_TYPE.RECOVER:
					recoverValue += skillParam.SkillValue0;
					restart += skillParam.SkillValue1;
					break;
					
				case Share.GUARDIAN_SKILL_TYPE.INTERCEPT:
					interceptRate += skillParam.SkillValue0;
					interruptDamage += skillParam.SkillValue1;
					break;
					
				case Share.GUARDIAN_SKILL_TYPE.LUCK:
					luck += skillParam.SkillValue0;
					break;
					
				case Share.GUARDIAN_SKILL_TYPE.COERCION:
					coercion += skillParam.SkillValue0;
					break;
					
				case Share.GUARDIAN_SKILL_TYPE.ENHANCEMENT:
					enhancement += skillParam.SkillValue0;
					break;
	
				}
			}
		}
		// The arguments must stay in the order the Share.GuardianAdjustmentInformation constructor
		// expects.
		return new Share.GuardianAdjustmentInformation(hp, atk, spd, bearing, dfs, recoverValue, restart, interceptRate, interruptDamage, luck, coercion, enhancement);
	}

	public BossData.AttackParamList GetAttacParam(int id)
	{
		// Each entry's AttackParamID is read, so the array and its entries must not be null.
		for(int i=0 ; i < BossAttackParams.Length; ++i)
		{
			if(BossAttackParams[i].AttackParamID == id)
			{
				return BossAttackParams[i];
			}
		}
		return null;
	} 
	
	public BossParam.BossRoutineStruct[] GetRoutine(int id)
	{
		int  i;
		for(i=0 ; i< this.RoutineParams.Length;i++){
			if(this.RoutineParams[i].RoutineID == id)
			{
				// Returns the stored array itself, so changes the caller makes alter the table.
				return this.RoutineParams[i].Routine;
			}
		}
		return null;
	}
	
	// ガーディアンのスキルパラメータを取得
	public GuardianSkillParametar GetGuardianSkillParametar(int id)
	{
		// GetGuardianAdjustmentInfoFromSkills filters out 0 before calling here.
		foreach(GuardianSkillParametar skill in GuardianSkillParams){
			if(skill.No == id)
			{
				return skill;
			}
		}
		return null;
	}
}
