/*
 * Label shown over a defending unit in a mock battle. It follows the unit's world position through
 * the base class and shows the unit's slot image and level.
 */
using UnityEngine;

/// <summary>
/// 模擬戦で守備ユニットの上に表示する情報
/// </summary>
public class GUI_BattleB_PreviewProtectionInfo : GUI_WorldToScreenPointObject
{
	[SerializeField]
	private UISprite _unitImage;

	[SerializeField]
	private UILabel _levelLabel;

	public Share.TroopsData troops {
		set { _unitImage.spriteName = GUI_SpriteName.instance.GetTroopsSlotImage(value.No); }
	}

	public int lv {
		// For example, 5 is shown as Lv.5.
		set { _levelLabel.text = "Lv." + value.ToString(); }
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}
}
