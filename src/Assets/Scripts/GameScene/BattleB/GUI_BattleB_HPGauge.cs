/*
 * HP gauge shown above a unit. The base class keeps it at the unit's screen position, and its
 * contents stay hidden until the life ratio drops below 1.
 */
using UnityEngine;

/// <summary>
/// ユニットの頭上に表示するHPゲージ
/// </summary>
public class GUI_BattleB_HPGauge : GUI_WorldToScreenPointObject
{
	[SerializeField]
	private UIProgressBar	_hpBar;

	[SerializeField]
	private GameObject		_contents;

	/// <summary>
	/// 属性アイコン
	/// </summary>
	public UISprite attributeTypeImage;

	/// <summary>
	/// ゲージの色
	/// </summary>
	public Color hpBarColor {
		set { _hpBar.foregroundWidget.color = value; }
	}

	/// <summary>
	/// 残りHPの割合 (ダメージを受けると表示される)
	/// </summary>
	public float lifeValue {
		get { return _hpBar.value; }
		set {
			_hpBar.value = value;
			// Only a value under 1 shows the gauge, and setting 1 later does not hide it again.
			if(value < 1f) {
				SetActive(true);
			}
		}
	}

	/// <summary>
	/// 表示中か
	/// </summary>
	public bool visible {
		get { return _contents.activeSelf; }
	}

	public void SetActive(bool isActive) {
		_contents.SetActive(isActive);
	}

	public void Remove() {
		SetActive(false);
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Hides the contents on every enable, so a re-enabled gauge starts hidden until damage
	/// arrives.
	/// </summary>
	void OnEnable() {
		_contents.SetActive(false);
	}
}
