/*
 * Lists stored weapons for equipping onto one troop under four tags: all weapons, then the attack,
 * defense and accessory types. loadFromDB splits the store's weapons by type. showList or updateUi
 * then fills the visible widgets from the chosen tag's list, disabling and labeling any weapon the
 * troop cannot equip. The troop data passed to the constructor is what each weapon is checked
 * against.
 */
using System.Linq;
using UnityEngine;
using evrovel;

public class GUI_TownB_SelectEquipmentView : IGUI_TownB_ItemListView
{
	Share.TroopsData troopsData_;
	evrovel.Pair<string, int>[] tags;
	evrovel.Pair<Share.WeaponParameterInformation, Share.ItemStoreData>[] weapons;
	evrovel.Pair<Share.WeaponParameterInformation, Share.ItemStoreData>[] weapons_atk;
	evrovel.Pair<Share.WeaponParameterInformation, Share.ItemStoreData>[] weapons_def;
	evrovel.Pair<Share.WeaponParameterInformation, Share.ItemStoreData>[] weapons_acc;
	object[] currentParams_;

	public GUI_TownB_SelectEquipmentView(
		Share.TroopsData troopsData
	)
	{
		this.troopsData_ = troopsData;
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
		// The filtered arrays keep the order of weapons, and a weapon of any other type appears
		// only under the all tag.
		this.weapons_atk = this.weapons.Where((e) => e.first.type == Share.WEAPON_TYPE.ATTACK).ToArray();
		this.weapons_def = this.weapons.Where((e) => e.first.type == Share.WEAPON_TYPE.DEFENSE).ToArray();
		this.weapons_acc = this.weapons.Where((e) => e.first.type == Share.WEAPON_TYPE.ACCESSORY).ToArray();

		this.tags = new evrovel.Pair<string, int>[] {
			evrovel.Pair.New<string, int>("全て", this.weapons.Length),
			evrovel.Pair.New<string, int>("武器", this.weapons_atk.Length),
			evrovel.Pair.New<string, int>("防具", this.weapons_def.Length),
			evrovel.Pair.New<string, int>("アクセサリ", this.weapons_acc.Length),
		};
	}

	public void unload(
	)
	{
		this.weapons = null;
		this.weapons_atk = null;
		this.weapons_def = null;
		this.weapons_acc = null;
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
		evrovel.Pair<Share.WeaponParameterInformation, Share.ItemStoreData>[] currentWeapons;

		// Tag 0 and any unknown tag fall back to the full list.
		switch (tag) {
		case 0:
		default:
			currentWeapons = this.weapons;
			break;
		case 1:
			currentWeapons = this.weapons_atk;
			break;
		case 2:
			currentWeapons = this.weapons_def;
			break;
		case 3:
			currentWeapons = this.weapons_acc;
			break;
		}
		
		this.currentParams = currentWeapons;
		
		for (int index2 = 0; index2 < widgets.Length; index2++) {
			int datIndex = index + index2;
			// Out-of-range positions are logged and skipped, so the remaining widgets are still
			// filled.
			if (datIndex < 0 || currentWeapons.Length <= datIndex) {
				Debug.LogError("index is out of range." + datIndex + ":" + currentWeapons.Length);
				continue;
			}

			evrovel.Pair<Share.WeaponParameterInformation, Share.ItemStoreData> param = currentWeapons[datIndex];
			GUI_TownB_ItemSimpleView widget = widgets[index2];
			// Grade is always shown as NORMAL here, not the stored success grade.
			widget.setWeapon(
				param.first,
				Share.SUCCESS_GRADE.NORMAL,
				param.second.holdCount,
				true
			);

			// Resets the widget to selectable first, so a CANT_EQUIP state set on it in an earlier
			// call does not persist when it now holds an equipable weapon.
			widget.selectError = Share.SELECT_ERROR.NONE;
			widget.enableTouch = true;
			widget.setInfoText(null);
			
			// Reads the weapon back from the widget's data and checks it against the troop's info.
			// A weapon that fails is disabled, marked CANT_EQUIP and labeled.
			Share.WeaponParameterInformation currentWeapon = widget.data as Share.WeaponParameterInformation;

			if (!currentWeapon.IsSatisfy(this.troopsData_.TroopsInfo)) {
				widget.selectError = Share.SELECT_ERROR.CANT_EQUIP;
				widget.enableTouch = false;
				widget.setInfoText("装備不可");
			}
		}
	}
}
