/*
 * Builds request dictionaries for the end of a quest battle. The typed constructors turn their
 * arguments into a Dictionary<string, object>. Nested item objects are flattened to their
 * dictionaries with getDictionary and stored as List<object>, with a ...Cnt key derived from each
 * list's length. Every number is boxed as long. The one-argument constructors instead wrap a
 * dictionary that already exists.
 */
using UnityEngine;
using System.Collections.Generic;

namespace RS {
	// 戦闘終了パラメータ（クエスト）
	public class EndBattleParam : JSONSupport {

		public EndBattleParam(Dictionary<string, object> a){
			m_dict = a;
		}

		public EndBattleParam(long consumePopulation, long consumePopulationContinued, int clearTime, int endType, int helperPublicUserId, long uTroopsIdx, int helperTroopsNo, int helperTroopsLvl, int helperTroopsSpSkillLvl, int helperTroopsWeaponNo, int helperTroopsLimitBreakCnt, List<WavePlayDataListItem> wavePlayDataList, List<TroopsListItem> troopsList){
			// Flattens the nested items first. A null list throws on .Count, while an empty list
			// yields an empty List<object> with a count of 0.
			var tmpwavePlayDataList = new List<object>();
			for(int i=0; i<wavePlayDataList.Count; i++){
				tmpwavePlayDataList.Add(wavePlayDataList[i].getDictionary());
			}
			var tmptroopsList = new List<object>();
			for(int i=0; i<troopsList.Count; i++){
				tmptroopsList.Add(troopsList[i].getDictionary());
			}
			m_dict = new Dictionary<string, object>();
			m_dict.Add("consumePopulation", consumePopulation);
			m_dict.Add("consumePopulationContinued", consumePopulationContinued);
			// int arguments are widened to long, so every numeric value in the dictionary has the
			// same boxed type; the long arguments are stored as they are.
			m_dict.Add("clearTime", (long)clearTime);
			m_dict.Add("endType", (long)endType);
			m_dict.Add("helperPublicUserId", (long)helperPublicUserId);
			m_dict.Add("uTroopsIdx", uTroopsIdx);
			m_dict.Add("helperTroopsNo", (long)helperTroopsNo);
			m_dict.Add("helperTroopsLvl", (long)helperTroopsLvl);
			m_dict.Add("helperTroopsSpSkillLvl", (long)helperTroopsSpSkillLvl);
			m_dict.Add("helperTroopsWeaponNo", (long)helperTroopsWeaponNo);
			m_dict.Add("helperTroopsLimitBreakCnt", (long)helperTroopsLimitBreakCnt);
			// Each count comes from the flattened list itself, so it always matches. For example,
			// three waves give wavePlayDataListCnt 3 and a three-element wavePlayDataList.
			m_dict.Add("wavePlayDataListCnt", (long)tmpwavePlayDataList.Count);
			m_dict.Add("wavePlayDataList", tmpwavePlayDataList);
			m_dict.Add("troopsListCnt", (long)tmptroopsList.Count);
			m_dict.Add("troopsList", tmptroopsList);
		}
	}

	// ウェーブプレイデータリストアイテム（クエスト）
	public class WavePlayDataListItem : JSONSupport {

		public WavePlayDataListItem(Dictionary<string, object> a){
			m_dict = a;
		}

		/// <summary>
		/// Builds one wave's entry with the same pattern as EndBattleParam: every int is widened to
		/// long, and the per-troop population items are flattened with their count.
		/// </summary>
		public WavePlayDataListItem(int wave, int waveTime, int spSkillCnt, int friendSpSkillCnt, int kingHp, List<TroopsConsumePopulationListItem> troopsConsumePopulationList){
			var tmptroopsConsumePopulationList = new List<object>();
			for(int i=0; i<troopsConsumePopulationList.Count; i++){
				tmptroopsConsumePopulationList.Add(troopsConsumePopulationList[i].getDictionary());
			}
			m_dict = new Dictionary<string, object>();
			m_dict.Add("wave", (long)wave);
			m_dict.Add("waveTime", (long)waveTime);
			m_dict.Add("spSkillCnt", (long)spSkillCnt);
			m_dict.Add("friendSpSkillCnt", (long)friendSpSkillCnt);
			m_dict.Add("kingHp", (long)kingHp);
			// Derived from the flattened list, so an empty input gives 0.
			m_dict.Add("troopsConsumePopulationListCnt", (long)tmptroopsConsumePopulationList.Count);
			m_dict.Add("troopsConsumePopulationList", tmptroopsConsumePopulationList);
		}
	}

	// ユーザ部隊消費人口リストアイテム（クエスト）
	public class TroopsConsumePopulationListItem : JSONSupport {

		public TroopsConsumePopulationListItem(Dictionary<string, object> a){
			m_dict = a;
		}

		/// <summary>
		/// Both values are already long, so they are stored without casts.
		/// </summary>
		public TroopsConsumePopulationListItem(long uTroopsIdx, long troopsConsumePopulation){
			m_dict = new Dictionary<string, object>();
			m_dict.Add("uTroopsIdx", uTroopsIdx);
			m_dict.Add("troopsConsumePopulation", troopsConsumePopulation);
		}
	}

	// 編成部隊リストアイテム（クエスト）
	public class TroopsListItem : JSONSupport {

		public TroopsListItem(Dictionary<string, object> a){
			m_dict = a;
		}

		/// <summary>
		/// Every int field is widened to long; the argument order mirrors the helperTroops...
		/// parameters of EndBattleParam.
		/// </summary>
		public TroopsListItem(long uTroopsIdx, int troopsNo, int troopsLvl, int troopsSpSkillLvl, int troopsWeaponNo, int troopsLimitBreakCnt){
			m_dict = new Dictionary<string, object>();
			m_dict.Add("uTroopsIdx", uTroopsIdx);
			m_dict.Add("troopsNo", (long)troopsNo);
			m_dict.Add("troopsLvl", (long)troopsLvl);
			m_dict.Add("troopsSpSkillLvl", (long)troopsSpSkillLvl);
			m_dict.Add("troopsWeaponNo", (long)troopsWeaponNo);
			m_dict.Add("troopsLimitBreakCnt", (long)troopsLimitBreakCnt);
		}
	}
}
