/*
 * Shows the confirmation screen for raising the level of the barracks, defense facility or plant,
 * chosen through Type. showing reads the castle and player data. updateUi then fills in the next
 * level, the cost and the upgrade time. It also flags a castle rank below the next level or too
 * little gold, greys the upgrade button, and previews either the next level's weapon recipes or a
 * current-to-next value. Clicking the upgrade button either shows the matching shortage alert or
 * starts the server request. startLevelUpCommonProc turns each factory's result into an int and a
 * SERVER_CODE for one shared callback.
 */
using Share;
using System;
using System.Linq;
using System.Text;
using UnityEngine;

public partial class GUI_TownB_FactoryLevelUp : GUI_TownB_Contents
{
	[SerializeField]
	private UIDragScrollView xScrollview;

	[SerializeField]
	private UIButton yUpgradeButton;

	[SerializeField]
	private kgRingScrollView yWeaponsRing;

	[SerializeField]
	private UILabel yFactoryDescription;

	[SerializeField]
	private UILabel yMessageLabel;

	[SerializeField]
	private UISprite yMiniIcon;

	[SerializeField]
	private UILabel yLevelLabel;

	[SerializeField]
	private UILabel yRequireArea;

	[SerializeField]
	private UILabel yLackOfArea;

	[SerializeField]
	private UILabel yLackOfGold;

	[SerializeField]
	private UILabel yUpgradeTimeLabel;

	[SerializeField]
	private UIWidget yPlant;

	[SerializeField]
	private UILabel yPlantInfo;

	/// <summary>
	/// Backing field for isLackOfArea. Its setter also recolours the required-rank label.
	/// </summary>
	private bool bLackOfArea;

	private bool bLackOfGold;

	private FACTORY_TYPE mType;

	private CastleData xCastleData;

	private SharePlayerData xPlayerData;

	private FactoryBaseData xFactoryData;

	private string[] abTimeFormat;

	/// <summary>
	/// These four colours are copied from the button's inspector settings in Awake, so
	/// enableBtLevelUp can switch back to them after greying the button.
	/// </summary>
	private Color bUpgradeColor;

	private Color bLackColor;

	private Color bUpgradeTopColor;

	private Color bBottomColor;

	private bool isLackOfArea
	{
		get
		{
			return this.bLackOfArea;
		}
		set
		{
			this.bLackOfArea = value;
			this.toLackTextColor(this.yLackOfArea, this.bLackOfArea);
		}
	}

	private bool isLackOfGold
	{
		get
		{
			return this.bLackOfGold;
		}
		set
		{
			this.bLackOfGold = value;
			this.toLackTextColor(this.yLackOfGold, this.bLackOfGold);
		}
	}

	public FACTORY_TYPE Type
	{
		get
		{
			return this.mType;
		}
		set
		{
			// Type must be set before the screen is shown, because updateUi and
			// startLevelUpCommonProc both branch on it. Setting it also updates the title, the
			// subtitle and the required-area label.
			this.mType = value;
			FACTORY_TYPE factory_TYPE = this.mType;
			if (factory_TYPE != FACTORY_TYPE.BARRACKS)
			{
				if (factory_TYPE != FACTORY_TYPE.DEFENSE)
				{
					if (factory_TYPE == FACTORY_TYPE.PLANT)
					{
						this.title = "研究所レベルアップ";
						this.subTitle = "levelUpPlant";
					}
				}
				else
				{
					this.title = "防衛施設レベルアップ";
					this.subTitle = "levelUpDefense";
				}
			}
			else
			{
				this.title = "兵舎レベルアップ";
				this.subTitle = "levelUpBarracks";
			}
			this.yRequireArea.text = this.TypeName;
		}
	}

	public string TypeName
	{
		get
		{
			FACTORY_TYPE type = this.Type;
			if (type == FACTORY_TYPE.BARRACKS)
			{
				return "兵舎";
			}
			if (type == FACTORY_TYPE.PLANT)
			{
				return "研究所";
			}
			if (type != FACTORY_TYPE.DEFENSE)
			{
				// A type other than the three handled here gives an empty name.
				return string.Empty;
			}
			return "防衛施設";
		}
	}

