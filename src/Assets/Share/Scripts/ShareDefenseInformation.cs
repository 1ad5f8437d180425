/*
 * Holds a three-wall defense formation and answers questions across all walls: total cost, the
 * deployed troop uids and the guardian uid. Walls are reached by index through GetCastelWallInfo
 * or in order by enumeration, while wall level and castle cost come from ShareFactoryDB.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Share
{
	[Serializable]
	public class DefenseInformation : IEnumerable<CastleWallInformation>
	{
		#region[Const]
		public const int CASTLEWALL_NUM = 3;
		#endregion[Const]

		[SerializeField] int formationLevel;
		[SerializeField] CastleWallInformation[] castleWallSet;

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		#region[Constructor]
		public DefenseInformation(CastleWallInformation wall1, CastleWallInformation wall2, CastleWallInformation wall3, int fmLv = 0) {
			formationLevel = fmLv;

			castleWallSet = new CastleWallInformation[CASTLEWALL_NUM];
			castleWallSet[0] = wall1;
			castleWallSet[1] = wall2;
			castleWallSet[2] = wall3;
		}
		#endregion[Constructor]

		#region[Properties]
		//!< 城壁のレベル
		public int wallCnLevel {
			get {
				// A stored level of 0 or below counts as unset, so the factory's current defense
				// level is used instead.
				if(formationLevel <= 0) {
					var defData = ShareFactoryDB.Instance.GetDefenseData();
					return defData.Level;
				}
				return formationLevel;
			}
		}

		//!< 領主の所持金　城壁のRPに作用
		public int castleCost { get { return ShareFactoryDB.Instance.GetCastleData().SoldierProduction; } }
		#endregion[Properties]

		// 指定の城壁格納兵器データを返す
		public CastleWallInformation GetCastelWallInfo(int wallIndex) {
			// An index outside 0 to CASTLEWALL_NUM - 1 gives null.
			if (0 <= wallIndex && wallIndex < CASTLEWALL_NUM) {
				return castleWallSet[wallIndex];
			}
			return null;
		}

		public int GetCastleWallAdditionHp(int wallIndex)
		{
			return ShareDefenseDB.ins.GetCastleWallAdditionHp(GetCastelWallInfo(wallIndex), wallCnLevel);
		}

		public int GetCost(int _exceptWallNo = -1, int _exceptTroopsNo = -1) {
			// Example: GetCost(1, -1) skips wall 1 entirely and GetCost(1, 2) counts wall 1
			// without slot 2, while a troop index given with wall -1 is ignored.
			if (_exceptWallNo == -1) { _exceptTroopsNo = -1; }

			int sum = 0;
			for(int i = 0; i < CASTLEWALL_NUM; i++) {
				if (i == _exceptWallNo && _exceptTroopsNo == -1) { continue; }
				sum += GetCastelWallInfo(i).GetCost(i == _exceptWallNo ? _exceptTroopsNo : -1);
			}
			return sum;
		}

		//!< 引数は変更元
		public void SwapWall(int _wall1, int _wall2) {
			// Both indices must be 0 to CASTLEWALL_NUM - 1 because they index the array directly;
			// the wall contents swap while the wall objects stay in place.
			CastleWallInformation.Swap(castleWallSet[_wall1], castleWallSet[_wall2]);
		}

		//!< UID取得
		public int[] TroopsUids(int _exceptWallNo = -1, int _exceptTroopsNo = -1) {
			System.Collections.Generic.List<int> tempUidSet = new List<int>();
			// The exclusion applies only when both indices are 0 or above. Guardian walls and
			// slots whose uid resolves to no troop data add nothing.
			if (_exceptWallNo < 0 || _exceptTroopsNo < 0) { _exceptWallNo = -1; _exceptTroopsNo = -1; }

			for (var wallIndex = 0; wallIndex < CASTLEWALL_NUM; wallIndex++) {
				var wallInfo = GetCastelWallInfo(wallIndex);
				if(wallInfo.isGuardian) { continue; }
				for (var troopsIndex = 0; troopsIndex < CastleWallInformation.TOP_TROOPS_NUM; troopsIndex++) {
					//!< ignoreにヒットしたら次へ
					if(wallIndex == _exceptWallNo && troopsIndex == _exceptTroopsNo) { continue; }
					TroopsData data = wallInfo.GetTroops(troopsIndex);
					if(data == null) { continue; }
					tempUidSet.Add(data.Uid);
				}
			}
			return tempUidSet.ToArray();
		}

		public int GetGuardianUid() {
			// Uid of the first guardian wall in enumeration order, or 0 when there is none.
			var card = this.FirstOrDefault(v => v != null && v.isGuardian);
			return (card != null) ? card.guardianUid : 0;
		}

		public IEnumerator<CastleWallInformation> GetEnumerator()
		{
			for (int i = 0; i < CASTLEWALL_NUM; ++i)
				yield return castleWallSet[i];
		}
	}
}
