/*
 * Read-only view over one ranking type entry: its name, the caller's rank, a default filter and
 * four filter lists. Each list has a count getter and an index accessor that wraps the idx-th
 * element as a PvPFilterListItem. One list is general and three are numbered by filter type.
 */
using UnityEngine;
using System.Collections.Generic;
using Ionic.Zlib;

namespace RS
{
	public class PvPRankingTypeListCntItem : JSONSupport
	{
		public PvPRankingTypeListCntItem ( Dictionary<string, object> data )
		{
			this.m_dict = data;
		}
		
		/// <summary>
		/// ランキングの種類
		/// </summary>
		public int rankingType{
			get{
				return getInt ("rankingType");	
			}
		}
		
		
		/// <summary>
		/// ランキングの種類名
		/// </summary>
		public string rankingTypeName{
			get{
				return getString ("rankingTypeName");	
			}
		}
		
		
		/// <summary>
		/// 自分の順位（未参加時：0）
		/// </summary>
		public int rank{
			get{
				return getInt ("rank");	
			}
		}
		
		
		/// <summary>
		/// 標準の絞り込みID
		/// </summary>
		public int defaultFilter{
			get{
				return getInt ("defaultFilter");	
			}
		}
		
		
		/// <summary>
		/// 標準の絞り込みID
		/// defaultFilter=1:defaultFilterId = filterList1idx
		/// defaultFilter=2:defaultFilterId = filterList2idx
		/// defaultFilter=3:defaultFilterId = filterList3idx
		/// </summary>
		public int defaultFilterId{
			get{
				return getInt ("defaultFilterId");	
			}
		}
		
		
		/// <summary>
		/// 絞り込み条件リスト数
		/// </summary>
		public int rankFilterListCnt{
			get{
				return getInt ("rankFilterListCnt");	
			}
		}
		
		/// <summary>
		/// This accessor reads the key rankFilterList. The numbered accessors below read
		/// filterList1 to filterList3, without the rank prefix, so accessor names and keys do not
		/// match one-to-one.
		/// </summary>
		public PvPFilterListItem rankFilterList ( int idx )
		{
			return new PvPFilterListItem (getListItem ("rankFilterList", idx));
		}
		
		
		/// <summary>
		/// 絞り込みのフィルターリスト1(期間)
		/// </summary>
		public int filterList1Cnt{
			get{
				return getInt ("filterList1Cnt");	
			}
		}
		
		/// <summary>
		/// idx is passed to getListItem unchecked; filterList1Cnt is the matching count.
		/// </summary>
		public PvPFilterListItem rankFilterList1 ( int idx )
		{
			return new PvPFilterListItem (getListItem ("filterList1", idx));
		}
		
		
		/// <summary>
		/// 絞り込みのフィルターリスト2(国名)
		/// </summary>
		public int filterList2Cnt{
			get{
				return getInt ("filterList2Cnt");	
			}
		}
		
		/// <summary>
		/// Reads key filterList2; idx is unchecked, and filterList2Cnt is the matching count.
		/// </summary>
		public PvPFilterListItem rankFilterList2 ( int idx )
		{
			return new PvPFilterListItem (getListItem ("filterList2", idx));
		}
		
		
		/// <summary>
		/// 絞り込みのフィルターリスト3(グループ)
		/// </summary>
		public int filterList3Cnt{
			get{
				return getInt ("filterList3Cnt");	
			}
		}
		
		/// <summary>
		/// Reads key filterList3; idx is unchecked, and filterList3Cnt is the matching count.
		/// </summary>
		public PvPFilterListItem rankFilterList3 ( int idx )
		{
			return new PvPFilterListItem (getListItem ("filterList3", idx));
		}
	}
}
