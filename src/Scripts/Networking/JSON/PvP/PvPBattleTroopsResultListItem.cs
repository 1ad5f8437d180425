using UnityEngine;
using System.Collections.Generic;
using Ionic.Zlib;

namespace RS
{
	/// <summary>
	/// PvPBattleResultの編成部隊情報リスト
	/// </summary>
	public class PvPBattleTroopsResultListItem : JSONSupport
	{
		/// <summary>
		/// One entry of PvPBattleResult.troopsList, tied to a troop through uTroopsIdx.
		/// </summary>
		public PvPBattleTroopsResultListItem ( Dictionary<string, object> data)
		{
			this.m_dict = data;
		}
				
		/// <summary>
		/// 部隊固有ID
		/// </summary>
		/// <value>The u troops idx.</value>
		public long uTroopsIdx{
			get{
				return getLong ("uTroopsIdx");	
			}
		}
		
		
		/// <summary>
		/// 獲得した経験値
		/// </summary>
		/// <value>The exp.</value>
		public int exp{
			get{
				// exp is this battle's gain and expTotal the total after it, mirroring fameExp and
				// fameExpTotal.
				return getInt ("exp");	
			}
		}
		
		
		/// <summary>
		/// 現在の部隊経験値
		/// </summary>
		/// <value>The exp total.</value>
		public int expTotal{
			get{
				return getInt ("expTotal");	
			}
		}
		
		/// <summary>
		/// 獲得したレベル
		/// </summary>
		/// <value>The lvl.</value>
		public int lvl{
			get{
				return getInt ("lvl");	
			}
		}
	}
}
