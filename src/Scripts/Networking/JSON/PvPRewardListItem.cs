/*
 * Wraps one reward entry of a point reward, reading type, no, lvl and cnt from its dictionary as
 * ints.
 */
using UnityEngine;
using System.Collections.Generic;
using Ionic.Zlib;

namespace RS
{
	public class PvPRewardListItem : JSONSupport
	{

		public PvPRewardListItem ( Dictionary<string, object> data )
		{
			this.m_dict = data;
		}

		public int type{
			get{
				return getInt ("type");	
			}
		}

		public int no{
			get{
				return getInt ("no");	
			}
		}

		public int lvl{
			get{
				return getInt ("lvl");	
			}
		}

		public int cnt{
			get{
				return getInt ("cnt");	
			}
		}
	}
}
