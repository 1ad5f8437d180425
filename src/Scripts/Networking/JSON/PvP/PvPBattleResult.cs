using UnityEngine;
using System.Collections.Generic;
using Ionic.Zlib;

namespace RS
{
	public class PvPBattleResult : JSONSupport
	{
		/// <summary>
		/// Every property reads its key on each access; nothing is cached.
		/// </summary>
		public PvPBattleResult ( Dictionary<string, object> data )
		{
			this.m_dict = data;
		}
		
		
		/// <summary>
		/// PvPの結果
		/// 0: 負け
		/// 1: 勝ち
		/// </summary>
		/// <value>The pvp result.</value>
		public int pvpResult{
			get{
				return getInt ("pvpResult");	
			}
		}
		
		
		/// <summary>
		/// 獲得したファーム経験値
		/// </summary>
		/// <value>The fame exp.</value>
		public int fameExp{
			get{
				// fameExp is the gain from this battle and fameExpTotal the value after it.
				// gold/goldTotal and rankingPt/rankingPtTotal pair the same way.
				return getInt ("fameExp");	
			}
		}
		
		
		/// <summary>
		/// 現在のファーム経験値
		/// </summary>
		/// <value>The fame exp total.</value>
		public int fameExpTotal{
			get{
				return getInt ("fameExpTotal");	
			}
		}
		
		
		/// <summary>
		/// 新しくなったファームランク
		/// 上昇しなかった場合は、0が設定される
		/// </summary>
		/// <value>The rank.</value>
		public int rank{
			get{
				return getInt ("rank");	
			}
		}
		
		
		/// <summary>
		/// GETしたMarket資金
		/// </summary>
		/// <value>The gold.</value>
		public int gold{
			get{
				return getInt ("gold");	
			}
		}
		
		
		/// <summary>
		/// 新しくなったMarket資金の値
		/// </summary>
		/// <value>The gold total.</value>
		public int goldTotal{
			get{
				return getInt ("goldTotal");	
			}
		}
		
		
		/// <summary>
		/// 達成したランキングポイント(報酬等)
		/// </summary>
		/// <value>The ranking point achieve.</value>
		public int rankingPtAchieve{
			get{
				return getInt ("rankingPtAchieve");	
			}
		}
		
		
		/// <summary>
		/// 獲得したランキングポイント
		/// </summary>
		/// <value>The ranking point.</value>
		public int rankingPt{
			get{
				return getInt ("rankingPt");	
			}
		}
		
		
		/// <summary>
		/// SRポイント現在値
		/// </summary>
		/// <value>The ranking point total.</value>
		public int rankingPtTotal{
			get{
				return getInt ("rankingPtTotal");	
			}
		}		
		
		
		/// <summary>
		/// 編成部隊リスト数を取得.
		/// </summary>
		public int troopsListCnt{
			get{
				// This is the bound for troopsList: a valid idx runs from 0 to troopsListCnt - 1.
				return getInt ("troopsListCnt");	
			}
		}
		
		
		/// <summary>
		/// 編成部隊情報リスト.
		/// </summary>
		public PvPBattleTroopsResultListItem troopsList( int idx )
		{
			// Each call builds a new wrapper; nothing is cached.
			return new PvPBattleTroopsResultListItem ( getListItem ( "troopsList", idx ) );
		}
	}
}
