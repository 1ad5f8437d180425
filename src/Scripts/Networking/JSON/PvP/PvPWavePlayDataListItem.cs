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
			this.data = data;
		}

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
			
			List<object> tempTroopsConsumePopulationList = new List<object> ();
			for( int i = 0; i < troopsConsumePopulationList.Count; i ++ ){
				tempTroopsConsumePopulationList.Add( troopsConsumePopulationList[i].getDictionary() );
			}
			
			List<object> tempGuardianSkillList = new List<object> ();
			for( int i = 0; i < guardianSkillList.Count; i ++ ){
				tempGuardianSkillList.Add( guardianSkillList[i].getDictionary() );
			}
			
			data = new Dictionary<string, object> ();
			data.Add ( "waveTime", (long)waveTime );					
			data.Add ( "spAttackCnt", (long)spAttackCnt );					
			data.Add ( "kingHp", (long)kingHp );					
			data.Add ( "type", (long)type );					
			data.Add ( "troopsNo1", (long)troopsNo1 );					
			data.Add ( "troopsLvl1", (long)troopsLvl1 );					
			data.Add ( "troopsSpSkillLvl1", (long)troopsSpSkillLvl1 );					
			data.Add ( "troopsWeaponNo1", (long)troopsWeaponNo1 );					
			data.Add ( "troopsLimitBreakCnt1", (long)troopsLimitBreakCnt1 );					
			data.Add ( "troopsNo2", (long)troopsNo2 );					
			data.Add ( "troopsLvl2", (long)troopsLvl2 );					
			data.Add ( "troopsSpSkillLvl2", (long)troopsSpSkillLvl2 );					
			data.Add ( "troopsWeaponNo2", (long)troopsWeaponNo2 );					
			data.Add ( "troopsLimitBreakCnt2", (long)troopsLimitBreakCnt2 );					
			data.Add ( "troopsNo3", (long)troopsNo3 );					
			data.Add ( "troopsLvl3", (long)troopsLvl3 );					
			data.Add ( "troopsSpSkillLvl3", (long)troopsSpSkillLvl3 );					
			data.Add ( "troopsWeaponNo3", (long)troopsWeaponNo3 );					
			data.Add ( "troopsLimitBreakCnt3", (long)troopsLimitBreakCnt3 );					
			data.Add ( "troopsNo4", (long)troopsNo4 );					
			data.Add ( "troopsLvl4", (long)troopsLvl4 );					
			data.Add ( "troopsSpSkillLvl4", (long)troopsSpSkillLvl4 );					
			data.Add ( "troopsWeaponNo4", (long)troopsWeaponNo4 );					
			data.Add ( "troopsLimitBreakCnt4", (long)troopsLimitBreakCnt4 );					
			data.Add ( "troopsNo5", (long)troopsNo5 );					
			data.Add ( "troopsLvl5", (long)troopsLvl5 );					
			data.Add ( "troopsSpSkillLvl5", (long)troopsSpSkillLvl5 );					
			data.Add ( "troopsWeaponNo5", (long)troopsWeaponNo5 );					
			data.Add ( "troopsLimitBreakCnt5", (long)troopsLimitBreakCnt5 );					
			data.Add ( "guardianBossNo", (long)guardianBossNo );					
			data.Add ( "guardianAttack", (long)guardianAttack );					
			data.Add ( "guardianHp", (long)guardianHp );					
			data.Add ( "guardianSpeed", (long)guardianSpeed );					
			data.Add ( "wallHp", (long)wallHp );					
			data.Add ( "waveResult", (long)waveResult );					
			data.Add ( "troopsConsumePopulationListCnt", (long)tempTroopsConsumePopulationList.Count );					
			data.Add ( "troopsConsumePopulationList", tempTroopsConsumePopulationList );					
			data.Add ( "guardianSkillListCnt", (long)tempGuardianSkillList.Count );					
			data.Add ( "guardianSkillList", tempGuardianSkillList );									
		}
	}
}
