/*
 * Guardian master data in a ScriptableObject. LoadAsset reads it from the GameData bundle, and the
 * as cast gives null for another type.
 */
using UnityEngine;

/*
   ガーディアンのマスターデータ (オンライン時に ShareDefenseDB が読む。研究所の結晶はガーディアンの番号で名前と性格を引く)
 */
public class GuardianInformationData : ScriptableObject
{
	public static string AssetPath = "GameData/GuardianInformationDataAsset";

	public Share.GuardianInformation[] GuardianInformationList;

	public static GuardianInformationData LoadAsset()
	{
		return RexAssetBundle.Load(AssetPath, "GameData") as GuardianInformationData;
	}
}
