/*
 * Exposes the facility name, level text and icon sprite name as string properties that read and
 * write the serialized NGUI widgets directly, so all three widgets must be assigned.
 */
using UnityEngine;

/// <summary>
/// 施設サブメニューの施設表示(施設名・レベル・アイコン)
/// </summary>
public class GUI_TownB_FactoryProperties : SingletonMonoBehaviour<GUI_TownB_FactoryProperties>
{
	[SerializeField] private UILabel m_Label;		// 施設名
	[SerializeField] private UILabel m_LabelLevel;	// レベル
	[SerializeField] private UISprite m_Sprite;		// 施設アイコン

	public string Label
	{
		get { return m_Label.text; }
		set { m_Label.text = value; }
	}

	public string LabelLevel
	{
		get { return m_LabelLevel.text; }
		set { m_LabelLevel.text = value; }
	}

	public string Sprite
	{
		get { return m_Sprite.spriteName; }
		set { m_Sprite.spriteName = value; }
	}
}
