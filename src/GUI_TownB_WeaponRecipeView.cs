/*
 * Lists available weapon recipes under four tags: all, then the attack, defense and accessory
 * types of the recipe crystal. Only recipes that can be produced are enabled. loadFromDB sorts the
 * recipes with the three keys built in the constructor, splits them by type, and checks each
 * recipe's production once, storing the result by crystal number in weaponCreateFlag. updateUi
 * then fills the visible widgets from the chosen tag's list, marking new recipes and reading the
 * stored flag, so production results stay as they were at load until loadFromDB runs again.
 */
using System.Collections.Generic;
using System.Linq;
using evrovel;
using UnityEngine;

public class GUI_TownB_WeaponRecipeView : IGUI_TownB_ItemListView
{
	evrovel.Pair<string, int>[] tags;
	Share.WeaponRecipeParameterInformation[] weaponRecipeParams;
	Share.WeaponRecipeParameterInformation[] weaponRecipeParams_atk;
	Share.WeaponRecipeParameterInformation[] weaponRecipeParams_def;
	Share.WeaponRecipeParameterInformation[] weaponRecipeParams_acc;
	ShareUtils.OrderInfo<Share.WeaponRecipeParameterInformation>[] sortInfos;
	/// <summary>
	/// Maps a recipe's crystal number to whether it can be produced; it is rebuilt on each load.
	/// </summary>
	Dictionary<int, bool> weaponCreateFlag;
	object[] currentParams_;

	public GUI_TownB_WeaponRecipeView(
	)
	{
		// Sort keys passed, in this order, to ShareUtils.OrdersBy in loadFromDB.
		this.sortInfos = new ShareUtils.OrderInfo<Share.WeaponRecipeParameterInformation>[]
		{
			new ShareUtils.OrderInfo<Share.WeaponRecipeParameterInformation>((e) => e.Max, true),
			new ShareUtils.OrderInfo<Share.WeaponRecipeParameterInformation>((e) => e.Max, false),
			new ShareUtils.OrderInfo<Share.WeaponRecipeParameterInformation>((e) => e.recipeCrystal.rarity, false),
		};
	}

	public evrovel.Pair<string, int>[] tagData
	{
		get
		{
			return this.tags;
		}
	}

	public float collisionSize
	{
		get
		{
			return 25f;
		}
	}

	public float cellHeight
	{
		get
		{
			return 19f;
		}
	}

	public object[] currentParams
	{
		get
		{
			return this.currentParams_;
		}
		private set
		{
			this.currentParams_ = value;
		}
	}

	public void loadFromDB(
	)
	{
		this.weaponCreateFlag = new Dictionary<int, bool>();
		ShareItemDB sharedItemDB = ShareItemDB.Instance;

		// ソートする
		this.weaponRecipeParams = ShareUtils.OrdersBy(sharedItemDB.GetAvailableWeaponRecipe(), this.sortInfos).ToArray();
		this.weaponRecipeParams_atk = this.weaponRecipeParams.Where((e) => e.recipeCrystal.type == Share.WEAPON_TYPE.ATTACK).ToArray();
		this.weaponRecipeParams_def = this.weaponRecipeParams.Where((e) => e.recipeCrystal.type == Share.WEAPON_TYPE.DEFENSE).ToArray();
		this.weaponRecipeParams_acc = this.weaponRecipeParams.Where((e) => e.recipeCrystal.type == Share.WEAPON_TYPE.ACCESSORY).ToArray();
		foreach(Share.WeaponRecipeParameterInformation param in this.weaponRecipeParams) {
			// Only GEN_WEAPON_LACK_MATERIAL counts as not producible; every other result code
			// stores true. Recipes that share a crystal number keep the last result.
			Share.SERVER_BARRACKS_CODE res = ShareProduction.Instance.CheckWeaponProduction(param.crystalNoInRecipe);
			
			this.weaponCreateFlag[param.crystalNoInRecipe] = res != Share.SERVER_BARRACKS_CODE.GEN_WEAPON_LACK_MATERIAL;
		}

		// Tag counts are the lengths of the matching lists.
		this.tags = new evrovel.Pair<string, int>[] {
			evrovel.Pair.New<string, int>("全て", this.weaponRecipeParams.Length),
			evrovel.Pair.New<string, int>("武器", this.weaponRecipeParams_atk.Length),
			evrovel.Pair.New<string, int>("防具", this.weaponRecipeParams_def.Length),
			evrovel.Pair.New<string, int>("アクセサリ", this.weaponRecipeParams_acc.Length),
		};
	}

	public void unload(
	)
	{
		this.weaponCreateFlag = null;
		this.weaponRecipeParams = null;
		this.weaponRecipeParams_atk = null;
		this.weaponRecipeParams_def = null;
		this.weaponRecipeParams_acc = null;
	}

	public void showList(
		int tag,
		kgRingScrollView ringScrollView
	)
	{
		int moveIndex;
		GUI_TownB_ItemSimpleView[] widgets;
		ringScrollView.getAvailableWidget<GUI_TownB_ItemSimpleView>(
			out moveIndex,
			out widgets
		);
		this.updateUi(
			tag,
			moveIndex,
			widgets
		);
	}

	public void updateUi(
		int tag,
		int index,
		GUI_TownB_ItemSimpleView[] widgets
	)
	{
		Share.WeaponRecipeParameterInformation[] currentWeapons;

		// Tag 0 and any unknown tag use the full list.
		switch (tag) {
		case 0:
		default:
			currentWeapons = this.weaponRecipeParams;
			break;
		case 1:
			currentWeapons = this.weaponRecipeParams_atk;
			break;
		case 2:
			currentWeapons = this.weaponRecipeParams_def;
			break;
		case 3:
			currentWeapons = this.weaponRecipeParams_acc;
			break;
		}

		this.currentParams = currentWeapons;

		for (int index2 = 0; index2 < widgets.Length; index2++) {
			int datIndex = index + index2;
			// Out-of-range positions are logged and skipped, and the loop goes on to the remaining
			// widgets.
			if (datIndex < 0 || currentWeapons.Length <= datIndex) {
				Debug.LogError("index is out of range." + datIndex + ":" + currentWeapons.Length);
				continue;
			}


			Share.WeaponRecipeParameterInformation param = currentWeapons[datIndex];

			// The new mark comes from the flag database, looked up by crystal number.
			bool isNew = ShareFlagDB.instance.IsNewRecipe(
				param.crystalNoInRecipe
			);

			widgets[index2].setRecipe(param, isNew);

			bool isSatisfy = false;
			Share.WeaponRecipeParameterInformation currentWeapon = widgets[index2].data as
 Share.WeaponRecipeParameterInformation;

			// A crystal number missing from the map leaves isSatisfy false, so that widget stays
			// untouchable.
			this.weaponCreateFlag.TryGetValue(
				currentWeapon.crystalNoInRecipe,
				out isSatisfy
			);

			widgets[index2].enableTouch = isSatisfy;
		}
	}
}
