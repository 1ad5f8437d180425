/*
 * Read-only view over one wave of a PvP history record; PvPHistListItem.waveList wraps each
 * element of its waveList array in this class. Troop data comes as five numbered slots per
 * attribute: number, level, limit breaks, special attack level and weapon. Each slot is read by
 * key from the wrapped dictionary, and nested attack ratios come back through unitAttackRatioList
 * as PvPUnitAttackRatioListItem wrappers.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Ionic.Zlib;

namespace RS
{
	public class PvPWaveListItem : JSONSupport
	{
		/// <summary>
		/// Stores data as m_dict, the dictionary every getter below reads its key from.
		/// </summary>
		public PvPWaveListItem ( Dictionary<string, object> data )
		{
			this.m_dict = data;
		}

		/// <summary>
		/// type is read under the same key that PvPWavePlayDataListItem's building constructor
		/// writes for each wave.
		/// </summary>
		public int type{
			get{
				return getInt ("type");
			}
		}

		/// <summary>
		/// These are five troop number slots, keyed troopsNo1 to troopsNo5. The level, limit-break,
		/// special attack and weapon getters below use the same 1 to 5 suffixes.
		/// </summary>
		public int troopsNo1{
			get{
				return getInt ("troopsNo1");
			}
		}

		public int troopsNo2{
			get{
				return getInt ("troopsNo2");
			}
		}

		public int troopsNo3{
			get{
				return getInt ("troopsNo3");
			}
		}

		public int troopsNo4{
			get{
				return getInt ("troopsNo4");
			}
		}

		public int troopsNo5{
			get{
				return getInt ("troopsNo5");
			}
		}

		public int troopsLvl1{
			get{
				return getInt ("troopsLvl1");
			}
		}

		public int troopsLvl2{
			get{
				return getInt ("troopsLvl2");
			}
		}

		public int troopsLvl3{
			get{
				return getInt ("troopsLvl3");
			}
		}

		public int troopsLvl4{
			get{
				return getInt ("troopsLvl4");
			}
		}

		public int troopsLvl5{
			get{
				return getInt ("troopsLvl5");
			}
		}

		public int troopsLimitBreakCnt1{
			get{
				return getInt ("troopsLimitBreakCnt1");
			}
		}

		public int troopsLimitBreakCnt2{
			get{
				return getInt ("troopsLimitBreakCnt2");
			}
		}

		public int troopsLimitBreakCnt3{
			get{
				return getInt ("troopsLimitBreakCnt3");
			}
		}

		public int troopsLimitBreakCnt4{
			get{
				return getInt ("troopsLimitBreakCnt4");
			}
		}

		public int troopsLimitBreakCnt5{
			get{
				return getInt ("troopsLimitBreakCnt5");
			}
		}

		/// <summary>
		/// The keys here are spAttackLvl1 to spAttackLvl5, without the troops prefix used by the
		/// slots above.
		/// </summary>
		public int spAttackLvl1{
			get{
				return getInt ("spAttackLvl1");
			}
		}

		public int spAttackLvl2{
			get{
				return getInt ("spAttackLvl2");
			}
		}

		public int spAttackLvl3{
			get{
				return getInt ("spAttackLvl3");
			}
		}

		public int spAttackLvl4{
			get{
				return getInt ("spAttackLvl4");
			}
		}

		public int spAttackLvl5{
			get{
				return getInt ("spAttackLvl5");
			}
		}

		public int weaponNo1{
			get{
				return getInt ("weaponNo1");
			}
		}

		public int weaponNo2{
			get{
				return getInt ("weaponNo2");
			}
		}

		public int weaponNo3{
			get{
				return getInt ("weaponNo3");
			}
		}

		public int weaponNo4{
			get{
				return getInt ("weaponNo4");
			}
		}

		public int weaponNo5{
			get{
				return getInt ("weaponNo5");
			}
		}

		/// <summary>
		/// waveResult, wallBreakTime, wallHp and spSkillCnt are single per-wave values, each read
		/// as an int.
		/// </summary>
		public int waveResult{
			get{
				return getInt ("waveResult");
			}
		}

		public int wallBreakTime{
			get{
				return getInt ("wallBreakTime");
			}
		}

		public int wallHp{
			get{
				return getInt ("wallHp");
			}
		}

		public int spSkillCnt{
			get{
				return getInt ("spSkillCnt");
			}
		}

		/// <summary>
		/// Level1
		/// </summary>
		/// <value>The lvl1.</value>
		public int lvl1{
			// lvl1 to lvl5 read keys distinct from troopsLvl1 to troopsLvl5. Likewise,
			// limitBreakCnt1 to 5 below differ from troopsLimitBreakCnt1 to 5, so the two sets are
			// separate fields in the data.
			get{
				return getInt ("lvl1");
			}
		}

		/// <summary>
		/// Level2
		/// </summary>
		/// <value>The lvl2.</value>
		public int lvl2{
			get{
				return getInt ("lvl2");
			}
		}

		/// <summary>
		/// Level3
		/// </summary>
		/// <value>The lvl3.</value>
		public int lvl3{
			get{
				return getInt ("lvl3");
			}
		}

		/// <summary>
		/// Level4
		/// </summary>
		/// <value>The lvl4.</value>
		public int lvl4{
			get{
				return getInt ("lvl4");
			}
		}

		/// <summary>
		/// Level5
		/// </summary>
		/// <value>The lvl5.</value>
		public int lvl5{
			get{
				return getInt ("lvl5");
			}
		}

		public int limitBreakCnt1{
			get{
				return getInt ("limitBreakCnt1");
			}
		}

		public int limitBreakCnt2{
			get{
				return getInt ("limitBreakCnt2");
			}
		}

		public int limitBreakCnt3{
			get{
				return getInt ("limitBreakCnt3");
			}
		}

		public int limitBreakCnt4{
			get{
				return getInt ("limitBreakCnt4");
			}
		}

		public int limitBreakCnt5{
			get{
				return getInt ("limitBreakCnt5");
			}
		}

		/// <summary>
		/// The array's length is stored under its own key rather than computed from the array.
		/// </summary>
		public int unitAttackRatioListCnt{
			get{
				return getInt ("unitAttackRatioListCnt");
			}
		}
		
		/// <summary>
		/// 攻撃属性リスト数分取得.
		/// </summary>
		/// <returns>The attack attribute list cnt item.</returns>
		/// <param name="idx">Index.</param>
		public PvPUnitAttackRatioListItem unitAttackRatioList( int idx )
		{
			// Wraps the idx-th element of unitAttackRatioList. idx goes to getListItem unchecked,
			// and unitAttackRatioListCnt is the matching count.
			return new PvPUnitAttackRatioListItem ( getListItem ( "unitAttackRatioList", idx ) );
		}
	}
}
