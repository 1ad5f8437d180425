/*
 * Lists every crystal for the plant view under a single tag, enabling only those whose required
 * factory level the current plant level meets. The plant level is read once in the constructor.
 * loadFromDB must run before updateUi so the sorted crystal list is loaded.
 */
using System.Linq;
using UnityEngine;
using evrovel;

public class GUI_TownB_PlantCrystalView : IGUI_TownB_ItemListView
{
	evrovel.Pair<string, int>[] tags;
	Share.CrystalParameterInformation[] crystalParams;
	int maxLevel;
	object[] currentParams_;

	public GUI_TownB_PlantCrystalView(
	)
	{
		Share.PlantData plantData = ShareFactoryDB.Instance.GetPlantData();

		this.maxLevel = plantData.Level;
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
			return currentParams_;
		}
		private set
		{
			this.currentParams_ = value;
		}
	}

	public void loadFromDB(
	)
	{
		// Orders crystals from highest required factory level down, breaking ties by ascending ID.
		this.crystalParams = ShareItemDB.Instance.GetCrystalList().ToArray().OrderByDescending((e) => e.requireFactoryLevel).ThenBy((e) => e.getID).ToArray();
		this.currentParams = this.crystalParams;
		this.tags = new evrovel.Pair<string, int>[] {
			evrovel.Pair.New<string, int>("結晶", this.crystalParams.Length),
		};
	}

	public void unload(
	)
	{
		this.crystalParams = null;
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
		// tag is ignored here. index plus widgets.Length must not exceed the crystal count, since
		// there is no range check.
		for (int index2 = 0; index2 < widgets.Length; index2++) {
			int datIndex = index + index2;

			GUI_TownB_ItemSimpleView widget = widgets[index2];
			Share.CrystalParameterInformation param = this.crystalParams[datIndex];

			widget.setCrystal(param);

			// For example, with plant level 3, a crystal needing level 5 is disabled and marked
			// LACK_PLANT_LV, while one needing level 3 is enabled.
			bool isSatisfy = param.requireFactoryLevel <= this.maxLevel;
			widget.enableTouch = isSatisfy;
			widget.selectError = isSatisfy ? Share.SELECT_ERROR.NONE : Share.SELECT_ERROR.LACK_PLANT_LV;
		}
	}
}
