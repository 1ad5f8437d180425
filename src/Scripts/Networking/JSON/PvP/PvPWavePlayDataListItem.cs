/*
 * Builds the per-wave play record that EndPvPBattleParam puts in its wavePlayDataList through
 * getDictionary, or wraps an existing dictionary. The building constructor first turns the troop
 * consumption and guardian skill lists into dictionaries. It then writes the wave scalars, five
 * numbered troop slots, guardian stats, wall and result fields, and each list with its count. The
 * class has no getters.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Ionic.Zlib;

namespace RS
{
	public class PvPWavePlayDataListItem : JSONSupport
	{
		public PvPWavePlayDataListItem ( Dictionary<string, object> data )
		{
			this.m_dict = data;
		}

		/// <summary>
		/// Every int argument is cast to long before boxing, so the dictionary holds only long
		/// values and the two List&lt;object&gt; arrays. Unboxing a boxed int as long would throw.
		/// </summary>
		public PvPWavePlayDataListItem( int waveTime, int spAttackCnt, int kingHp, int type, int troopsNo1, int troopsLvl1,
		                               int troopsSpSkillLvl1, int troopsWeaponNo1, int troopsLimitBreakCnt1,
		                               int troopsNo2, int troopsLvl2, int troopsSpSkillLvl2, int troopsWeaponNo2, int troopsLimitBreakCnt2,
		                               int troopsNo3, int troopsLvl3, int troopsSpSkillLvl3, int troopsWeaponNo3, int troopsLimitBreakCnt3,
		                               int troopsNo4, int troopsLvl4, int troopsSpSkillLvl4, int troopsWeaponNo4, int troopsLimitBreakCnt4,
		                               int troopsNo5, int troopsLvl5, int troopsSpSkillLvl5, int troopsWeaponNo5, int troopsLimitBreakCnt5,
		                               int guardianBossNo, int guardianAttack, int guardianHp, int guardianSpeed, int wallHp, int waveResult,
		                               List<PvPTroopsConsumePopulationListItem> troopsConsumePopulationList,
		                               List<PvPGuardianSkillListItem> guardianSkillList )
		{
			
			// A null list throws at Count before m_dict is created. An empty list yields an empty
			// array and a count of 0.
			List<object> tempTroopsConsumePopulationList = new List<object> ();
			for( int i = 0; i < troopsConsumePopulationList.Count; i ++ ){
				tempTroopsConsumePopulationList.Add( troopsConsumePopulationList[i].getDictionary() );
			}
			
			List<object> tempGuardianSkillList = new List<object> ();
			for( int i = 0; i < guardianSkillList.Count; i ++ ){
				tempGuardianSkillList.Add( guardianSkillList[i].getDictionary() );
			}
			
			// Dictionary.Add throws on a repeated key, so every key below must stay unique when
			// fields are added.
			m_dict = new Dictionary<string, object> ();
			m_dict.Add ( "waveTime", (long)waveTime );					
			m_dict.Add ( "spAttackCnt", (long)spAttackCnt );					
			m_dict.Add ( "kingHp", (long)kingHp );					
			m_dict.Add ( "type", (long)type );					
			// Slot n uses keys ending in n, and all five slots are written whatever values the
			// caller passes, so every record carries all five.
			m_dict.Add ( "troopsNo1", (long)troopsNo1 );					
			m_dict.Add ( "troopsLvl1", (long)troopsLvl1 );					
			m_dict.Add ( "troopsSpSkillLvl1", (long)troopsSpSkillLvl1 );					
			m_dict.Add ( "troopsWeaponNo1", (long)troopsWeaponNo1 );					
			m_dict.Add ( "troopsLimitBreakCnt1", (long)troopsLimitBreakCnt1 );					
			m_dict.Add ( "troopsNo2", (long)troopsNo2 );					
			m_dict.Add ( "troopsLvl2", (long)troopsLvl2 );					
			m_dict.Add ( "troopsSpSkillLvl2", (long)troopsSpSkillLvl2 );					
			m_dict.Add ( "troopsWeaponNo2", (long)troopsWeaponNo2 );					
			m_dict.Add ( "troopsLimitBreakCnt2", (long)troopsLimitBreakCnt2 );					
			m_dict.Add ( "troopsNo3", (long)troopsNo3 );					
			m_dict.Add ( "troopsLvl3", (long)troopsLvl3 );					
			m_dict.Add ( "troopsSpSkillLvl3", (long)troopsSpSkillLvl3 );					
			m_dict.Add ( "troopsWeaponNo3", (long)troopsWeaponNo3 );					
			m_dict.Add ( "troopsLimitBreakCnt3", (long)troopsLimitBreakCnt3 );					
			m_dict.Add ( "troopsNo4", (long)troopsNo4 );					
			m_dict.Add ( "troopsLvl4", (long)troopsLvl4 );					
			m_dict.Add ( "troopsSpSkillLvl4", (long)troopsSpSkillLvl4 );					
			m_dict.Add ( "troopsWeaponNo4", (long)troopsWeaponNo4 );					
			m_dict.Add ( "troopsLimitBreakCnt4", (long)troopsLimitBreakCnt4 );					
			m_dict.Add ( "troopsNo5", (long)troopsNo5 );					
			m_dict.Add ( "troopsLvl5", (long)troopsLvl5 );					
			m_dict.Add ( "troopsSpSkillLvl5", (long)troopsSpSkillLvl5 );					
			m_dict.Add ( "troopsWeaponNo5", (long)troopsWeaponNo5 );					
			m_dict.Add ( "troopsLimitBreakCnt5", (long)troopsLimitBreakCnt5 );					
			m_dict.Add ( "guardianBossNo", (long)guardianBossNo );					
			m_dict.Add ( "guardianAttack", (long)guardianAttack );					
			m_dict.Add ( "guardianHp", (long)guardianHp );					
			// guardianSpeed is taken as an int parameter, so only whole values can be recorded
			// here.
			m_dict.Add ( "guardianSpeed", (long)guardianSpeed );					
			m_dict.Add ( "wallHp", (long)wallHp );					
			m_dict.Add ( "waveResult", (long)waveResult );					
			// Counts come from the converted lists, so two consumption items give a
			// troopsConsumePopulationListCnt of 2 and the count cannot disagree with its array.
			m_dict.Add ( "troopsConsumePopulationListCnt", (long)tempTroopsConsumePopulationList.Count );					
			m_dict.Add ( "troopsConsumePopulationList", tempTroopsConsumePopulationList );					
			m_dict.Add ( "guardianSkillListCnt", (long)tempGuardianSkillList.Count );					
			m_dict.Add ( "guardianSkillList", tempGuardianSkillList );									
		}
	}
}
