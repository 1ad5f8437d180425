/*
 * Drives the facility sub-menu of the town screen. Show picks one of four facility panels and
 * fills its level-up, research and max-level widgets from ShareFactoryDB. It also writes the
 * facility name, level and icon into the shared GUI_TownB_FactoryProperties instance. Awake
 * subscribes to the database's start and completion events, whose handlers swap each facility's
 * action button with its progress button and back. The factoryType field, set by Show, decides
 * which facility may rewrite the shared icon.
 */
using UnityEngine;
using Share;

public partial class GUI_TownB_FactorySubMenu : GUI_TownB_SubMenu
{
	[SerializeField] private GameObject GUI_TownB_KingcastleMenu;
	[SerializeField] private GameObject GUI_TownB_BarracksMenu;
	[SerializeField] private GameObject GUI_TownB_PlantMenu;
	[SerializeField] private GameObject GUI_TownB_DefenceMenu;
	[SerializeField] private GUI_TownB_ContentEventCount GUI_TownB_EmpireContentEventCount01;
	[SerializeField] private GUI_TownB_ContentEventCount GUI_TownB_EmpireContentEventCount02;
	/// <summary>
	/// Action buttons; each is hidden while its paired progress button below is shown and restored
	/// when the work ends.
	/// </summary>
	[SerializeField] private UIButton GUI_TownB_LevelUpButton_Barracks;
	[SerializeField] private UIButton GUI_TownB_LevelUpButton_Plant;
	[SerializeField] private UIButton GUI_TownB_LevelUpButton_Defence;
	[SerializeField] private UIButton GUI_TownB_ResearchButton_Plant;

	[SerializeField] private GUI_TownB_ProgressButton GUI_TownB_ProgressButton_Barracks;
	[SerializeField] private GUI_TownB_ProgressButton GUI_TownB_ProgressButton_Plant;
	[SerializeField] private GUI_TownB_ProgressButton GUI_TownB_ProgressButton_Defence;
	[SerializeField] private GUI_TownB_ProgressButton GUI_TownB_ProgressButton_PlantDismantle;

	[SerializeField] private GUI_TownB_ResearchCompletion GUI_TownB_ResearchCompletion_Plant;

	/// <summary>
	/// Max-level labels for barracks, plant and defence in that order, shown while that facility
	/// reports IsMaster.
	/// </summary>
	[SerializeField] private UILabel m_MaxLevel;
	[SerializeField] private UILabel m_MaxLevel2;
	[SerializeField] private UILabel m_MaxLevel3;

	/// <summary>
	/// Facility last passed to Show; UpdateIcon compares against it so only the displayed facility
	/// rewrites the shared header.
	/// </summary>
	private FACTORY_TYPE factoryType;

	/// <summary>
	/// Both plant progress buttons get the same plant data, one for level-up and one for research.
	/// Subscriptions made here are undone in OnDestroy, so AddEvt and RemoveEvt must list the same
	/// handlers.
	/// </summary>
	protected override void Awake()
	{
		var dataBase = ShareFactoryDB.Instance;

		GUI_TownB_ProgressButton_Barracks.init(dataBase.GetBarracksData());
		GUI_TownB_ProgressButton_Plant.init(dataBase.GetPlantData());
		GUI_TownB_ProgressButton_Defence.init(dataBase.GetDefenseData());
		GUI_TownB_ProgressButton_PlantDismantle.init(dataBase.GetPlantData());

		ObserveEvt();
	}

	void OnDestroy()
	{
		RemoveEvt();
	}

