using UnityEngine;
using System;
using System.Collections.Generic;
using Ionic.Zlib;

namespace RS
{
	/// <summary>
	/// Battle history split into an offense list and a defense list, both holding PvPHistListItem.
	/// </summary>
	public class PvPHistory : JSONSupport
	{
		public PvPHistory ( Dictionary<string, object> data )
		{
			this.m_dict = data;
		}
		
		
		/// <summary>
		/// 攻撃ヒストリーリスト
		/// </summary>
		/// <value>The offense hist list cnt.</value>
		public int offenseHistListCnt{
			get{
				// Each count bounds only its own list; offenseHistListCnt does not apply to
				// defenseHistList.
				return getInt ("offenseHistListCnt");	
			}
		}
		
		
		/// <summary>
		/// 攻撃ヒストリー詳細.
		/// </summary>
		/// <returns>The offense hist list item.</returns>
		/// <param name="idx">Index.</param>
		public PvPHistListItem offenseHistList( int idx )
		{
			// Each call builds a new wrapper; nothing is cached.
			return new PvPHistListItem ( getListItem ( "offenseHistList", idx ) );
		}
		
		
		/// <summary>
		/// 防衛ヒストリーリスト
		/// </summary>
		/// <value>The defense hist list cnt.</value>
		public int defenseHistListCnt{
			get{
				return getInt ("defenseHistListCnt");	
			}
		}
		
		
		/// <summary>
		/// 防衛ヒストリー詳細リスト
		/// </summary>
		/// <returns>The defense hist list item.</returns>
		/// <param name="idx">Index.</param>
		public PvPHistListItem defenseHistList( int idx )
		{
			return new PvPHistListItem ( getListItem ( "defenseHistList", idx ) );
		}	
	}
}
