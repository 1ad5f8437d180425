/*
 * Read-only views over a quest-list response. Normal, special and technical quests are three
 * separate arrays that share the QuestListItem type, each with its own count key. Each quest item
 * in turn exposes a stageList of QuestStageListItem, so a stage is reached in two indexed steps,
 * such as normalQuestList(i).stageList(j).
 */
using UnityEngine;
using System.Collections.Generic;

namespace RS {
	// クエストリストレスポンス
	public class QuestList : JSONSupport {

		/// <summary>
		/// Keeps the given dictionary by reference and reads keys lazily through JSONSupport.
		/// </summary>
		public QuestList(Dictionary<string, object> a){
			m_dict = a;
		}

		// 通常クエスト数
		public int normalQuestListCnt{
			get { return getInt("normalQuestListCnt"); }
		}

		// 通常クエストリスト
		public QuestListItem normalQuestList(int n){
			// Builds a fresh wrapper each call; the special and technical accessors below differ
			// only in key name.
			return new QuestListItem(getListItem("normalQuestList", n));
		}

		// スペシャルクエスト数
		public int specialQuestListCnt{
			get { return getInt("specialQuestListCnt"); }
		}

		// スペシャルクエストリスト
		public QuestListItem specialQuestList(int n){
			return new QuestListItem(getListItem("specialQuestList", n));
		}

		// テクニカルクエスト数
		public int technicalQuestListCnt{
			get { return getInt("technicalQuestListCnt"); }
		}

		// テクニカルクエストリスト
		public QuestListItem technicalQuestList(int n){
			return new QuestListItem(getListItem("technicalQuestList", n));
		}
	}

	// クエストリストアイテム
	public class QuestListItem : JSONSupport {

		public QuestListItem(Dictionary<string, object> a){
			m_dict = a;
		}

		// クエスト No
		public int questNo{
			get { return getInt("questNo"); }
		}

		// クエスト制覇済み？
		public int isClear{
			get { return getInt("isClear"); }
		}

		// 新しいクエスト？
		public int isNew{
			get { return getInt("isNew"); }
		}

		// ボーナスクエスト？
		public int isBonus{
			get { return getInt("isBonus"); }
		}

		// ボーナス内容
		public int bonusType{
			get { return getInt("bonusType"); }
		}

		// 残時間：クエストの残タイムスタンプ
		public long questEndDate{
			// Read as a raw long with no conversion.
			get { return getLong("questEndDate"); }
		}

		// ボーナスレート
		public double bonusRate{
			// The only field read with getDouble.
			get { return getDouble("bonusRate"); }
		}

		// 残時間：ボーナスの残タイムスタンプ
		public long bonusEndDate{
			get { return getLong("bonusEndDate"); }
		}

		// ステージリスト取得数
		public int stageListCnt{
			get { return getInt("stageListCnt"); }
		}

		// ステージリスト
		public QuestStageListItem stageList(int n){
			// Index j reads from this quest's own stageList, bounded by stageListCnt.
			return new QuestStageListItem(getListItem("stageList", n));
		}
	}

	// ステージリストアイテム
	public class QuestStageListItem : JSONSupport {

		public QuestStageListItem(Dictionary<string, object> a){
			m_dict = a;
		}

		// ステージ No
		public int stageNo{
			get { return getInt("stageNo"); }
		}

		// ステージクリア？
		public int isClear{
			get { return getInt("isClear"); }
		}

		// ステージが新規追加された？
		public int isNew{
			get { return getInt("isNew"); }
		}

		// ウェーブ数
		public int waveCnt{
			get { return getInt("waveCnt"); }
		}

		// 消費人口
		public long population{
			// A long, like the population fields in DropItemList and EndBattleParam.
			get { return getLong("population"); }
		}

		// ステージ初回クリア時ボーナス制限消費人口
		public long restrictPopulation{
			get { return getLong("restrictPopulation"); }
		}

		// ステージ初回クリア時ボーナス制限解放時間
		public int restrictTimeLimit{
			get { return getInt("restrictTimeLimit"); }
		}
	}
}
