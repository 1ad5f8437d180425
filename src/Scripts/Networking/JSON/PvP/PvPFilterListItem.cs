using UnityEngine;
using System.Collections.Generic;
using Ionic.Zlib;

namespace RS
{
	/// <summary>
	/// One filter choice. Its type uses the same 1 to 3 values that select filterList1, filterList2
	/// and filterList3 in PvPRankingTypeListCntItem.
	/// </summary>
	public class PvPFilterListItem : JSONSupport
	{
		public PvPFilterListItem ( Dictionary<string, object> data )
		{
			this.m_dict = data;
		}
		
		/// <summary>
		/// フィルタタイプ
		/// 1: 期間
		/// 2: 国名
		/// 3: グループ
		/// </summary>
		public int type{
			get{
				return getInt ("type");	
			}
		}
		
		
		/// <summary>
		/// 絞り込みID
		/// ※グループの時は、0が返却されます
		/// </summary>
		public int id{
			get{
				return getInt ("id");	
			}
		}
		
		
		/// <summary>
		/// 表示名
		/// </summary>
		public string dispName{
			get{
				// Display text only; pick filters by type and id.
				return getString ("dispName");	
			}
		}
	}
}
