/*
 * Wraps one plan product entry, reading its type, ID, display name and jewel cost from the
 * dictionary. It has no list accessors, and its only constructor takes an existing dictionary.
 */
using UnityEngine;
using System.Collections.Generic;
using Ionic.Zlib;

namespace RS
{
	public class PvPPlanProductListItem : JSONSupport
	{
		public PvPPlanProductListItem ( Dictionary<string, object> data )
		{
			this.m_dict = data;
		}

		/// <summary>
		/// 作戦プロダクトタイプ
		/// </summary>
		public int productType{
			get{
				return getInt ("productType");	
			}
		}


		/// <summary>
		/// 作戦プロダクトID
		/// </summary>
		public int productId{
			get{
				return getInt ("productId");	
			}
		}

		/// <summary>
		/// 作戦プロダクト名
		/// </summary>
		public string productName{
			get{
				return getString ("productName");	
			}
		}


		/// <summary>
		/// 必要な魔宝珠
		/// </summary>
		public int jewel{
			get{
				return getInt ("jewel");	
			}
		}
	}
}
