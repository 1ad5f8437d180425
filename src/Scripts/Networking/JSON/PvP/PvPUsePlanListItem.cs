/*
 * Wraps one used-plan entry from a PvP history record and exposes only its plan number, read as an
 * int.
 */
using UnityEngine;
using System.Collections.Generic;
using Ionic.Zlib;

namespace RS
{
	public class PvPUsePlanListItem : JSONSupport
	{
		public PvPUsePlanListItem ( Dictionary<string, object> data )
		{
			this.m_dict = data;
		}
		
		
		/// <summary>
		/// 作戦No
		/// </summary>
		public int planNo{
			get{
				return getInt ("planNo");	
			}
		}
	}
}
