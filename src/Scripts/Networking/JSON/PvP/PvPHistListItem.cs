using UnityEngine;
using System;
using System.Collections.Generic;
using Ionic.Zlib;

namespace RS
{
	/// <summary>
	/// One battle history row, used by both the offense and the defense lists of PvPHistory. Each
	/// row carries results, ranks and party data for both sides.
	/// </summary>
	public class PvPHistListItem : JSONSupport
	{
		
		public PvPHistListItem ( Dictionary<string, object> data )
		{
			this.m_dict = data;
		}
		
		/// <summary>
		/// Read as long, matching the long pvpId that EndPvPBattleParam sends.
		/// </summary>
		public long pvpId{
			get{
				return getLong ("pvpId");	
			}
		}
		
		
		/// <summary>
		/// 国民番号
		/// </summary>
		/// <value>The public user identifier.</value>
		public int publicUserId{
			// Read as int here, while EndPvPBattleParam widens its int to long before sending.
			get{
				return getInt ("publicUserId");	
			}
		}
		
		
		/// <summary>
		/// ユーザー名
		/// </summary>
		/// <value>The name of the user.</value>
		public string userName{
			get{
				return getString ("userName");	
			}
		}
		
		
		/// <summary>
		/// 攻撃結果
		/// 0: 負け
		/// 1: 勝ち
		/// </summary>
		/// <value>The off PVP result.</value>
		public int offPvpResult{
			get{
				// offPvpResult and defPvpResult are separate keys. One row holds both outcomes, so
				// read the side you need directly.
				return getInt ("offPvpResult");	
			}
		}
		
		
		/// <summary>
		/// 攻撃結果詳細(国力増減の詳細：未使用)
		/// </summary>
		/// <value>The off PVP result detail.</value>
		public int offPvpResultDetail{
			get{
				return getInt ("offPvpResultDetail");	
			}
		}
		
		
		/// <summary>
		/// 攻撃の国力順位
		/// </summary>
		/// <value>The off nation rank.</value>
		public int offNationRank{
			get{
				// Nation rank and ranking rank are different orders, so offNationRank and
				// offRankingRank are not interchangeable. The same holds for the def pair.
				return getInt ("offNationRank");	
			}
		}
		
		
		/// <summary>
		/// 攻撃のランキング順位
		/// </summary>
		/// <value>The off ranking rank.</value>
		public int offRankingRank{
			get{
				return getInt ("offRankingRank");	
			}
		}
		
		
		/// <summary>
		/// 防衛結果
		/// 0: 負け
		/// 1: 勝ち
		/// </summary>
		/// <value>The def PVP result.</value>
		public int defPvpResult{
			get{
				return getInt ("defPvpResult");	
			}
		}
		
		
		/// <summary>
		/// 防衛結果詳細(国力増減の詳細：未使用)
		/// </summary>
		/// <value>The def PVP result detail.</value>
		public int defPvpResultDetail{
			get{
				return getInt ("defPvpResultDetail");	
			}
		}
		
		
		/// <summary>
		/// 防衛の国力順位
		/// </summary>
		/// <value>The def nation rank.</value>
		public int defNationRank{
			get{
				return getInt ("defNationRank");	
			}
		}
		
		
		/// <summary>
		/// 防衛のランキング順位
		/// </summary>
		/// <value>The def ranking rank.</value>
		public int defRankingRank{
			get{
				return getInt ("defRankingRank");	
			}
		}
		
		/// <summary>
		/// 対象ランキングID.
		/// </summary>
		public int rankingId{
			get{
				// rankingId names the ranking this battle counted toward, and rankingPt holds the
				// points from it.
				return getInt ("rankingId");	
			}
		}

		/// <summary>
		/// 実行状態.
		/// </summary>
		public int isExecRankingId{
			get{
				return getInt ("isExecRankingId");	
			}
		}

		/// <summary>
		/// 取得ランキングポイント.
		/// </summary>
		public int rankingPt{
			get{
				return getInt ("rankingPt");	
			}
		}

		/// <summary>
		/// 日時.
		/// </summary>
		public long date{
			get{
				// Read as long; elapseTime is a separate int key and is not derived from it.
				return getLong ("date");	
			}
		}


