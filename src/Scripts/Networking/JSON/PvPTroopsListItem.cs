using UnityEngine;
using System.Collections.Generic;
using Ionic.Zlib;

namespace RS
{
	/// <summary>
	/// Per-troop entry sent in EndPvPBattleParam's troopsList.
	/// </summary>
	public class PvPTroopsListItem : JSONSupport
	{
		public PvPTroopsListItem ( Dictionary<string, object> data )
		{
			this.m_dict = data;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RS.PvPTroopsListItem"/> class.
		/// テスト用コンストラクタ
		/// 出撃終了ログ送信用の値の作成
		/// 出撃した部隊毎の情報を取得して、部隊リストを作成する
		/// </summary>
		/// <param name="uTroopsIdx">U troops index.</param>
		/// <param name="troopsNo">Troops no.</param>
		/// <param name="troopsLvl">Troops lvl.</param>
		/// <param name="troopsSpAttackLvl">Troops sp attack lvl.</param>
		/// <param name="troopsWeaponNo">Troops weapon no.</param>
		/// <param name="troopsLimitBreakCnt">Troops limit break count.</param>
		public PvPTroopsListItem( long uTroopsIdx, int troopsNo, int troopsLvl, int troopsSpAttackLvl, int troopsWeaponNo,
		                         int troopsLimitBreakCnt)
		{		
			
			// uTroopsIdx is already long, and the int values are widened so every number in the
			// map is a boxed long. This key is troopsSpAttackLvl, whereas PvPWavePlayDataListItem
			// sends troopsSpSkillLvlN.
			Dictionary<string, object> data = new Dictionary<string, object>();
			data.Add ("uTroopsIdx", uTroopsIdx );
			data.Add ("troopsNo", (long)troopsNo );
			data.Add ("troopsLvl", (long)troopsLvl );
			data.Add ("troopsSpAttackLvl", (long)troopsSpAttackLvl );
			data.Add ("troopsWeaponNo", (long)troopsWeaponNo );
			data.Add ("troopsLimitBreakCnt", (long)troopsLimitBreakCnt );
			this.m_dict = data;
		}
	}
}
