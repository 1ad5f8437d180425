/*
 * Read-only views over a battle-result response dictionary. Each property looks up its key through
 * the JSONSupport getters only when it is read. troopsList(n) wraps the nth element of the
 * troopsList array in its own item view.
 */
using UnityEngine;
using System.Collections.Generic;

namespace RS {
	// 戦闘結果レスポンス（クエスト）
	public class BattleResult : JSONSupport {

		public BattleResult(Dictionary<string, object> a){
			// Keeps a reference to the caller's dictionary, not a copy, so later changes to it
			// show through the properties.
			m_dict = a;
		}

		// 獲得フレンドポイント
		public int friendPt{
			get { return getInt("friendPt"); }
		}

		// 獲得提督経験値
		public int fameExp{
			get { return getInt("fameExp"); }
		}

		// 総獲得提督経験値
		public int fameExpTotal{
			get { return getInt("fameExpTotal"); }
		}

		// 提督ランク
		public int rank{
			get { return getInt("rank"); }
		}

		// 獲得ゴールド
		public int gold{
			get { return getInt("gold"); }
		}

		// 総獲得ゴールド
		public int goldTotal{
			get { return getInt("goldTotal"); }
		}

		// ユーザ部隊取得数
		public int troopsListCnt{
			// Comes from the server's count key, not from the stored list's length.
			get { return getInt("troopsListCnt"); }
		}

		// ユーザ部隊リスト
		public BattleTroopsResultListItem troopsList(int n){
			// Builds a new wrapper on every call around whatever getListItem returns for index n.
			return new BattleTroopsResultListItem(getListItem("troopsList", n));
		}
	}

	// ユーザ部隊リストアイテム（クエスト）
	public class BattleTroopsResultListItem : JSONSupport {

		public BattleTroopsResultListItem(Dictionary<string, object> a){
			m_dict = a;
		}

		// ユーザ部隊番号
		public long uTroopsIdx{
			get { return getLong("uTroopsIdx"); }
		}

		// 部隊 No
		public int troopsNo{
			get { return getInt("troopsNo"); }
		}

		// 獲得部隊経験値
		public int exp{
			get { return getInt("exp"); }
		}

		// 総獲得部隊経験値
		public int expTotal{
			get { return getInt("expTotal"); }
		}

		// 部隊レベル
		public int lvl{
			get { return getInt("lvl"); }
		}
	}
}
