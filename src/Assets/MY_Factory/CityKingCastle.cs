/*
 * Marks this factory as the king castle before running the base initialisation, and lowers the
 * starting level while a level-up is pending.
 */
using UnityEngine;
using System.Collections;

public class CityKingCastle : CityFactoryBase
{
	public override IEnumerator FactoryInit( string[] value_path = null )
	{
		FactoryType = Share.FACTORY_TYPE.KING_CASTLE;
		
		yield return StartCoroutine( base.FactoryInit() );
	}

	protected override int GetStartLevel() {
		var gdh = GameDataHolder.Instance;
		var level = factoryBaseLevel;
		// While waiting, a positive cached level is used, otherwise one below base; for example,
		// base 5 with cache 0 gives 4.
		if( gdh.isLevelUpWaiting ) {
			if( gdh.normalLevelCache > 0 ) {
				level = gdh.normalLevelCache;
			} else {
				level = factoryBaseLevel - 1;
			}
		}
		return level;
	}
}
