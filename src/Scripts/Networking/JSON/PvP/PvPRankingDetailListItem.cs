using UnityEngine;
using System.Collections.Generic;
using Ionic.Zlib;

namespace RS
{	
	/// <summary>
	/// One ranking row. ranking is the position in this ranking, and nationRank is a separate
	/// position by nation power.
	/// </summary>
	public class PvPRankingDetailListItem : JSONSupport
	{
		public PvPRankingDetailListItem ( Dictionary<string, object> data )
		{
			this.m_dict = data;
		}
		
		/// <summary>
		/// ランキング順位.
		/// </summary>
		public int ranking{
			get{
				return getInt ("ranking");	
			}
		}
		
		
		/// <summary>
		/// ランキングポイント.
		/// </summary>
		public int rankingPoint{
			get{
				return getInt ("rankingPoint");	
			}
		}
		
		
		/// <summary>
		/// 公開ID
		/// </summary>
		public int publicUserId{
			get{
				// Read as int here, as in PvPHistListItem.
				return getInt ("publicUserId");	
			}
		}
		
		
		/// <summary>
		/// ユーザー名
		/// </summary>
		public string userName{
			get{
				return getString ("userName");	
			}
		}
		
		
		/// <summary>
		/// 国力の順位
		/// </summary>
		public int nationRank{
			get{
				return getInt ("nationRank");	
			}
		}
		
		
		/// <summary>
		/// リーダー部隊番号
		/// </summary>
		public int leaderTroopsNo{
			get{
				return getInt ("leaderTroopsNo");	
			}
		}
		
		
		/// <summary>
		/// 自分
		/// </summary>
		public int isSelf{
			get{
				// Read as int, not bool, so using it in a condition needs an explicit comparison.
				return getInt ("isSelf");	
			}
		}
	}
}
