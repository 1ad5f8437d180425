/*
 * Loads the tips ScriptableObject from the "GameData" bundle and returns its list, or an empty
 * array when the asset is missing or of another type.
 */
using UnityEngine;
using System;

public class TipsTextData : ScriptableObject
{
	public static string AssetPath = "GameData/TipsTextDataAsset";	
	
	public TipsTextData.TipsTextParam[] TipsTextParamList;
	
	public static TipsTextData LoadAsset()
	{
		return RexAssetBundle.Load(AssetPath, "GameData") as TipsTextData;
	}
	
	/// <summary>
	/// Tips用テキスト取得
	/// </summary>
	public static TipsTextData.TipsTextParam[] GetTipsTextParam()
	{
		var asset = LoadAsset();
		if(asset != null) return asset.TipsTextParamList;
		else return new TipsTextData.TipsTextParam[0];
	}
	
	[System.Serializable]
	public class TipsTextParam 
	{
		public int		id;					//表示するページ番号
		[Multiline(2)]
		public string	text;				//表示説明文
	}
}
