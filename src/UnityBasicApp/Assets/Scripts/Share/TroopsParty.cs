/*
 * Holds one five-slot party of troop UIDs, where slot 0 is the leader and slots 1 to 4 are the sub
 * officers; UIDs of 0 or below count as empty slots. SetTroopsUid and its leader and sub wrappers
 * move a UID that is already in the party by swapping it, so a setter never places the same
 * positive UID twice. The cost, sortie gauge and base-number totals turn each slot into TroopsData
 * through ShareTroopsDB and skip slots that give null.
 */
using System;
using System.Linq;

namespace Share
{
	/// <summary>
	/// 兵士編成情報
	/// </summary>
	[Serializable]
	public class TroopsPartyInformation
	{
		/// <summary>
		/// パーティの大きさ
		/// </summary>
		public const int	MAX_PARTY_SIZE = 5;

		/// <summary>
		///  編成No
		/// </summary>
		[UnityEngine.SerializeField]
		private int		m_partyNo;

		/// <summary>
		/// 兵ID 
		/// </summary>
		[UnityEngine.SerializeField]
		private int[]	m_troopsUids = new int[MAX_PARTY_SIZE];
		
		public TroopsPartyInformation( int partyNo )
		{
			m_partyNo = partyNo;
		}
		/// <summary>
		/// 初期化用
		/// </summary>
		public TroopsPartyInformation( int partyNo, int[] troopsUids )
		{
			m_partyNo = partyNo;
			// Copies at most five UIDs. A shorter array leaves the remaining slots at 0, and a
			// null array throws.
			for ( int i = 0; i < MAX_PARTY_SIZE && i < troopsUids.Length; ++i )
			{
				m_troopsUids[i] = troopsUids[i];
			}
		}		
	
		/// <summary>
		/// 編成No
		/// </summary>
		public int	PartyNo {
			// One-based number for display; PartyIndex is the stored zero-based value.
			get	{	return m_partyNo + 1;	}
		}

		/// <summary>
		///  編成No
		/// </summary>
		public int	PartyIndex {
			get {	return m_partyNo;	}
		}
		/// <summary>
		/// 指揮官の兵UID
		/// </summary>
		public int	LeaderTroopsUid {
			get	{	return m_troopsUids[0];			}
			private set	{	m_troopsUids[0] = value; 		}
		}
	
		public int[] GetTroopsUids() {
			
			int[] trpIds = m_troopsUids;
			// Returns a copy, so callers cannot change the party through the array they get.
			return (from trpId in trpIds 
				select 
					trpId)
				.ToArray();
		}

		public int[] GetSubTroopsUids() {
			return (from trpId in m_troopsUids.Skip(1)
				select 
					trpId)
				.ToArray();
		}
		
		/// <summary>
		/// この編成partyの指揮官のIDをセットする
		/// 指揮官に限って、コスト最大制約を無視してセットできる
		/// </summary>
		public int SetLeaderTroopsUid(int troopsUid) {
			return SetTroopsUid(0,troopsUid);
		}
		
		/// <summary>
		/// この編成partyの副官のIDを取得する
		/// </summary>
		public int GetSubTroopsUid( int index ) {
			// Sub index 0 maps to slot 1; an index outside 0 to 3 falls outside the slots and
			// gives 0.
			return GetTroopsUid( index + 1 );
		}
		
		/// <summary>
		/// この編成partyの副官のIDをセットする
		/// </summary>
		public int SetSubTroopsUid( int index, int troopsUid ) {
			return SetTroopsUid( index + 1, troopsUid );
		}		
		
		/// <summary>
		/// この編成party内の指定パーティインデックスの位置の兵士のIDを取得する
		/// </summary>
		public int GetTroopsUid(int partyIndex) {
			if ( 0 <= partyIndex && partyIndex < MAX_PARTY_SIZE )
			{
				return m_troopsUids[partyIndex];
			}
			return 0;
		}			
		