		/// <summary>
		/// 経過時間
		/// </summary>
		/// <value>The elapse time.</value>
		public int elapseTime{
			get{
				return getInt ("elapseTime");	
			}
		}
		
		
		/// <summary>
		/// 消費国力
		/// </summary>
		/// <value>The population.</value>
		public int population{
			get{
				// Read as int, whereas EndPvPBattleParam sends consumePopulation as long.
				return getInt ("population");	
			}
		}
		
		
		/// <summary>
		/// キングのHP
		/// </summary>
		/// <value>The king hp.</value>
		public int kingHp{
			get{
				return getInt ("kingHp");	
			}
		}
		
		
		/// <summary>
		/// NEWフラグ
		/// 0: 未閲覧
		/// 1: 閲覧済
		/// </summary>
		/// <value>The is new.</value>
		public int isNew{
			get{
				return getInt ("isNew");	
			}
		}
		
		
		/// <summary>
		/// ウェーブ情報リスト数
		/// </summary>
		/// <value>The wave list cnt.</value>
		public int waveListCnt{
			get{
				// This is the bound for waveList: a valid idx runs from 0 to waveListCnt - 1.
				return getInt ("waveListCnt");	
			}
		}
		
		
		/// <summary>
		/// ウェーブ情報リスト数分取得.
		/// </summary>
		/// <returns>The wave list item.</returns>
		/// <param name="idx">Index.</param>
		public PvPWaveListItem waveList( int idx )
		{
			// Each call builds a new PvPWaveListItem; nothing is cached.
			return new PvPWaveListItem ( getListItem ( "waveList", idx ) );
		}
		
		
		/// <summary>
		/// リーダー部隊No
		/// </summary>
		/// <value>The leader troops no.</value>
		public int leaderTroopsNo{
			// The troop fields run in parallel. The leader uses the leaderTroops prefix, and sub
			// troop N uses suffix N for N from 1 to 4. For example, troop 2 is troopsLvl2,
			// troopsSpAttackLvl2, troopsWeaponNo2 and troopsLimitBreakCnt2.
			get{
				return getInt ("leaderTroopsNo");	
			}
		}
		
		
		/// <summary>
		/// サブ部隊1No
		/// サブ部隊が未設定の場合は、0がセットされてくる
		/// </summary>
		/// <value>The troops no1.</value>
		public int troopsNo1{
			get{
				// Check for 0 here before using the Lvl, SpAttackLvl, WeaponNo and LimitBreakCnt
				// fields with the same suffix.
				return getInt ("troopsNo1");	
			}
		}
		
		
		/// <summary>
		/// サブ部隊2No
		/// サブ部隊が未設定の場合は、0がセットされてくる
		/// </summary>
		/// <value>The troops no2.</value>
		public int troopsNo2{
			get{
				return getInt ("troopsNo2");	
			}
		}
		
		
		/// <summary>
		/// サブ部隊3No
		/// サブ部隊が未設定の場合は、0がセットされてくる
		/// </summary>
		/// <value>The troops no3.</value>
		public int troopsNo3{
			get{
				return getInt ("troopsNo3");	
			}
		}
		
		
		/// <summary>
		/// サブ部隊4No
		/// サブ部隊が未設定の場合は、0がセットされてくる
		/// </summary>
		/// <value>The troops no4.</value>
		public int troopsNo4{
			get{
				return getInt ("troopsNo4");	
			}
		}
		
		
		/// <summary>
		/// リーダー部隊Lv
		/// </summary>
		/// <value>The leader troops lvl.</value>
		public int leaderTroopsLvl{
			get{
				return getInt ("leaderTroopsLvl");	
			}
		}
		
		
		/// <summary>
		/// サブ部隊1Lv
		/// </summary>
		/// <value>The troops lvl1.</value>
		public int troopsLvl1{
			get{
				return getInt ("troopsLvl1");	
			}
		}
		
		
		/// <summary>
		/// サブ部隊2Lv
		/// </summary>
		/// <value>The troops lvl2.</value>
		public int troopsLvl2{
			get{
				return getInt ("troopsLvl2");	
			}
		}
		
		
		/// <summary>
		/// サブ部隊3Lv
		/// </summary>
		/// <value>The troops lvl3.</value>
		public int troopsLvl3{
			get{
				return getInt ("troopsLvl3");	
			}
		}
		
		
		/// <summary>
		/// サブ部隊4Lv
		/// </summary>
		/// <value>The troops lvl4.</value>
		public int troopsLvl4{
			get{
				return getInt ("troopsLvl4");	
			}
		}
		
		
		/// <summary>
		/// リーダー部隊SPアタック属性
		/// </summary>
		/// <value>The leader troops sp attack lvl.</value>
		public int leaderTroopsSpAttackLvl{
			get{
				return getInt ("leaderTroopsSpAttackLvl");	
			}
		}
		
		
		/// <summary>
		/// サブ部隊1SPアタック属性
		/// </summary>
		/// <value>The troops sp attack lvl1.</value>
		public int troopsSpAttackLvl1{
			get{
				return getInt ("troopsSpAttackLvl1");	
			}
		}
		
		
		/// <summary>
		/// サブ部隊2SPアタック属性
		/// </summary>
		/// <value>The troops sp attack lvl2.</value>
		public int troopsSpAttackLvl2{
			get{
				return getInt ("troopsSpAttackLvl2");	
			}
		}
		
		
		/// <summary>
		/// サブ部隊3SPアタック属性
		/// </summary>
		/// <value>The troops sp attack lvl3.</value>
		public int troopsSpAttackLvl3{
			get{
				return getInt ("troopsSpAttackLvl3");	
			}
		}
		
		
		/// <summary>
		/// サブ部隊4SPアタック属性
		/// </summary>
		/// <value>The troops sp attack lvl4.</value>
		public int troopsSpAttackLvl4{
			get{
				return getInt ("troopsSpAttackLvl4");	
			}
		}
		
		
		/// <summary>
		/// リーダー部隊武器No
		/// </summary>
		/// <value>The leader troops weapon no.</value>
		public int leaderTroopsWeaponNo{
			get{
				return getInt ("leaderTroopsWeaponNo");	
			}
		}
		
		
		/// <summary>
		/// サブ部隊1武器No
		/// </summary>
		/// <value>The troops weapon no1.</value>
		public int troopsWeaponNo1{
			get{
				return getInt ("troopsWeaponNo1");	
			}
		}
		
		
		/// <summary>
		/// サブ部隊2武器No
		/// </summary>
		/// <value>The troops weapon no2.</value>
		public int troopsWeaponNo2{
			get{
				return getInt ("troopsWeaponNo2");	
			}
		}
		
		
		/// <summary>
		/// サブ部隊3武器No
		/// </summary>
		/// <value>The troops weapon no3.</value>
		public int troopsWeaponNo3{
			get{
				return getInt ("troopsWeaponNo3");	
			}
		}
		
		
		/// <summary>
		/// サブ部隊4武器No
		/// </summary>
		/// <value>The troops weapon no4.</value>
		public int troopsWeaponNo4{
			get{
				return getInt ("troopsWeaponNo4");	
			}
		}
		
		
		/// <summary>
		/// リーダー部隊限界突破数
		/// </summary>
		/// <value>The leader troops limit break count.</value>
		public int leaderTroopsLimitBreakCnt{
			get{
				return getInt ("leaderTroopsLimitBreakCnt");	
			}
		}
		
		
		/// <summary>
		/// サブ部隊1限界突破数
		/// </summary>
		/// <value>The troops limit break count1.</value>
		public int troopsLimitBreakCnt1{
			get{
				return getInt ("troopsLimitBreakCnt1");	
			}
		}
		
		
		/// <summary>
		/// サブ部隊2限界突破数
		/// </summary>
		/// <value>The troops limit break count2.</value>
		public int troopsLimitBreakCnt2{
			get{
				return getInt ("troopsLimitBreakCnt2");	
			}
		}
		
