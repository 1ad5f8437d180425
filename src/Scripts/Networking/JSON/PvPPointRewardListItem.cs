/*
 * Wraps one ranking point threshold and the rewards tied to it. rewardList(idx) wraps the idx-th
 * element of the rewardList array as a PvPRewardListItem, and rewardListCnt is its count.
 */
using UnityEngine;
using System.Collections.Generic;
using Ionic.Zlib;

namespace RS
{
	public class PvPPointRewardListItem : JSONSupport
	{
		public PvPPointRewardListItem ( Dictionary<string, object> data )
		{
			this.m_dict = data;
		}

		/// <summary>
		/// 必要ランキングポイント数
		/// </summary>
		public int point{
			get{
				return getInt ("point");	
			}
		}


		/// <summary>
		/// 報酬リスト数
		/// </summary>
		public int rewardListCnt{
			get{
				return getInt ("rewardListCnt");	
			}
		}

		public PvPRewardListItem rewardList ( int idx )
		{
			return new PvPRewardListItem (getListItem ("rewardList", idx));
		}
	}
}