	public void Show(FACTORY_TYPE kind, GUI_FactoryProperties componentFactoryProperties)
	{
		// All panels are hidden first so switching facilities never leaves two menus visible; a
		// kind outside the four cases leaves all hidden.
		GUI_TownB_KingcastleMenu.SetActive(false);
		GUI_TownB_BarracksMenu.SetActive(false);
		GUI_TownB_PlantMenu.SetActive(false);
		GUI_TownB_DefenceMenu.SetActive(false);

		// Must be set before UpdateIcon below, which returns early unless its argument equals
		// factoryType.
		factoryType = kind;

		switch (kind)
		{
			case FACTORY_TYPE.KING_CASTLE:
				GUI_TownB_KingcastleMenu.SetActive(true);
				break;
			case FACTORY_TYPE.BARRACKS:
				GUI_TownB_BarracksMenu.SetActive(true);
				ShowBarracksLevelUpProgress();
				ShowBarracksMaxLevelLabel();
				break;
			// Also checks for finished research, so an unclaimed result is shown as soon as the
			// plant menu opens.
			case FACTORY_TYPE.PLANT:
				GUI_TownB_PlantMenu.SetActive(true);
				ShowPlantLevelUpProgress();
				ShowPlantDismantleProgress();
				ShowPlantDismantleCompletion();
				ShowPlantMaxLevelLabel();
				break;
			case FACTORY_TYPE.DEFENSE:
				GUI_TownB_DefenceMenu.SetActive(true);
				ShowDefenseLevelUpProgress();
				ShowDefenceMaxLevelLabel();
				break;
		}

		UpdateIcon(kind);

		gameObject.SetActive(true);
	}

	/// <summary>
	/// E.g. with barracks shown, a plant level-up completion calls UpdateIcon(PLANT), which returns
	/// at the guard and leaves the barracks header alone. An unmatched type reaches the writes with
	/// an empty name and level 0.
	/// </summary>
	private void UpdateIcon(FACTORY_TYPE type)
	{
		if (type != factoryType) return;

		var iconName = string.Empty;
		var level = 0;
		var db = ShareFactoryDB.Instance;
		switch (type)
		{
			case FACTORY_TYPE.KING_CASTLE:
				{
					var data = db.GetCastleData();
					iconName = "王城";
					// The castle supplies Rank where the others supply Level; both feed the same
					// level text and icon lookup.
					level = data.Rank;
				}
				break;
			case FACTORY_TYPE.BARRACKS:
				{
					var data = db.GetBarracksData();
					iconName = "兵舎";
					level = data.Level;
				}
				break;
			case FACTORY_TYPE.PLANT:
				{
					var data = db.GetPlantData();
					iconName = "研究所";
					level = data.Level;
				}
				break;
			case FACTORY_TYPE.DEFENSE:
				{
					var data = db.GetDefenseData();
					iconName = "防衛施設";
					level = data.Level;
				}
				break;
			default: break;
		}

		GUI_TownB_FactoryProperties.Instance.Label = iconName;
		// The number is appended to the fixed prefix, e.g. level 3 gives the prefix plus "3";
		// GetFactoryIcon receives the same number.
		GUI_TownB_FactoryProperties.Instance.LabelLevel = "レベル:"+level;
		GUI_TownB_FactoryProperties.Instance.Sprite = GUI_SpriteName.instance.GetFactoryIcon(type, level);
	}

	private void ObserveEvt()
	{
		AddEvt();
	}

	/// <summary>
	/// Start events re-run the show/hide checks, which read the current flags; completion events
	/// run the Complete handlers. These fire whichever facility is on screen.
	/// </summary>
	private void AddEvt()
	{
		var factoryDB = ShareFactoryDB.Instance;
		factoryDB.StartLevelUpBarracksEvt += ShowBarracksLevelUpProgress;
		factoryDB.StartLevelUpPlantEvt += ShowPlantLevelUpProgress;
		factoryDB.StartLevelUpDefenseEvt += ShowDefenseLevelUpProgress;
		factoryDB.StartResearchEvt += ShowPlantDismantleProgress;
		factoryDB.LevelUpBarracksEvt += CompleteBarracksLevelUp;
		factoryDB.LevelUpPlantEvt += CompletePlantLevelUp;
		factoryDB.LevelUpDefenseEvt += CompleteDefenseLevelUp;
		factoryDB.CompleteResearchEvt += CompleteResearch;
	}

