/*
 * Loads the general text table from the GameData bundle and looks up entries by number, using an
 * empty array when the asset cannot be loaded.
 */
using System.Linq;
using UnityEngine;

public class GeneralTextData : ScriptableObject
{
	[System.Serializable]
	public class GeneralTextParam {
		public int No;
		public string Message;
	}
	public GeneralTextParam[] param;
	
	//
	// データのロード
	//
	public static string tableAssetPath = "GameData/GeneralTextDataAsset";
	
	public static GeneralTextData LoadAsset()
	{
		return RexAssetBundle.Load(tableAssetPath, "GameData") as GeneralTextData;
	}
	
	//
	// パラメータの取得
	//
	public static GeneralTextParam[] GetGeneralTextParams()
	{
		var asset = LoadAsset ();
		return asset != null ? asset.param : new GeneralTextParam[0];
	}
	
	public static GeneralTextParam GetGeneralTextParamByNo(int No)
	{
		int nNo = No;
		// Returns the first entry whose No matches, or null when nothing matches or the table is
		// empty.
		return GetGeneralTextParams ().FirstOrDefault (item => item.No == nNo);
	}
}
