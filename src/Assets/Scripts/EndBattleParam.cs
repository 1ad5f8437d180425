using UnityEngine;
using System.Collections.Generic;

namespace RS {
	// 戦闘終了パラメータ（クエスト）
	public class EndBattleParam : JSONSupport {

		public EndBattleParam(Dictionary<string, object> a){
			_dictionary = a;
		}

		public EndBattleParam(long consumePopulation, long consumePopulationContinued, int clearTime, int endType, int helperPublicUserId, long uTroopsIdx, int helperTroopsNo, int helperTroopsLvl, int helperTroopsSpSkillLvl, int helperTroopsWeaponNo, int helperTroopsLimitBreakCnt, List<WavePlayDataListItem> wavePlayDataList, List<TroopsListItem> troopsList){
			var tmpwavePlayDataList = new List<object>();
			for(int i=0; i<wavePlayDataList.Count; i++){
				tmpwavePlayDataList.Add(wavePlayDataList[i].getDictionary());
			}
			var tmptroopsList = new List<object>();
			for(int i=0; i<troopsList.Count; i++){
				tmptroopsList.Add(troopsList[i].getDictionary());
			}
			_dictionary = new Dictionary<string, object>();
			_dictionary.Add("consumePopulation", consumePopulation);
			_dictionary.Add("consumePopulationContinued", consumePopulationContinued);
			_dictionary.Add("clearTime", (long)clearTime);
			_dictionary.Add("endType", (long)endType);
			_dictionary.Add("helperPublicUserId", (long)helperPublicUserId);
			_dictionary.Add("uTroopsIdx", uTroopsIdx);
			_dictionary.Add("helperTroopsNo", (long)helperTroopsNo);
			_dictionary.Add("helperTroopsLvl", (long)helperTroopsLvl);
			_dictionary.Add("helperTroopsSpSkillLvl", (long)helperTroopsSpSkillLvl);
			_dictionary.Add("helperTroopsWeaponNo", (long)helperTroopsWeaponNo);
			_dictionary.Add("helperTroopsLimitBreakCnt", (long)helperTroopsLimitBreakCnt);
			_dictionary.Add("wavePlayDataListCnt", (long)tmpwavePlayDataList.Count);
			_dictionary.Add("wavePlayDataList", tmpwavePlayDataList);
			_dictionary.Add("troopsListCnt", (long)tmptroopsList.Count);
			_dictionary.Add("troopsList", tmptroopsList);
		}
	}

	// ウェーブプレイデータリストアイテム（クエスト）
	public class WavePlayDataListItem : JSONSupport {

		public WavePlayDataListItem(Dictionary<string, object> a){
			_dictionary = a;
		}

		public WavePlayDataListItem(int wave, int waveTime, int spSkillCnt, int friendSpSkillCnt, int kingHp, List<TroopsConsumePopulationListItem> troopsConsumePopulationList){
			var tmptroopsConsumePopulationList = new List<object>();
			for(int i=0; i<troopsConsumePopulationList.Count; i++){
				tmptroopsConsumePopulationList.Add(troopsConsumePopulationList[i].getDictionary());
			}
			_dictionary = new Dictionary<string, object>();
			_dictionary.Add("wave", (long)wave);
			_dictionary.Add("waveTime", (long)waveTime);
			_dictionary.Add("spSkillCnt", (long)spSkillCnt);
			_dictionary.Add("friendSpSkillCnt", (long)friendSpSkillCnt);
			_dictionary.Add("kingHp", (long)kingHp);
			_dictionary.Add("troopsConsumePopulationListCnt", (long)tmptroopsConsumePopulationList.Count);
			_dictionary.Add("troopsConsumePopulationList", tmptroopsConsumePopulationList);
		}
	}

	// ユーザ部隊消費人口リストアイテム（クエスト）
	public class TroopsConsumePopulationListItem : JSONSupport {

		public TroopsConsumePopulationListItem(Dictionary<string, object> a){
			_dictionary = a;
		}

		public TroopsConsumePopulationListItem(long uTroopsIdx, long troopsConsumePopulation){
			_dictionary = new Dictionary<string, object>();
			_dictionary.Add("uTroopsIdx", uTroopsIdx);
			_dictionary.Add("troopsConsumePopulation", troopsConsumePopulation);
		}
	}

	// 編成部隊リストアイテム（クエスト）
	public class TroopsListItem : JSONSupport {

		public TroopsListItem(Dictionary<string, object> a){
			_dictionary = a;
		}

		public TroopsListItem(long uTroopsIdx, int troopsNo, int troopsLvl, int troopsSpSkillLvl, int troopsWeaponNo, int troopsLimitBreakCnt){
			_dictionary = new Dictionary<string, object>();
			_dictionary.Add("uTroopsIdx", uTroopsIdx);
			_dictionary.Add("troopsNo", (long)troopsNo);
			_dictionary.Add("troopsLvl", (long)troopsLvl);
			_dictionary.Add("troopsSpSkillLvl", (long)troopsSpSkillLvl);
			_dictionary.Add("troopsWeaponNo", (long)troopsWeaponNo);
			_dictionary.Add("troopsLimitBreakCnt", (long)troopsLimitBreakCnt);
		}
	}
}