		/// <summary>
		/// サブ部隊3限界突破数
		/// </summary>
		/// <value>The troops limit break count3.</value>
		public int troopsLimitBreakCnt3{
			get{
				return getInt ("troopsLimitBreakCnt3");	
			}
		}
		
		
		/// <summary>
		/// サブ部隊4限界突破数
		/// </summary>
		/// <value>The troops limit break count4.</value>
		public int troopsLimitBreakCnt4{
			get{
				return getInt ("troopsLimitBreakCnt4");	
			}
		}
		
		
		/// <summary>
		/// 守護獣No
		/// </summary>
		/// <value>The guardian boss no.</value>
		public int guardianBossNo{
			get{
				// These guardian fields describe one guardian, and guardianSpeed is the only
				// double in this item.
				return getInt ("guardianBossNo");	
			}
		}
		
		
		/// <summary>
		/// 守護獣Attack
		/// </summary>
		/// <value>The guardian attack.</value>
		public int guardianAttack{
			get{
				return getInt ("guardianAttack");	
			}
		}
		
		
		/// <summary>
		/// 守護獣Hp
		/// </summary>
		/// <value>The guardian hp.</value>
		public int guardianHp{
			get{
				return getInt ("guardianHp");	
			}
		}
		
		
		/// <summary>
		/// 守護獣Speed
		/// </summary>
		/// <value>The guardian speed.</value>
		public double guardianSpeed{
			get{
				// Read as double, so casting it to int drops the fraction; for example, 1.5
				// becomes 1.
				return getDouble ("guardianSpeed");	
			}
		}
		
		
		/// <summary>
		/// 守護獣固有スキルのリスト数
		/// </summary>
		/// <value>The guardian skill list cnt.</value>
		public int guardianSkillListCnt{
			get{
				// This is the bound for guardianSkillList: a valid idx runs from 0 to
				// guardianSkillListCnt - 1.
				return getInt ("guardianSkillListCnt");	
			}
		}
		
		
		/// <summary>
		/// 守護獣固有スキルのリスト数分取得
		/// </summary>
		/// <returns>The guardian skill list item.</returns>
		/// <param name="idx">Index.</param>
		public PvPGuardianSkillListItem guardianSkillList( int idx )
		{
			return new PvPGuardianSkillListItem ( getListItem ( "guardianSkillList", idx ) );
		}
		
		
		/// <summary>
		/// 作戦リスト数
		/// </summary>
		/// <value>The use plan list cnt.</value>
		public int usePlanListCnt{
			get{
				// This is the bound for usePlanLis.
				return getInt ("usePlanListCnt");	
			}
		}
		
		
		/// <summary>
		/// 作戦リスト数分取得
		/// </summary>
		/// <returns>The use plan lis.</returns>
		/// <param name="idx">Index.</param>
		public PvPUsePlanListItem usePlanLis( int idx )
		{
			// Reads the usePlanList key and builds a new wrapper on each call.
			return new PvPUsePlanListItem ( getListItem ( "usePlanList", idx ) );
		}
		
	}
}
