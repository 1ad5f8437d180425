/*
 * Supplies item lists to a ring scroll view in four categories from the shared item store:
 * weapons, crystals, weapon materials and evolution materials. loadFromDB must run first; it fills
 * the four arrays and the tag list, whose positions 0 to 3 match the tag numbers updateUi accepts.
 * showList asks the scroll view for its visible widgets and the data index of the first one.
 * updateUi then picks the array for the tag, records it as currentParams and fills the widgets
 * through setData with a fill action for that category.
 */
using System;
using UnityEngine;

public class GUI_TownB_ItemListView : IGUI_TownB_ItemListView
{
	evrovel.Pair<string, int>[] tags;
	evrovel.Pair<Share.WeaponParameterInformation, Share.ItemStoreData>[] weapons;
	evrovel.Pair<Share.CrystalParameterInformation, Share.ItemStoreData>[] crystals;
	evrovel.Pair<Share.ItemMaterialParameterInformation, Share.ItemStoreData>[] weaponMateriales;
	evrovel.Pair<Share.ItemMaterialParameterInformation, Share.ItemStoreData>[] evolutionMateriales;
	/// <summary>
	/// Points at the category array the last updateUi call used, or null before any call.
	/// </summary>
	object[] currentParams_;

	public GUI_TownB_ItemListView(
	)
	{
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
		ShareItemDB sharedItemDB = ShareItemDB.Instance;

		this.weapons = sharedItemDB.ConvertItemLimitedInFrame<Share.WeaponParameterInformation>(sharedItemDB.GetWeaponStorePairs());
		this.crystals = sharedItemDB.ConvertItemLimitedInFrame<Share.CrystalParameterInformation>(sharedItemDB.GetCrystalStorePairs());
		this.weaponMateriales = sharedItemDB.ConvertItemLimitedInFrame<Share.ItemMaterialParameterInformation>(sharedItemDB.GetWeaponMaterialStorePairs());
		this.evolutionMateriales = sharedItemDB.ConvertItemLimitedInFrame<Share.ItemMaterialParameterInformation>(sharedItemDB.GetEvolutionMaterialStorePairs());

		// Each tag pairs a label with its list's length, in the order of the tag numbers.
		this.tags = new evrovel.Pair<string, int>[] {
			evrovel.Pair.New<string, int>("武具", this.weapons.Length),
			evrovel.Pair.New<string, int>("結晶", this.crystals.Length),
			evrovel.Pair.New<string, int>("武具素材", this.weaponMateriales.Length),
			evrovel.Pair.New<string, int>("進化素材", this.evolutionMateriales.Length),
		};
	}

	public void unload(
	)
	{
		this.tags = null;
		this.weapons = null;
		this.crystals = null;
		this.weaponMateriales = null;
		this.evolutionMateriales = null;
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
		// A tag outside 0 to 3 fills nothing and leaves currentParams as it was.
		if (tag == 0) {
			this.currentParams = this.weapons;
			this.setData(
				index,
				widgets,
				this.weapons,
				(GUI_TownB_ItemSimpleView widget, Share.WeaponParameterInformation param, Share.ItemStoreData itemStoreData) => {
					// Weapons show their stored success grade and hold count. Crystals show only
					// their parameters, and both material kinds show the hold count.
					widget.setWeapon(
						param,
						itemStoreData.successGrade,
						itemStoreData.holdCount,
						true
					);
				}
			);
		}
		else if (tag == 1) {
			this.currentParams = this.crystals;
			this.setData(
				index,
				widgets,
				this.crystals,
				(GUI_TownB_ItemSimpleView widget, Share.CrystalParameterInformation param, Share.ItemStoreData itemStoreData) => {
					widget.setCrystal(param);
				}
			);
		}
		else if (tag == 2) {
			this.currentParams = this.weaponMateriales;
			this.setData(
				index,
				widgets,
				this.weaponMateriales,
				(GUI_TownB_ItemSimpleView widget, Share.ItemMaterialParameterInformation param, Share.ItemStoreData itemStoreData) => {
					widget.setItemMaterial(
						param,
						itemStoreData.holdCount
					);
				}
			);
		}
		else if (tag == 3) {
			this.currentParams = this.evolutionMateriales;
			this.setData(
				index,
				widgets,
				this.evolutionMateriales,
				(GUI_TownB_ItemSimpleView widget, Share.ItemMaterialParameterInformation param, Share.ItemStoreData itemStoreData) => {

					widget.setItemMaterial(
						param,
						itemStoreData.holdCount
					);
				}
			);
		}
	}

	/// <summary>
	/// Fills widgets in order, starting from data position index; the first position outside the
	/// array ends the whole fill, so later widgets keep what they showed before. For example, index
	/// 8 with five widgets and ten entries fills widgets 0 and 1 from entries 8 and 9, then stops
	/// at entry 10. A negative index stops at once without filling any widget.
	/// </summary>
	private void setData<T>(
		int index,
		GUI_TownB_ItemSimpleView[] widgets,
		evrovel.Pair<T, Share.ItemStoreData>[] datas,
		System.Action<GUI_TownB_ItemSimpleView, T, Share.ItemStoreData> Fillin
	)
	{
		for (int index2 = 0; index2 < widgets.Length; index2++) {
			int datIndex = index + index2;
			if (datIndex < 0 || datas.Length <= datIndex) {
				return ;
			}

			T param = datas[datIndex].first;
			Share.ItemStoreData itemStoreData = datas[datIndex].second;

			Fillin(
				widgets[index2],
				param,
				itemStoreData
			);
		}
	}
}
