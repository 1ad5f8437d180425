/*
 * Marks the factory as a barracks before running the shared base factory setup coroutine.
 */
using System.Collections;

public class CityBarracks : CityFactoryBase
{
    public override IEnumerator FactoryInit(string[] prefabNames = null)
    {
        FactoryType = Share.FACTORY_TYPE.BARRACKS;
        yield return RexAssetBundle.Instance.StartCoroutine(base.FactoryInit());
    }
}