	public override void setupLayout(GUI_TownB_ContentsLayout layout, UIPanel root)
	{
		UIWidget component = base.GetComponent<UIWidget>();
		component.leftAnchor.target = layout.middleTransform;
		component.rightAnchor.target = layout.middleTransform;
		// The bottom anchor is left as it is; only the left, right and top edges follow the
		// layout's middle transform.
		component.topAnchor.target = layout.middleTransform;
	}

	private void Awake()
	{
		this.bUpgradeColor = this.yUpgradeButton.defaultColor;
		this.bLackColor = this.yUpgradeButton.disabledColor;
		this.bUpgradeTopColor = this.yUpgradeButton.hover;
		this.bBottomColor = this.yUpgradeButton.pressed;
		// These formats are passed to ShareUtils.ToTimeString together with the level-up duration.
		// Each one uses some of the placeholders 0 to 3.
		this.abTimeFormat = new string[]
		{
			"{0} 日 {1} 時間",
			"{1} 時間 {2:d2} 分",
			"{2} 分",
			"{3} 秒"
		};
		this.observeEvt();
	}

	private void OnEnable()
	{
		// The side player-data panel is moved to y 120 and limited to gold. OnDisable undoes both
		// changes.
		this.side.PlayerDataInfo.show(true);
		this.side.setY(this.side.PlayerDataInfo, 120f);
		this.side.PlayerDataInfo.showItems(GUI_TownB_SidePlayerDataInfo.DataType.gold);
	}

	private void OnDisable()
	{
		this.side.restoreY(this.side.PlayerDataInfo);
		this.side.hide();
		// Both preview areas are hidden here, so the next updateUi activates only the one that
		// matches its type.
		this.xScrollview.gameObject.SetActive(false);
		this.yPlant.gameObject.SetActive(false);
	}

	protected override void showing()
	{
		this.xCastleData = ShareFactoryDB.Instance.GetCastleData();
		this.xPlayerData = SharePlayerDB.instance.GetPlayerData();
		this.updateUi();
	}

	private void observeEvt()
	{
		UIEventListener uIEventListener = UIEventListener.Get(this.yUpgradeButton.gameObject);
		uIEventListener.onClick = (UIEventListener.VoidDelegate)Delegate.Combine(uIEventListener.onClick, new UIEventListener.VoidDelegate(delegate(GameObject go)
		{
			// xFactoryData is null when updateUi found no data or the type was unhandled. In that
			// case the click does nothing.
			if (this.xFactoryData == null)
			{
				return;
			}
			// The button stays clickable even when greyed, because enableBtLevelUp only changes
			// colours. This handler therefore decides between an alert and the real request. A
			// rank shortage is checked before a gold shortage.
			if (this.isLackOfArea)
			{
				ShareAction.Instance.GameAction(ACTION.TAP, null);
				GUI_TownB_AlertBasic alertBasic = GUI_TownB_AlertWindowEx.Instance.contents.alertBasic;
				alertBasic.thisWindow.panelDepth = 650;
				string message = "国家ランクが足りません";
				StringBuilder stringBuilder = new StringBuilder();
				stringBuilder.AppendLine("まだレベルアップできる");
				stringBuilder.AppendLine("国家ランクに達していません。");
				stringBuilder.Append("先に国家ランクを上げてください。");
				alertBasic.show(message, stringBuilder.ToString(), (Action)null);
			}
			else if (this.isLackOfGold)
			{
				ShareAction.Instance.GameAction(ACTION.TAP, null);
				// The gold alert is placed one below the maximum depth, while the rank alert uses
				// a fixed depth of 650.
				int depth = GameSetting.Instance.MaxDepth - 1;
				GUI_TownB_AlertBasic lackGoldAlert = GUI_TownB_AlertWindowEx.Instance.contents.alertBasic;
				lackGoldAlert.thisWindow.panelDepth = depth;
				lackGoldAlert.showLackGold(this.TypeName + "のレベルアップ", "レベルアップすることができません。");
			}
			else
			{
				this.startLevelUp();
			}
		}));
	}

