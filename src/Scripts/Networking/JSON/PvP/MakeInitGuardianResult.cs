using UnityEngine;
using System.Collections.Generic;
using Ionic.Zlib;

namespace RS
{
	/// <summary>
	/// MakeInitGuardianメソッドにて、返却されたJSONより取得したオブジェクトのラップクラス
	/// </summary>
	public class makeInitGuardianResult : JSONSupport
	{
		/// <summary>
		/// Keeps the returned map by reference; nothing is copied.
		/// </summary>
		public makeInitGuardianResult ( Dictionary<string, object> data )
		{
			this.m_dict = data;
		}

		/// <summary>
		/// 守護獣固有ID.
		/// </summary>
		/// <value>The u guardian idx.</value>
		public long uGuardianIdx{
			get{
				// Read as long, unlike most ids here, so keep it long when storing or comparing.
				return getLong ("uGuardianIdx");	
			}
		}
		

	}
}
