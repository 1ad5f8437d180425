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
			this.data = data;
		}
		public EndPvPBattleParam ( long pvpId, int publicUserId, int uPartyIdx, int pvpResult, int clearTime, int kingHpTotal, long consumePopulation,
			int destructWallCnt, List<PvPWavePlayDataListItem> wavePlayDataList, List<PvPTroopsListItem> troopsList )
				{
			
					List<object> tempWavePlayDataList = new List<object> ();
					for( int i = 0; i < wavePlayDataList.Count; i ++ ){
						tempWavePlayDataList.Add( wavePlayDataList[i].getDictionary() );
					}
					
					List<object> tempTroopsList = new List<object> ();
					for( int i = 0; i < troopsList.Count; i ++ ){
						tempTroopsList.Add( troopsList[i].getDictionary() );
					}
			
					data = new Dictionary<string, object> ();
					data.Add ( "pvpId", pvpId );					
					data.Add ( "publicUserId", (long)publicUserId );					
					data.Add ( "uPartyIdx", (long)uPartyIdx );					
					data.Add ( "pvpResult", (long)pvpResult );					
					data.Add ( "clearTime", (long)clearTime );					
					data.Add ( "kingHpTotal", (long)kingHpTotal );					
					data.Add ( "consumePopulation", consumePopulation );					
					data.Add ( "destructWallCnt", (long)destructWallCnt );					
					data.Add ( "wavePlayDataListCnt", (long)tempWavePlayDataList.Count );					
					data.Add ( "wavePlayDataList", tempWavePlayDataList );					
					data.Add ( "troopsListCnt", (long)tempTroopsList.Count );					
					data.Add ( "troopsList", tempTroopsList );					
		}
	}
}
