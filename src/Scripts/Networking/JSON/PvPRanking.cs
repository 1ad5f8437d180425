/*
 * Read-only view over territory war ranking info: period, status, points, result and reward URLs,
 * and the caller's rank. Two nested arrays are reached through index accessors. pointRewardList
 * yields PvPPointRewardListItem, each with its own rewardList, and rankingTypeList yields
 * PvPRankingTypeListCntItem, each holding its filter lists.
 */
using UnityEngine;
using System.Collections.Generic;
using Ionic.Zlib;

namespace RS
{
	public class PvPRanking : JSONSupport
	{
		public PvPRanking ( Dictionary<string, object> data )
		{
			this.m_dict = data;
		}

		/// <summary>
		/// 領土戦ランキングID
		/// </summary>
		public int rankingId{
			get{
				return getInt ("rankingId");	
			}
		}


		/// <summary>
		/// 領土戦ランキング実行
		/// 0: 未実行
		/// 1: 実行中
		/// 2: 終了済み
		/// </summary>
		public int isExec{
			get{
				return getInt ("isExec");	
			}
		}


		/// <summary>
		/// 領土戦ランキング開始日時
		/// </summary>
		public long startDate{
			// startDate and endDate use getLong, so they are not limited to the int range of the
			// other fields.
			get{
				return getLong ("startDate");	
			}
		}


		/// <summary>
		/// 領土戦ランキング終了日時
		/// </summary>
		public long endDate{
			get{
				return getLong ("endDate");	
			}
		}


		/// <summary>
		/// 領土戦ランキングポイント
		/// </summary>
		public int rankingPoint{
			get{
				return getInt ("rankingPoint");	
			}
		}


		/// <summary>
		/// 領土戦の結果URL
		/// ※ランキングポイント：0の場合、空文字を返却します
		/// </summary>
		public string lastResultUrl{
			get{
				return getString ("lastResultUrl");	
			}
		}


		/// <summary>
		/// ランキングポイントの報酬リスト数
		/// </summary>
		public int pointRewardListCnt{
			get{
				return getInt ("pointRewardListCnt");	
			}
		}

		/// <summary>
		/// idx is passed to getListItem unchecked; pointRewardListCnt is the matching count.
		/// </summary>
		public PvPPointRewardListItem pointRewardList ( int idx )
		{
			return new PvPPointRewardListItem (getListItem ("pointRewardList", idx));
		}


		/// <summary>
		/// ランキング順位の報酬URL
		/// </summary>
		public string rankingRewardUrl{
			get{
				return getString ("rankingRewardUrl");	
			}
		}


		/// <summary>
		/// ランキングタイプリスト数
		/// </summary>
		public int rankingTypeListCnt{
			get{
				return getInt ("rankingTypeListCnt");	
			}
		}

		/// <summary>
		/// Wraps the idx-th rankingTypeList element; rankingTypeListCnt is the matching count, and
		/// defaultRankingType below is read separately.
		/// </summary>
		public PvPRankingTypeListCntItem rankingTypeList ( int idx )
		{
			return new PvPRankingTypeListCntItem (getListItem ("rankingTypeList", idx));
		}


		/// <summary>
		/// ランキングの種類の標準
		/// </summary>
		public int defaultRankingType{
			get{
				return getInt ("defaultRankingType");	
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

		
	}
}
