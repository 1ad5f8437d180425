/*
 * Pause window that shows the slot images of the main and friend units.
 */
using UnityEngine;

/// <summary>
/// ポーズ画面 (必殺技を持つユニットを表示する)
/// </summary>
public class GUI_BattleB_PauseWindow : GUI_BattleB_BaseWindow
{
	[SerializeField]
	private UISprite _mainSpecialAttackImage;

	[SerializeField]
	private UISprite _friendSpecialAttackImage;

	/// <summary>
	/// 必殺技ユニット(リーダーと助っ人)の画像を設定する
	/// </summary>
	public void SetSpecialAttack(Share.TroopsData main, Share.TroopsData friend, bool isResetTimer)
	{
		// A null unit hides its image.
		SetImage(_mainSpecialAttackImage, main);
		SetImage(_friendSpecialAttackImage, friend);
	}

	private void SetImage(UISprite sprite, Share.TroopsData troops)
	{
		// Visibility follows whether a unit was given, and the sprite name is set only when there
		// is one.
		sprite.gameObject.SetActive(troops != null);
		if(troops != null) {
			sprite.spriteName = GUI_SpriteName.instance.GetTroopsSlotImage(troops.No);
		}
	}
}
