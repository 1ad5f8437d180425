/*
 * Wraps a drop-item response dictionary. Each dropItemList(n) call returns a per-entry view whose
 * fields are read from that entry on access.
 */
using UnityEngine;
using System.Collections.Generic;

namespace RS {
	// ドロップアイテムリストレスポンス
	public class DropItemList : JSONSupport {

		public DropItemList(Dictionary<string, object> a){
			m_dict = a;
		}

		// ドロップアイテムリスト取得数
		public int dropItemListCnt{
			get { return getInt("dropItemListCnt"); }
		}

		// ドロップアイテムリスト
		public DropItemListItem dropItemList(int n){
			// Creates a new DropItemListItem each call; dropItemListCnt is the server-sent count
			// that bounds n.
			return new DropItemListItem(getListItem("dropItemList", n));
		}

		// 使用人口
		public long population{
			// Read as long, matching the long population values in the quest stage list and the
			// end-battle request.
			get { return getLong("population"); }
		}

		// 進軍ジュエル
		public int continueJewel{
			get { return getInt("continueJewel"); }
		}
	}

	// ドロップアイテムリストアイテム
	public class DropItemListItem : JSONSupport {

		public DropItemListItem(Dictionary<string, object> a){
			m_dict = a;
		}

		// ウェーブ番号
		public int wave{
			get { return getInt("wave"); }
		}

		// ユニットタイプ
		public int unitType{
			get { return getInt("unitType"); }
		}

		// ユニット番号
		public int unitNo{
			get { return getInt("unitNo"); }
		}

		// ユニットドロップ種類
		public int dropType{
			get { return getInt("dropType"); }
		}

		// ドロップ値 1
		public int dropValue1{
			get { return getInt("dropValue1"); }
		}

		// ドロップ値 2
		public int dropValue2{
			get { return getInt("dropValue2"); }
		}
	}
}