		/// <summary>
		/// この編成party内の指定パーティインデックスの位置に兵士のIDをセットする
		/// </summary>
		/// <returns>
		/// 入れ替えが起きた場合は元のスロット番号、それ以外は -1
		/// </returns>
		public int SetTroopsUid(int partyIndex, int troopsUid) {
			if ( 0 <= partyIndex && partyIndex < MAX_PARTY_SIZE )
			{
				// Swap example: with [10,20,30,0,0], SetTroopsUid(0,30) finds 30 in slot 2. Slot 2
				// receives 10 and slot 0 receives 30, giving [30,20,10,0,0], and the call returns
				// 2. An index outside 0 to 4 changes nothing and returns -1.
				int srcPartyIndex = FindSlotIndex(troopsUid);
				if ( srcPartyIndex == partyIndex )
				{
					// 同じ場所を指定していたら何もしない
					return -1;
				}
				if ( srcPartyIndex == -1 )
				{
					m_troopsUids[partyIndex] = troopsUid;
					return -1;
				}
				 else
				{
					m_troopsUids[srcPartyIndex] = m_troopsUids[partyIndex];
					m_troopsUids[partyIndex]	= troopsUid;
					
					return srcPartyIndex;
				}
			}
			return -1;
		}					
		/// <summary>
		/// このパーティ編成の指定した兵士UIDを埋めているスロット番号を検索する
		/// </summary>
		public int FindSlotIndex(int troopsUid) {
			// A UID of 0 or below is never found, so setting 0 just writes it into the target slot
			// and clears that slot.
			if ( troopsUid <= 0 )
			{
				return -1;
			}
			for ( int i = 0; i < MAX_PARTY_SIZE; ++i )
			{
				if ( troopsUid == m_troopsUids[i] )
				{
					return i;
				}
			}
			return -1;
		}
		
		/// <summary>
		/// 指揮官、着任官が除外した兵隊コストを計算する
		/// </summary>
		public int GetCost(int excludeCmdIndex = -1)
		{
			int costSum = 0;
			for(int i=0; i<MAX_PARTY_SIZE; ++i ) {
				// 除外指定士官ならカウントしない
				if ( i == excludeCmdIndex )
				{
					// Skipping the excluded slot lets a caller total the leader points of the
					// others, for example to check cost with one officer left out.
					continue;
				}	
					
				TroopsData trpDatData = this.GetTroopsData(i);
				if ( trpDatData == null ) {
					continue;
				}
				costSum += trpDatData.TroopsParam.LeaderPoint;
			}
			return costSum;
		}
		
		/// <summary>
		/// 出撃ゲージ
		/// 減少スキルは絡まない
		/// </summary>
		public int GetSortieGauge()
		{
			int sortieGauge = 0;
			for(int i=0; i < MAX_PARTY_SIZE; ++i ) {				
				TroopsData trpDatData = this.GetTroopsData(i);
				if ( trpDatData == null ) {
					continue;
				}
				sortieGauge += trpDatData.TownSortieGauge;
			}
			return sortieGauge;
		}
		
		public void GetSortieGaugeWithSkill( out int sortieGauge, out bool isAvailableCost )
		{
			// Unlike GetSortieGauge, this delegates to GameDataHolder, which also reports whether
			// the cost is available.
			GameDataHolder.Instance.GetSortieGaugeInParty(this, out sortieGauge, out isAvailableCost);
		}

		/// <summary>
		/// 除外指定以外の兵士のレベル１兵士IDの一覧を返す
		/// </summary>
		public int[] BaseNos(int excludeCmdIndex = -1)
		{
			System.Collections.Generic.List<int> lst = new System.Collections.Generic.List<int>();
			
			for(int i=0; i<MAX_PARTY_SIZE; ++i ) {
				// 除外指定士官ならカウントしない
				if ( i == excludeCmdIndex )
				{
					continue;
				}	
					
				TroopsData trpDatData = this.GetTroopsData(i);
				if ( trpDatData == null ) {
					continue;
				}
				lst.Add(trpDatData.TroopsParam.Level1No);
			}
			return lst.ToArray();
		}
		
		/// <summary>
		/// この編成party内の指定パーティインデックスの位置の兵士のパラメータを取得する
		/// </summary>
		public TroopsData GetTroopsData(int partyIndex){
			int uid					= GetTroopsUid(partyIndex);
			// Empty and out-of-range slots pass UID 0. The totals in this class treat a null
			// result as an empty slot.
			return ShareTroopsDB.inst.GetTroopsDataByUid(uid);
		}		
		
		/// <summary>
		/// この編成party内の全スロットの兵士のパラメータを取得する
		/// </summary>
		public TroopsData[] GetTroopsDataSet(){
			// The result always has five entries, in slot order, and may contain nulls.
			return (from partyIndex in Enumerable.Range(0, MAX_PARTY_SIZE)
				select 
					GetTroopsData(partyIndex))
				.ToArray();
		}		
	}
}
