using UnityEngine;
using System.Collections.Generic;
using Ionic.Zlib;

namespace RS
{
	/// <summary>
	/// Per-troop population and damage entry, sent inside PvPWavePlayDataListItem's
	/// troopsConsumePopulationList. This class has no getters.
	/// </summary>
	public class PvPTroopsConsumePopulationListItem : JSONSupport
	{
		public PvPTroopsConsumePopulationListItem ( Dictionary<string, object> data )
		{
			this.m_dict = data;
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="RS.PvPTroopsConsumePopulationListItem"/> class.
		/// テスト用コンストラクタ
		/// </summary>
		/// <param name="uTroopsIdx">U troops index.</param>
		/// <param name="troopsConsumePopulation">Troops consume population.</param>
		/// <param name="troopsDamage">Troops damage.</param>
		public PvPTroopsConsumePopulationListItem( long uTroopsIdx, long troopsConsumePopulation, int troopsDamage )
		{		
			
			Dictionary<string, object> data = new Dictionary<string, object>();
			// uTroopsIdx and troopsConsumePopulation are already long and go in as they are. Only
			// troopsDamage is widened, so all numbers share the long type.
			data.Add ("uTroopsIdx", uTroopsIdx );
			data.Add ("troopsConsumePopulation", troopsConsumePopulation );
			data.Add ("troopsDamage", (long)troopsDamage );
			this.m_dict = data;
		}
		
	}
}
