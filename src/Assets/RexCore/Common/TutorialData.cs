/*
 * Picks tutorial rewards from master data: the recipe with the lowest Max (ties broken by
 * crystalNoInRecipe) and the crystal with the lowest No. Each falls back to 0 when there is
 * nothing to pick, and GetHeadlines returns an empty array.
 */
using System.Linq;
using Share;

/// <summary>
/// チュートリアルで渡す品(最初の武具・水晶)と、サーバーの告知が無い時の見出し.
/// </summary>
public static class TutorialData
{
	/// <summary>チュートリアルで生産する武具の番号(兵舎レベルが一番低いレシピの武具)</summary>
	public static int GetTutorialWeaponNo(out int recipeNo)
	{
		// A null recipe array is treated as empty.
		WeaponRecipeParameterInformation[] recipes = ShareItemDB.Instance.GetWeaponRecipeParamInfos() ?? new WeaponRecipeParameterInformation[0];
		WeaponRecipeParameterInformation recipe = recipes.OrderBy(r => r.Max).ThenBy(r => r.crystalNoInRecipe).FirstOrDefault();
		recipeNo = recipe != null ? recipe.crystalNoInRecipe : 0;
		return recipeNo;
	}

	/// <summary>チュートリアルで受け取る水晶の番号(水晶データの最初の水晶)</summary>
	public static int GetTutorialGetCrystalNo()
	{
		CrystalData.CrystalParam crystal = CrystalData.GetCrystalParams().OrderBy(c => c.No).FirstOrDefault();
		return crystal != null ? crystal.No : 0;
	}

	/// <summary>サーバーから告知が届かない時の見出し(無し)</summary>
	public static string[] GetHeadlines()
	{
		return new string[0];
	}
}