	private void startLevelUp()
	{
		// The communicating flag is set before the request and cleared in the callback. For an
		// unhandled type, startLevelUpCommonProc clears it itself.
		SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.communicating = true;
		this.startLevelUpCommonProc(delegate(int resultCode, SERVER_CODE resCode)
		{
			SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.communicating = false;
			// Only a factory result of 0 together with SERVER_CODE.OK counts as success. Anything
			// else shows the common server error alert.
			if (resultCode != 0 || resCode != SERVER_CODE.OK)
			{
				ShareAction.Instance.GameAction(ACTION.TAP, null);
				GUI_TownB_AlertBasic alertBasic = GUI_TownB_AlertWindowEx.Instance.contents.alertBasic;
				alertBasic.thisWindow.panelDepth = GameSetting.Instance.MaxDepth - 1;
				alertBasic.showServerCommonError(resultCode, resCode, null);
			}
			else
			{
				ShareAction.Instance.GameAction(ACTION.START, "LevelUp");
				// On success the screen goes back through the main content controller.
				GUI_TownB_MainContentController.instance.Back(false);
			}
		});
	}

	/// <summary>
	/// Each factory's level-up call reports its own result enum. Casting it to int lets
	/// startLevelUp treat 0 as success for all three.
	/// </summary>
	private void startLevelUpCommonProc(Action<int, SERVER_CODE> callback)
	{
		ShareFactoryDB instance = ShareFactoryDB.Instance;
		switch (this.Type)
		{
		case FACTORY_TYPE.PLANT:
			instance.LevelUpPlantAsync(delegate(SERVER_PLANT_CODE resultCode, SERVER_CODE structResult)
			{
				callback((int)resultCode, structResult);
			});
			break;
		case FACTORY_TYPE.DEFENSE:
			instance.LevelUpDefenseAsync(delegate(SERVER_DEFENSE_CODE resultCode, SERVER_CODE structResult)
			{
				callback((int)resultCode, structResult);
			});
			break;
		default:
			// No request is sent for other types, so the callback never runs. The flag has to be
			// cleared here.
			SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.communicating = false;
			break;
		case FACTORY_TYPE.BARRACKS:
			instance.StartLevelUpBarracksAsync(delegate(SERVER_BARRACKS_CODE resultCode, SERVER_CODE structResult)
			{
				callback((int)resultCode, structResult);
			});
			break;
		}
	}