	private void RemoveEvt()
	{
		var factoryDB = ShareFactoryDB.Instance;
		factoryDB.StartLevelUpBarracksEvt -= ShowBarracksLevelUpProgress;
		factoryDB.StartLevelUpPlantEvt -= ShowPlantLevelUpProgress;
		factoryDB.StartLevelUpDefenseEvt -= ShowDefenseLevelUpProgress;
		factoryDB.StartResearchEvt -= ShowPlantDismantleProgress;
		factoryDB.LevelUpBarracksEvt -= CompleteBarracksLevelUp;
		factoryDB.LevelUpPlantEvt -= CompletePlantLevelUp;
		factoryDB.LevelUpDefenseEvt -= CompleteDefenseLevelUp;
		factoryDB.CompleteResearchEvt -= CompleteResearch;
	}

	/// <summary>
	/// Reads IsLevelUp at call time, so the same method serves both Show and the start event.
	/// </summary>
	private void ShowBarracksLevelUpProgress()
	{
		BarracksData data = ShareFactoryDB.Instance.GetBarracksData();
		if (data.IsLevelUp == true) ShowProgressButton(GUI_TownB_LevelUpButton_Barracks, GUI_TownB_ProgressButton_Barracks);
		else HideProgressButton(GUI_TownB_LevelUpButton_Barracks, GUI_TownB_ProgressButton_Barracks);
	}

	private void ShowPlantLevelUpProgress()
	{
		var data = ShareFactoryDB.Instance.GetPlantData();
		if (data.IsLevelUp == true) ShowProgressButton(GUI_TownB_LevelUpButton_Plant, GUI_TownB_ProgressButton_Plant);
		else HideProgressButton(GUI_TownB_LevelUpButton_Plant, GUI_TownB_ProgressButton_Plant);
	}

	private void ShowDefenseLevelUpProgress()
	{
		var data = ShareFactoryDB.Instance.GetDefenseData();
		if (data.IsLevelUp == true) ShowProgressButton(GUI_TownB_LevelUpButton_Defence, GUI_TownB_ProgressButton_Defence);
		else HideProgressButton(GUI_TownB_LevelUpButton_Defence, GUI_TownB_ProgressButton_Defence);
	}

	/// <summary>
	/// Keyed on the plant's IsProducing flag and run on the research start event; pairs the
	/// research button with the dismantle progress button.
	/// </summary>
	private void ShowPlantDismantleProgress()
	{
		var data = ShareFactoryDB.Instance.GetPlantData();
		if (data.IsProducing == true) ShowProgressButton(GUI_TownB_ResearchButton_Plant, GUI_TownB_ProgressButton_PlantDismantle);
		else HideProgressButton(GUI_TownB_ResearchButton_Plant, GUI_TownB_ProgressButton_PlantDismantle);
	}

	/// <summary>
	/// Does nothing when no finished research is pending. Otherwise the research button stays
	/// hidden until the completion panel is closed; its callback notifies the database, restores
	/// the button and hides the panel.
	/// </summary>
	private void ShowPlantDismantleCompletion()
	{
		var data = ShareFactoryDB.Instance.GetPlantData();
		if (data.IsProductionCompleted == true)
		{
			GUI_TownB_ResearchButton_Plant.gameObject.SetActive(false);
			GUI_TownB_ResearchCompletion_Plant.show(() =>
			{
				ShareFactoryDB.Instance.NotifyClosePlantResearchFindings();
				GUI_TownB_ResearchButton_Plant.gameObject.SetActive(true);
				GUI_TownB_ResearchCompletion_Plant.hide();
			});
		}
	}

	/// <summary>
	/// Returns without changes when the main button is absent, leaving the progress button as it
	/// was.
	/// </summary>
	private void ShowProgressButton(UIButton mainButton, GUI_TownB_ProgressButton progressButton)
	{
		if (mainButton == null) return;

		//Progress用ボタンに切り替え
        mainButton.gameObject.SetActive( false );
        progressButton.show();
	}

