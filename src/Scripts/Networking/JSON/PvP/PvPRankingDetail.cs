/*
 * Read-only view over a ranking detail response. Scalar getters read keys of the wrapped
 * dictionary, and rankingList(idx) wraps the idx-th element of the rankingList array in a
 * PvPRankingDetailListItem.
 */
using UnityEngine;
using System.Collections.Generic;
using Ionic.Zlib;

namespace RS
{
	public class PvPRankingDetail : JSONSupport
	{
		public PvPRankingDetail ( Dictionary<string, object> data )
		{
			this.m_dict = data;
		}
		
		
		/// <summary>
		/// 集計日時
		/// </summary>
		public long countedDate{
			get{
				return getLong ("countedDate");	
			}
		}
		
		
		/// <summary>
		/// ランキングリストの数
		/// </summary>
		public int rankingListCnt{
			get{
				return getInt ("rankingListCnt");	
			}
		}
		
		/// <summary>
		/// idx is passed to getListItem unchecked; rankingListCnt is the matching count.
		/// </summary>
		public PvPRankingDetailListItem rankingList ( int idx )
		{
			return new PvPRankingDetailListItem (getListItem ("rankingList", idx));
		}
		
		
		/// <summary>
		/// 自分以外の開始番号
		/// </summary>
		public int startIdx{
			get{
				return getInt ("startIdx");	
			}
		}
	}
}
