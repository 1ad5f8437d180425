/*
 * Holds the town facility tables (castle ranks and barracks, plant and defense levels) in a
 * ScriptableObject loaded from the "GameData" bundle at AssetPath. Each static getter calls
 * LoadAsset on every call and returns its table. When the asset or the table is missing it returns
 * a new empty array, so callers can loop over the result without checking for null.
 */
using UnityEngine;
using System;

/*
   街の施設のマスターデータ (砦ランク、兵舎・研究所・防衛のレベル)
 */
public class TownParameterData : ScriptableObject
{
	public static string AssetPath = "GameData/TownParameterDataAsset";

	public Share.CastleRankInformation[] CastleRankInfoList;
	public Share.BarracksLevelInformation[] BarracksLevelInfoList;
	public Share.PlantLevelInformation[] PlantLevelInfoList;
	public Share.DefenseLevelInformation[] DefenseLevelInfoList;

	public static TownParameterData LoadAsset()
	{
		// The as cast gives null when the load returns nothing or an object of another type.
		return RexAssetBundle.Load(AssetPath, "GameData") as TownParameterData;
	}

	public static Share.CastleRankInformation[] CastleRankInfos()
	{
		var asset = LoadAsset();
		if(asset != null && asset.CastleRankInfoList != null) return asset.CastleRankInfoList;
		else return new Share.CastleRankInformation[0];
	}

	public static Share.BarracksLevelInformation[] LoadBrracksLevelInfos()
	{
		var asset = LoadAsset();
		if(asset != null && asset.BarracksLevelInfoList != null) return asset.BarracksLevelInfoList;
		else return new Share.BarracksLevelInformation[0];
	}

	public static Share.PlantLevelInformation[] LoadPlantLevelInfos()
	{
		var asset = LoadAsset();
		if(asset != null && asset.PlantLevelInfoList != null) return asset.PlantLevelInfoList;
		else return new Share.PlantLevelInformation[0];
	}

	public static Share.DefenseLevelInformation[] LoadDefenseLevelInfos()
	{
		var asset = LoadAsset();
		if(asset != null && asset.DefenseLevelInfoList != null) return asset.DefenseLevelInfoList;
		else return new Share.DefenseLevelInformation[0];
	}
}