	private void HideProgressButton(UIButton mainButton, GUI_TownB_ProgressButton progressButton)
	{
        mainButton.gameObject.SetActive( true );
        progressButton.gameObject.SetActive( false );
	}

	/// <summary>
	/// Progress-button completion runs before the level-up button returns; the header refreshes
	/// only if barracks is displayed, and the max-level check may then disable the button
	/// animation.
	/// </summary>
	private void CompleteBarracksLevelUp()
	{
		GUI_TownB_ProgressButton_Barracks.afterCompleteProc(FACTORY_TYPE.BARRACKS, GUI_TownB_ProgressButton.ProgressType.levelUp);

		GUI_TownB_LevelUpButton_Barracks.gameObject.SetActive(true);
		UpdateIcon(FACTORY_TYPE.BARRACKS);

		ShowBarracksMaxLevelLabel();
	}

	private void CompletePlantLevelUp()
	{
		GUI_TownB_ProgressButton_Plant.afterCompleteProc(FACTORY_TYPE.PLANT, GUI_TownB_ProgressButton.ProgressType.levelUp);

		GUI_TownB_LevelUpButton_Plant.gameObject.SetActive(true);
		UpdateIcon(FACTORY_TYPE.PLANT);

		ShowPlantMaxLevelLabel();
	}

	private void CompleteDefenseLevelUp()
	{
		GUI_TownB_ProgressButton_Defence.afterCompleteProc(FACTORY_TYPE.DEFENSE, GUI_TownB_ProgressButton.ProgressType.levelUp);

		GUI_TownB_LevelUpButton_Defence.gameObject.SetActive(true);
		UpdateIcon(FACTORY_TYPE.DEFENSE);

        ShowDefenceMaxLevelLabel();
	}

	/// <summary>
	/// Uses the same close callback as ShowPlantDismantleCompletion, so both paths clear the result
	/// through NotifyClosePlantResearchFindings.
	/// </summary>
	private void CompleteResearch()
	{
		GUI_TownB_ProgressButton_PlantDismantle.afterCompleteProc(FACTORY_TYPE.PLANT, GUI_TownB_ProgressButton.ProgressType.research);

		GUI_TownB_ResearchButton_Plant.gameObject.SetActive(false);
		GUI_TownB_ResearchCompletion_Plant.show(() =>
		{
			ShareFactoryDB.Instance.NotifyClosePlantResearchFindings();
			GUI_TownB_ResearchButton_Plant.gameObject.SetActive(true);
			GUI_TownB_ResearchCompletion_Plant.hide();
		});
	}

	/// <summary>
	/// At the top level the label appears and the level-up button's animation is switched off;
	/// otherwise the reverse. The plant and defence versions mirror this.
	/// </summary>
	private void ShowBarracksMaxLevelLabel()
	{
		var data = ShareFactoryDB.Instance.GetBarracksData();

		m_MaxLevel.gameObject.SetActive(data.IsMaster);
		GUI_TownB_LevelUpButton_Barracks.GetComponent<GUI_BasicButtonAnimation>().enable = !data.IsMaster;
	}

	private void ShowPlantMaxLevelLabel()
	{
		var data = ShareFactoryDB.Instance.GetPlantData();

		m_MaxLevel2.gameObject.SetActive(data.IsMaster);
		GUI_TownB_LevelUpButton_Plant.GetComponent<GUI_BasicButtonAnimation>().enable = !data.IsMaster;
	}

	private void ShowDefenceMaxLevelLabel()
	{
		var data = ShareFactoryDB.Instance.GetDefenseData();

		m_MaxLevel3.gameObject.SetActive(data.IsMaster);
		GUI_TownB_LevelUpButton_Defence.GetComponent<GUI_BasicButtonAnimation>().enable = !data.IsMaster;
	}

}
