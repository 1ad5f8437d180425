/*
 * Models one castle wall of a defense formation, which holds either a guardian (a positive
 * guardian uid) or up to TOP_TROOPS_NUM troop uids in fixed slots. Every slot read and write
 * treats a guardian wall as having no slots. Placing a uid already on the wall swaps slots instead
 * of duplicating it. Troop and guardian records are resolved through ShareTroopsDB and
 * ShareDefenseDB.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Share
{
	[Serializable]
	public class CastleWallInformation
	{
		#region[Const]
		public const int TOP_TROOPS_NUM = 5;
		#endregion[Const]

		[SerializeField] int no;					//!< ベース番号
		[SerializeField] int guardian;				//!< ガーディアンになっているUID
		[SerializeField] int[] troopsUids;			//!< 兵士のUIDセット
		[SerializeField] int addHp;

		#region[Constructor]
		public CastleWallInformation(int _no, int _guardianUid, int[] _troopsUidSet) {
			no = _no;
			guardian = _guardianUid;
			troopsUids = new int[TOP_TROOPS_NUM];
			// Copies at most five uids and leaves missing slots at 0; _troopsUidSet must not be
			// null.
			for(int i = 0; i < TOP_TROOPS_NUM && i < _troopsUidSet.Length; i++) {
				troopsUids[i] = _troopsUidSet[i];
			}
		}
		#endregion[Constructor]

		//!< 城壁箇所
		//!< 外で変更があるので非const
		public int index { get { return no; } }

		//!< 城壁番号
		public int wallNo { get { return no + 1; } }

		//!< 城壁のガーディアン
		//!< 外で変更があるので非const
		public int guardianUid { get { return guardian; } set { guardian = value; } }
		public bool isGuardian { get { return guardian > 0; } }

		[Obsolete("Use DefenseInformation.GetCastleWallAdditionHp instead.")]
		public int cnAddHp { get { return addHp; } }

		// 兵器のUIDセットを返す
		public int[] GetTroopsUids() {
			if (isGuardian) { return null; } // ガーディアンの時はnull

			var retArray = troopsUids;
			// Returns a copy, so changing the result leaves the wall untouched; a guardian wall
			// gives null.
			return retArray.Select(a => a).ToArray();
		}

		//!< 指定番号の兵器のUIDを返す
		public int GetTroopsUid(int tpNo) {
			if (!isGuardian && 0 <= tpNo && tpNo < TOP_TROOPS_NUM) {
				return troopsUids[tpNo];
			}
			return 0;
		}

		//!< 指定番号へ兵器のUIDをセットする(重複した場合は入れ替える)
		//!< -1を返した場合は入れ替えは発生していない
		public int SetTroopsUid(int index, int uid) {
			if (!isGuardian && 0 <= index && index < TOP_TROOPS_NUM) {

				// Example: with slots 10,20,30,0,0, SetTroopsUid(0, 30) finds 30 at slot 2, moves
				// 10 there and puts 30 in slot 0, giving 30,20,10,0,0 and returning 2. A uid of 0
				// or below is never found, so it simply overwrites the slot.
				int samec = FindSlotIndex(uid);

				if (samec == index) { return -1; }

				if (samec == -1) {
					troopsUids[index] = uid;
					return -1;
				}
				else {
					troopsUids[samec] = troopsUids[index]; // toの防衛兵器を重複個所にセット
					troopsUids[index] = uid; // Userが操作した防衛兵器をセット
					return samec;
				}
			}
			return -1;
		}

		// 重複している箇所の配列番号を返す
		// 未検出の場合は-1を返す
		public int FindSlotIndex(int uid) {
			if (isGuardian) { return -1; }
			if (uid <= 0) { return -1; }
			for (int i = 0; i < TOP_TROOPS_NUM; i++) {
				if (uid == troopsUids[i]) {
					return i;
				}
			}
			return -1;
		}

		// 指定番号の兵器データを返す
		public TroopsData GetTroops(int tpNo) {
			var UID = GetTroopsUid(tpNo);
			if (UID <= 0) {
				return null;
			}
			return ShareTroopsDB.inst.GetTroopsDataByUid(UID);
		}

		//!< 兵器データのセットを返す
		public TroopsData[] GetTroops() {
			// Always returns five entries; empty slots, unresolved uids and every slot of a
			// guardian wall are null.
			return Enumerable.Range(0, TOP_TROOPS_NUM).Select(v => GetTroops(v)).ToArray();
		}

		// 防衛データのセット
		public int SetTroopsData(int index, TroopsData troops) {
			return SetTroopsUid(index, troops.Uid);
		}

		// 指定箇所を返す
		// 未検出の場合は-1を返す
		public int FindSlotIndex(TroopsData troops) {
			return FindSlotIndex(troops.Uid);
		}

		// ガーディアン
		public GuardianData getGuardianData() {
			return ShareDefenseDB.ins.GetGuardianDataByUid(guardian);
		}

		// 引数の配列番号のコストを除いた、コスト値を返す
		// 負値の場合は計算しない
		public int GetCost(int _exceptTroopsNo = -1) {

			if (isGuardian) { return 0; }

			int costSum = 0;
			for (int i = 0; i < TOP_TROOPS_NUM; i++) {
				if (i == _exceptTroopsNo) { continue; }
				TroopsData troops = GetTroops(i);
				if (troops == null) { continue; }
				// Sums the LeaderPoint of resolved troops only; a guardian wall costs 0, and a
				// negative index excludes nothing.
				costSum += troops.TroopsParam.LeaderPoint;
			}

			return costSum;
		}

		public int[] BaseNos(int _exceptTroopsNo = -1)
		{
			if (isGuardian) { return new int[0] ; }

			var baseNos = new System.Collections.Generic.List<int>();
			for (int i = 0; i < TOP_TROOPS_NUM; i++) {
				if (i == _exceptTroopsNo) { continue; }
				TroopsData troops = GetTroops(i);
				if (troops == null) { continue; }
				baseNos.Add(troops.TroopsParam.Level1No);
			}

			return baseNos.ToArray();
		}

		public static void Swap(CastleWallInformation _w1, CastleWallInformation _w2) {
			// Exchanges only the guardian uid and the troop array reference; no and addHp stay, so
			// each wall keeps its position and number.
			int tempGuardian = _w1.guardian;
			_w1.guardian = _w2.guardian;
			_w2.guardian = tempGuardian;

			int[] tempUidSet = _w1.troopsUids;
			_w1.troopsUids = _w2.troopsUids;
			_w2.troopsUids = tempUidSet;
		}
	}
}
