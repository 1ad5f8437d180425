/*
 * Wraps a helper-list response. HelperList gives the server-sent count and per-index
 * HelperListItem views. Each item reads its fields from its own dictionary on access, with flags
 * kept as int values.
 */
using UnityEngine;
using System.Collections.Generic;

namespace RS {
	// ヘルパーリストレスポンス
	public class HelperList : JSONSupport {

		/// <summary>
		/// Stores the caller's dictionary reference; nothing is parsed until a property is read.
		/// </summary>
		public HelperList(Dictionary<string, object> a){
			m_dict = a;
		}

		// ヘルパーリスト取得数
		public int helperListCnt{
			get { return getInt("helperListCnt"); }
		}

		// ヘルパーリスト
		public HelperListItem helperList(int n){
			// Returns a new wrapper on every call; helperListCnt is the count the server sends for
			// this list.
			return new HelperListItem(getListItem("helperList", n));
		}
	}

	// ヘルパーリストアイテム
	public class HelperListItem : JSONSupport {

		public HelperListItem(Dictionary<string, object> a){
			m_dict = a;
		}

		// 公開ユーザID
		public int publicUserId{
			// Read as int; its type, like troopsNo and the level fields, matches EndBattleParam's
			// helper arguments.
			get { return getInt("publicUserId"); }
		}

		// ユーザ部隊番号
		public long uTroopsIdx{
			get { return getLong("uTroopsIdx"); }
		}

		// 部隊 No
		public int troopsNo{
			get { return getInt("troopsNo"); }
		}

		// 部隊レベル
		public int troopsLvl{
			get { return getInt("troopsLvl"); }
		}

		// 部隊 SP スキルレベル
		public int troopsSpSkillLvl{
			get { return getInt("troopsSpSkillLvl"); }
		}

		// 部隊装備武器 No
		public int troopsWeaponNo{
			get { return getInt("troopsWeaponNo"); }
		}

		// 部隊限界突破回数
		public int limitBreakCnt{
			get { return getInt("limitBreakCnt"); }
		}

		// フレンドか？
		public int isFriend{
			// Returned as an int, exactly as stored, rather than converted to bool; isUsedHelper
			// does the same.
			get { return getInt("isFriend"); }
		}

		// ユーザ名
		public string userName{
			get { return getString("userName"); }
		}

		// 国ランク
		public int nationRank{
			get { return getInt("nationRank"); }
		}

		// フレンドポイント
		public int friendPt{
			get { return getInt("friendPt"); }
		}

		// 使用中ヘルパーか？
		public int isUsedHelper{
			get { return getInt("isUsedHelper"); }
		}

		// 最終プレイ日時
		public long lastPlayDate{
			// Read as a long number with no unit conversion applied.
			get { return getLong("lastPlayDate"); }
		}
	}
}
