/*
 * Master arrays for troops, special attacks, and offense and defense skills, kept in a
 * ScriptableObject. LoadAsset reads it from the GameData bundle, and the as cast gives null when
 * the loaded object is another type.
 */
using UnityEngine;

/*
   部隊とそのスキルのマスターデータ (オンライン時に ShareTroopsDB と ShareSkillDB が読む)
 */
public class TroopsInformationData : ScriptableObject
{
	public static string AssetPath = "GameData/TroopsInformationDataAsset";

	public Share.TroopsInformation[] TroopsInformationList;
	public Share.SpecialAttackParameterInfomation[] SpecialAttackList;
	public Share.OffenseSkillParameterInfomation[] OffenseSkillList;
	public Share.DefenseSkillParameterInfomation[] DefenseSkillList;

	public static TroopsInformationData LoadAsset()
	{
		return RexAssetBundle.Load(AssetPath, "GameData") as TroopsInformationData;
	}
}
