/*
 * Defense-type facility: FactoryInit sets its FACTORY_TYPE before base initialization, because the
 * base builds its level-up prefab names from it. While in standby outside development mode,
 * presses and touch clicks stop here and never reach the base.
 */
using System.Collections;

public class CityDefense : CityFactoryBase
{
    public override IEnumerator FactoryInit(string[] prefabNames = null)
    {
        FactoryType = Share.FACTORY_TYPE.DEFENSE;
        yield return RexAssetBundle.Instance.StartCoroutine(base.FactoryInit());
    }

    /// <summary>
    /// true enters standby and shows the level-upping object; false runs CompleteLevelUp.
    /// </summary>
    public void ChangeStandbyMode(bool isStandbyLock)
    {
        if (isStandbyLock)
        {
            isStandby = true;
        }
        else
        {
            CompleteLevelUp();
        }
    }

    public override void OnPress(bool isPress)
    {
        if (isStandby)
        {
			if (!isDevelopment)
			{
				return;
			}
	        
        }
        
		base.OnPress(isPress);
    }

	public override bool LongTouchedClick()
	{
		if (isStandby)
		{
			if (!isDevelopment)
			{
				return true;
			}
		}
		
		return base.LongTouchedClick();
	}

	public override bool ShortTouchedClick()
	{
		if (isStandby)
		{
			if (!isDevelopment)
			{
				return true;
			}
		}
		
		return base.ShortTouchedClick();
	}
}
