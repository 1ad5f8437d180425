/*
 * Wraps one attack ratio entry reached through PvPWaveListItem.unitAttackRatioList, reading its
 * unitType and attackRatio from the dictionary as ints.
 */
using UnityEngine;
using System.Collections.Generic;
using Ionic.Zlib;

namespace RS
{
	/// <summary>
	/// PvPWaveListItemの攻撃修正値リストの値情報
	/// </summary>
	public class PvPUnitAttackRatioListItem : JSONSupport
	{
		public PvPUnitAttackRatioListItem ( Dictionary<string, object> data)
		{
			this.m_dict = data;
		}
		
		public int unitType{
			get{
				return getInt ("unitType");
			}
		}
		
		public int attackRatio{
			get{
				return getInt ("attackRatio");
			}
		}
	}
}
