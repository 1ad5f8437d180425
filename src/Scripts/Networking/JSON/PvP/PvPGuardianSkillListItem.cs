using UnityEngine;
using System.Collections.Generic;
using Ionic.Zlib;

namespace RS
{
	public class PvPGuardianSkillListItem : JSONSupport
	{
		public PvPGuardianSkillListItem ( Dictionary<string, object> data )
		{
			this.m_dict = data;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RS.PvPGuardianSkillListItem"/> class.
		/// テスト用コンストラクタ
		/// 仮で作ったものなのでソース上で値を描いています。
		/// 今は自動リバトルの固有スキル発動時のスキルNO指定
		/// </summary>
		/// <param name="skillNo">Skill no.</param>
		public PvPGuardianSkillListItem( int skillNo )
		{		
			
			// Builds a map holding only skillNo, so this constructor never sets gdnSkillNo.
			Dictionary<string, object> data = new Dictionary<string, object>();
			// Stored as long like the other locally built items.
			data.Add ("skillNo", (long)skillNo );
			this.m_dict = data;
		}

		/// <summary>
		/// スキルNO
		/// </summary>
		/// <value>The skill no.</value>
		public int skillNo{
			get{
				return getInt ("skillNo");	
			}
		}

		/// <summary>
		/// This key is separate from skillNo, and the two are read independently.
		/// </summary>
		public int gdnSkillNo{
			get{
				return getInt ("gdnSkillNo");
			}
		}
	}
}
