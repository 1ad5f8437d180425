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
		var level = POINT_NUM;
		if( gdh.IS_KINGDOM ) {
			if( gdh.KINGDOM_BUILD_BUSY > 0 ) {
				level = gdh.KINGDOM_BUILD_BUSY;
			} else {
				level = POINT_NUM - 1;
			}
		}
		return level;
	}
}
