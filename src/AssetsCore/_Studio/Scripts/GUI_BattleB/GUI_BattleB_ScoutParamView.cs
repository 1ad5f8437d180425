/*
 * Screen-anchored view with write-only setters that push a unit's rarity sprite and level caption
 * straight into their widgets. Hide deactivates the object.
 */
using UnityEngine;

public partial class GUI_BattleB_ScoutParamView : GUI_WorldToScreenPointObject
{
	[SerializeField]
	private GUIImageSwitcher _RaritySprite;

	[SerializeField]
	private UILabel _ZoumeiCaption;

	/// <summary>
	/// 兵のレアリティ
	/// </summary>
	public Share.RARITY RaritySpriteRate
	{
		set { _RaritySprite.Name = GUI_SpriteName.instance.GetUnitRarityNumber(value); }
	}

	/// <summary>
	/// 兵のレベルテキスト
	/// </summary>
	public int ZoumeiCaptionText
	{
		// For example, 12 is shown as "Lv.12".
		set { _ZoumeiCaption.text = "Lv." + value.ToString(); }
	}

	/// <summary>
	/// 非表示にします
	/// </summary>
	public void Hide()
	{
		this.gameObject.SetActive(false);
	}
}
