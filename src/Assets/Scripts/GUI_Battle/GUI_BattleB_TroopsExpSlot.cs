/*
 * Fills one result-screen troop slot with icons, level, experience and an experience bar. The
 * troopsResult setter looks up the unit slot at slotIndex in the GUI_BattleB_Properties singleton
 * and takes its troop data from there, so slotIndex must be set first. An empty slot gets "none"
 * sprites and -1 values, which the display setters treat as "hide". helperTroops fills only the
 * icons and the level from helper data.
 */
using UnityEngine;

public partial class GUI_BattleB_TroopsExpSlot : MonoBehaviour
{
	[SerializeField]
	private UISprite iconTroopsSlot;

	[SerializeField]
	private UISprite iconElementType;

	[SerializeField]
	private UISprite iconAttackIconType;

	[SerializeField]
	private UISprite iconTroopsRarity;

	[SerializeField]
	private UILabel labelDispTroopsLevel;

	[SerializeField]
	private UILabel labelTroopsExpUs;

	[SerializeField]
	private UISprite spriteTroopsLevel;

	[SerializeField]
	private UIProgressBar iconTroopsLevel;

	/// <summary>
	/// Indexes the singleton's unitSlots array when troopsResult is assigned.
	/// </summary>
	public int slotIndex;

	private GUI_BattleB_UnitSlot m_unitSlot;

	private Share.TroopsData m_troopsData;

	public ShareBattleResult.TroopsResult troopsResult
	{
		set
		{
			this.m_unitSlot = SingletonMonoBehaviour<GUI_BattleB_Properties>.Instance.unitSlots[this.slotIndex];
			this.m_troopsData = this.m_unitSlot.troopsData;
			// A null troop data means an empty slot: the icons become "none", and the level,
			// experience and bar all receive -1 so they are hidden.
			bool flag = this.m_troopsData == null;
			this.iconTroopsSlot.spriteName = ((!flag) ? GUI_SpriteName.instance.GetTroopsSlotImage(this.m_troopsData.TroopsParam.No) : "none");
			this.iconElementType.spriteName = ((!flag) ? GUI_SpriteName.instance.GetElementType(this.m_troopsData.TroopsParam.Element) : "none");
			this.iconAttackIconType.spriteName = ((!flag) ? GUI_SpriteName.instance.GetAttackType(this.m_troopsData.TroopsParam.AttackIcon) : "none");
			this.iconTroopsRarity.spriteName = ((!flag) ? GUI_SpriteName.instance.GetUnitRarityNumber(this.m_troopsData.TroopsParam.Rarity) : "none");
			// The level-up sprite shows only for a filled slot whose result carries level-up info.
			this.troopsLevelVisible = (!flag && value.levelUpTroopsInfo != null);
			this.troopsLevel = ((!flag) ? value.troopsLevelUpResult : -1);
			this.troopsExpusVisible = ((!flag) ? value.troopsExp : -1);
			this.troopsExpPoint = ((!flag) ? value.useExpRate : -1f);
		}
	}

	/// <summary>
	/// Leaves the experience label, bar and level-up sprite untouched, so they keep whatever an
	/// earlier assignment set.
	/// </summary>
	public Share.HelperTroopsData helperTroops
	{
		set
		{
			Share.TroopsInformation troopsInformation = value.TroopsInfo;
			this.iconTroopsSlot.spriteName = GUI_SpriteName.instance.GetTroopsSlotImage(troopsInformation.ParamInfo.No);
			this.iconElementType.spriteName = GUI_SpriteName.instance.GetElementType(troopsInformation.ParamInfo.Element);
			this.iconAttackIconType.spriteName = GUI_SpriteName.instance.GetAttackType(troopsInformation.ParamInfo.AttackIcon);
			this.iconTroopsRarity.spriteName = GUI_SpriteName.instance.GetUnitRarityNumber(troopsInformation.ParamInfo.Rarity);
			this.troopsLevel = value.AssistLv;
		}
	}

	/// <summary>
	/// -1 hides the label. Any other value, including 0, shows "レベル:" followed by the number.
	/// </summary>
	public int troopsLevel
	{
		set
		{
			if (value == -1)
			{
				this.labelDispTroopsLevel.enabled = false;
			}
			else
			{
				this.labelDispTroopsLevel.enabled = true;
				this.labelDispTroopsLevel.text = "レベル:" + value;
			}
		}
	}

	/// <summary>
	/// Despite the name, this sets the experience text: -1 hides it, any other value shows "経験値:"
	/// and the number, and a missing label makes the whole setter do nothing.
	/// </summary>
	public int troopsExpusVisible
	{
		set
		{
			if (this.labelTroopsExpUs == null)
			{
				return;
			}
			if (value == -1)
			{
				this.labelTroopsExpUs.enabled = false;
			}
			else
			{
				this.labelTroopsExpUs.enabled = true;
				this.labelTroopsExpUs.text = "経験値:" + value;
			}
		}
	}

	public bool troopsLevelVisible
	{
		set
		{
			if (this.spriteTroopsLevel != null)
			{
				this.spriteTroopsLevel.enabled = value;
			}
		}
	}

	/// <summary>
	/// Only exactly -1 hides the bar. Any other value shows the bar and is handed to UIProgressBar,
	/// for example 0.5 for a half-filled bar.
	/// </summary>
	public float troopsExpPoint
	{
		set
		{
			if (this.iconTroopsLevel == null)
			{
				return;
			}
			if (value == -1f)
			{
				this.iconTroopsLevel.gameObject.SetActive(false);
			}
			else
			{
				this.iconTroopsLevel.gameObject.SetActive(true);
				this.iconTroopsLevel.value = value;
			}
		}
	}
}