	private void updateUi()
	{
		ShareFactoryDB instance = ShareFactoryDB.Instance;
		switch (this.Type)
		{
		case FACTORY_TYPE.PLANT:
			this.xFactoryData = instance.GetPlantData();
			this.yFactoryDescription.text = "よりレベルの高い結晶を\n練成できるようになります。";
			break;
		case FACTORY_TYPE.DEFENSE:
			this.xFactoryData = instance.GetDefenseData();
			this.yFactoryDescription.text = "城壁の耐久力が上昇します。";
			break;
		case FACTORY_TYPE.BARRACKS:
			this.xFactoryData = instance.GetBarracksData();
			this.yFactoryDescription.text = "新しい武具が生産できるようになります。";
			break;
		}
		if (this.xFactoryData == null)
		{
			return;
		}
		// Every label shows the next level, which is the current level plus 1.
		this.yMessageLabel.text = string.Format("{0}を レベル{1} にしますか？", this.TypeName, this.xFactoryData.Level + 1);
		this.yMiniIcon.spriteName = GUI_SpriteName.instance.GetFactoryIcon(this.Type, this.xFactoryData.Level);
		this.yLevelLabel.text = "レベル:" + this.xFactoryData.Level;
		this.yLackOfArea.text = (this.xFactoryData.Level + 1).ToString();
		// The cost is formatted with group separators, for example 12345 as "12,345". The trailing
		// 0 makes zero show as "0".
		this.yLackOfGold.text = this.xFactoryData.LevelUpCost.ToString("#,###0");
		this.yUpgradeTimeLabel.text = ShareUtils.ToTimeString(this.xFactoryData.NecessareyLevelUpTime, this.abTimeFormat);
		// Worked example: at level 3 the next level is 4, so a castle rank of 3 counts as lacking.
		// With a cost of 5000, gold of 4999 counts as lacking.
		this.isLackOfArea = (this.xCastleData.Rank < this.xFactoryData.Level + 1);
		this.isLackOfGold = (this.xPlayerData.gold < this.xFactoryData.LevelUpCost);
		this.enableBtLevelUp(!this.isLackOfGold && !this.isLackOfArea);
		if (this.Type == FACTORY_TYPE.BARRACKS)
		{
			this.xScrollview.gameObject.SetActive(true);
			BarracksData barracksData = this.xFactoryData as BarracksData;
			if (barracksData.NextLevelWeaponRecipeInfos.Length == 0)
			{
				this.yWeaponsRing.count = 0;
			}
			else
			{
				// The next level's recipes are shown highest crystal rarity first.
				WeaponRecipeParameterInformation[] array = (from weapon in barracksData.NextLevelWeaponRecipeInfos
				orderby weapon.recipeCrystal.rarity descending
				select weapon).ToArray<WeaponRecipeParameterInformation>();
				this.yWeaponsRing.count = array.Length;
				int num;
				UIWidget[] widgets;
				// Only the widgets the ring currently has are filled. num is the data index of the
				// first widget, so widget i shows recipe i + num.
				this.yWeaponsRing.getAvailableWidget(out num, out widgets);
				for (int i = 0; i < widgets.Length; i++)
				{
					UIWidget go = widgets[i];
					int num2 = i + num;
					GUI_TownB_ItemInfoViewS componentInChildren = go.GetComponentInChildren<GUI_TownB_ItemInfoViewS>();
					componentInChildren.setRecipe(array[num2], false);
				}
				// The ring is scrolled back to the first recipe after each refresh.
				this.yWeaponsRing.updatePosition(0);
			}
		}
		else
		{
			this.yPlant.gameObject.SetActive(true);
			string text = string.Empty;
			int num3 = 0;
			int num4 = 0;
			FACTORY_TYPE type = this.Type;
			if (type != FACTORY_TYPE.PLANT)
			{
				if (type == FACTORY_TYPE.DEFENSE)
				{
					text = "城壁の耐久力";
					DefenseData defenseData = this.xFactoryData as DefenseData;
					num3 = defenseData.DefensePower;
					num4 = defenseData.NextDefensePower;
				}
			}
			else
			{
				text = "錬成できる結晶のレベル";
				PlantData plantData = this.xFactoryData as PlantData;
				num3 = plantData.Level;
				num4 = plantData.Level + 1;
			}
			// Shows the label with the old and new values, for example "\n3 → 4" after the text
			// for the plant.
			this.yPlantInfo.text = string.Format("{0}\n{1} → {2}", text, num3, num4);
		}
	}

	private void enableBtLevelUp(bool enable = true)
	{
		// When disabled, the default, hover and pressed colours all become the lack colour, so the
		// button shows no hover or press feedback.
		this.yUpgradeButton.defaultColor = ((!enable) ? this.bLackColor : this.bUpgradeColor);
		this.yUpgradeButton.hover = ((!enable) ? this.bLackColor : this.bUpgradeTopColor);
		this.yUpgradeButton.pressed = ((!enable) ? this.bLackColor : this.bBottomColor);
		this.yUpgradeButton.UpdateColor(true, true);
		this.yUpgradeButton.GetComponentInChildren<UILabel>().color = ((!enable) ? this.bLackColor : this.bUpgradeColor);
		// CacheColor is called on the button's GUI_BasicButtonAnimation after the colours change.
		this.yUpgradeButton.GetComponent<GUI_BasicButtonAnimation>().CacheColor();
	}

	private void disableBtLevelUp()
	{
		this.enableBtLevelUp(false);
	}

	private void toLackTextColor(UILabel label, bool bLack)
	{
		// Lacking values turn red. Otherwise the label uses the fixed Color32(80, 64, 31).
		Color color = (!bLack) ? (Color)new Color32(80, 64, 31, 255) : Color.red;
		label.color = color;
	}
}
