/*
 * Builds the request dictionary for ending a PvP battle, or wraps one already built. The building
 * constructor turns each wave and troop item into a dictionary with getDictionary, then stores the
 * scalars, the two lists and their counts under fixed keys.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Ionic.Zlib;


namespace RS
{
	public class EndPvPBattleParam : JSONSupport
	{
		
		public EndPvPBattleParam ( Dictionary<string, object> data )
		{
			this.m_dict = data;
		}
		public EndPvPBattleParam ( long pvpId, int publicUserId, int uPartyIdx, int pvpResult, int clearTime, int kingHpTotal, long consumePopulation,
			int destructWallCnt, List<PvPWavePlayDataListItem> wavePlayDataList, List<PvPTroopsListItem> troopsList )
				{
			
					// The counts written below come from these lists, so 3 wave items give a
					// wavePlayDataListCnt of 3. A null list throws at Count before m_dict is
					// created.
					List<object> tempWavePlayDataList = new List<object> ();
					for( int i = 0; i < wavePlayDataList.Count; i ++ ){
						tempWavePlayDataList.Add( wavePlayDataList[i].getDictionary() );
					}
					
					List<object> tempTroopsList = new List<object> ();
					for( int i = 0; i < troopsList.Count; i ++ ){
						tempTroopsList.Add( troopsList[i].getDictionary() );
					}
			
					m_dict = new Dictionary<string, object> ();
					m_dict.Add ( "pvpId", pvpId );					
					// Each int is widened to long, so every integer entry has the same boxed type
					// as pvpId and consumePopulation. Unboxing an object to long fails if it holds
					// a boxed int.
					m_dict.Add ( "publicUserId", (long)publicUserId );					
					m_dict.Add ( "uPartyIdx", (long)uPartyIdx );					
					m_dict.Add ( "pvpResult", (long)pvpResult );					
					m_dict.Add ( "clearTime", (long)clearTime );					
					m_dict.Add ( "kingHpTotal", (long)kingHpTotal );					
					m_dict.Add ( "consumePopulation", consumePopulation );					
					m_dict.Add ( "destructWallCnt", (long)destructWallCnt );					
					m_dict.Add ( "wavePlayDataListCnt", (long)tempWavePlayDataList.Count );					
					m_dict.Add ( "wavePlayDataList", tempWavePlayDataList );					
					m_dict.Add ( "troopsListCnt", (long)tempTroopsList.Count );					
					m_dict.Add ( "troopsList", tempTroopsList );					
		}
	}
}
